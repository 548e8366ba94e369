// Stand-in for the H.Formatters package, written for this project (own code, shaped by its callers).
using System.Text;

using Newtonsoft.Json;

namespace H.Formatters;

/// <summary>UTF-8 JSON formatter based on Newtonsoft.Json.</summary>
public class NewtonsoftJsonFormatter
{
    public byte[] Serialize<T>(T value) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));

    public T? Deserialize<T>(byte[] bytes) => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
}
