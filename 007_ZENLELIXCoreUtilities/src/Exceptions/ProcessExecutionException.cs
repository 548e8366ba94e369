/*
 * Exception for a process that ended with a non-zero exit code, as raised by the elevated starter.
 * Path, Parameters and ExitCode are filled only by the three-argument constructor; the other
 * constructors leave them null.
 */
using System;

namespace ZENLELIX.Core.Utilities.Exceptions;
public class ProcessExecutionException : Exception
{
    public string Path { get; }
    public string Parameters { get; }
    public int? ExitCode { get; }

    public ProcessExecutionException()
    {
    }

    public ProcessExecutionException(string message)
        : base(message)
    {
    }

    public ProcessExecutionException(string message, Exception inner)
        : base(message, inner)
    {
    }

    public ProcessExecutionException(string path, string parameters, int? exitCode) : base($"Non 0 exit code while executing script {path} with parameters {parameters}. Exit code {exitCode}")
    {
        Path = path;
        Parameters = parameters;
        ExitCode = exitCode;
    }
}
