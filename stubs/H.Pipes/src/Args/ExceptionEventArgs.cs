// Stand-in for the H.Pipes package, written for this project (own code, shaped by its callers).
namespace H.Pipes.Args;

public class ExceptionEventArgs(Exception exception) : EventArgs
{
    public Exception Exception { get; } = exception;
}
