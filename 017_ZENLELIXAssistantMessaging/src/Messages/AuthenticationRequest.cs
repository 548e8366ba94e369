/*
 * Empty message whose type alone signals that authentication is requested.
 */
namespace ZENLELIX.Assistant.Messaging.Messages;

public class AuthenticationRequest
{
}
