// Stand-in for the H.Pipes package, written for this project (own code, shaped by its callers).
namespace H.Pipes.Args;

public class ConnectionMessageEventArgs<T>(PipeConnection<T> connection, T? message) : ConnectionEventArgs<T>(connection)
{
    public T? Message { get; } = message;
}
