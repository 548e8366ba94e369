/*
 * Contract for sending one message of type T to an installer client, identified by connection id.
 */
using ZENLELIX.Assistant.Installer.Communication.Exceptions;
using FluentResults;

namespace ZENLELIX.Assistant.Installer.Communication.Interfaces;

public interface IZenlelixInstallerPublisher<T> where T : class
{
    Task<Result> PublishAsync(T message, string connectionId, bool requireActiveConnection = false);
}
