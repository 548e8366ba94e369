// Stand-in for the H.Formatters package, written for this project (own code, shaped by its callers).
namespace H.Formatters;

/// <summary>Turns message objects into bytes and back.</summary>
public interface IFormatter
{
    byte[] Serialize<T>(T value);

    T? Deserialize<T>(byte[] bytes);
}
