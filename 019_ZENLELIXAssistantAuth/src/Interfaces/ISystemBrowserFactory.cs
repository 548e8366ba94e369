/*
 * Declares launching the system browser at a start URL, optionally through a proxy.
 */
using ZENLELIX.Assistant.Auth.Browser.SystemBrowsers;
using FluentResults;
using System;

namespace ZENLELIX.Assistant.Auth.Interfaces;

public interface ISystemBrowserFactory
{
    Result StartSystemBrowser(string startUrl, Uri proxyUri = default);
}
