// Stand-in for the H.Pipes package, written for this project (own code, shaped by its callers).
namespace H.Pipes.Args;

public class ConnectionEventArgs<T>(PipeConnection<T> connection) : EventArgs
{
    public PipeConnection<T> Connection { get; } = connection;
}
