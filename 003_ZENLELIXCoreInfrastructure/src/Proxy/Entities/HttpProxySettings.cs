/*
 * Proxy settings: the enabled flag and address serialize with System.Text.Json, while JsonIgnore
 * keeps the user name and password out of JSON in both directions. The two-argument constructor
 * leaves the credentials null, and the parameterless one leaves everything at defaults.
 */
using System.Security;
using System.Text.Json.Serialization;

namespace ZENLELIX.Core.Infrastructure.Proxy.Entities;

[JsonSerializable(typeof(HttpProxySettings))]
public class HttpProxySettings
{
    public bool IsEnabled { get; set; }

    public Uri Uri { get; set; }

    [JsonIgnore]
    public string UserName { get; set; }

    [JsonIgnore]
    public SecureString Password { get; set; }

    public HttpProxySettings(bool isEnabled, Uri uri, string userName, SecureString password)
    {
        IsEnabled = isEnabled;
        Uri = uri;
        UserName = userName;
        Password = password;
    }

    public HttpProxySettings(bool isEnabled, Uri address)
    {
        IsEnabled = isEnabled;
        Uri = address;
    }

    public HttpProxySettings()
    {
    }
}
