/*
 * Immutable message carrying one user name, fixed by the constructor.
 */
namespace ZENLELIX.Assistant.Messaging.Messages;

public class UserAuthenticated
{
    public string UserName { get; }

    public UserAuthenticated(string userName)
    {
        UserName = userName;
    }
}
