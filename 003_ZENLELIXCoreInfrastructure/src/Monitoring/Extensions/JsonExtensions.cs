/*
 * Flattens a JSON string into a string dictionary. Leaf values are keyed by path, such as "a.b" or
 * "list[0]", and a "_self" entry holds the whole document re-serialized. Null, empty or unparsable
 * input gives an empty dictionary. The text is parsed twice: once with System.Text.Json to
 * validate it and build "_self", and once with Newtonsoft for the recursive walk.
 */
using System.Text.Json;
using Newtonsoft.Json.Linq;

namespace ZENLELIX.Core.Infrastructure.Monitoring.Extensions;

public static class JsonExtensions
{
    public static Dictionary<string, string> JsonToDictionary(this string jsonString)
    {
        if (string.IsNullOrEmpty(jsonString))
        {
            return new Dictionary<string, string>();
        }

        JsonDocument document;

        try
        {
            document = JsonDocument.Parse(jsonString);
        }
        catch
        {
            return new Dictionary<string, string>();
        }

        string selfSerialization = JsonSerializer.Serialize(document);
        document.Dispose();

        Dictionary<string, string> dict = new Dictionary<string, string>()
            { { "_self", selfSerialization } };

        // For example, {"a":{"b":1},"c":[true,null]} adds a.b=1, c[0]=True and c[1]="". A
        // top-level property named "_self" would overwrite the serialized copy.
        ParseToken(JToken.Parse(jsonString), dict, "");

        return dict;
    }

    private static void ParseToken(JToken token, IDictionary<string, string> dict, string prefix)
    {
        switch (token)
        {
            case JValue value:
                // A primitive root such as 5 is stored under the empty-string key.
                dict[prefix] = value.ToString();
                break;
            case JObject:
            {
                foreach (JProperty prop in token.Children<JProperty>())
                {
                    // The prefix starts empty, so top-level names get no leading dot. Empty
                    // objects and arrays add no entry at all.
                    ParseToken(prop.Value, dict, String.IsNullOrEmpty(prefix) ? prop.Name : prefix + "." + prop.Name);
                }

                break;
            }
            case JArray:
            {
                var index = 0;
                foreach (JToken arrayElem in token.Children())
                {
                    // Indices attach without a dot, so a root array yields keys like "[0]".
                    ParseToken(arrayElem, dict, $"{prefix}[{index}]");
                    index++;
                }

                break;
            }
        }
    }
}
