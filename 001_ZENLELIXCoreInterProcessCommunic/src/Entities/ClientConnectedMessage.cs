/*
 * An empty marker that a client sends so the server records its connection id.
 */
namespace ZENLELIX.Core.InterProcessCommunication.Entities;

public class ClientConnectedMessage
{
    public ClientConnectedMessage()
    {

    }
}
