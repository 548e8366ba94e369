/*
 * Message with no fields; only its type carries meaning.
 */
namespace ZENLELIX.Assistant.Messages
{
    public class GetStatusNotification
    {
        public GetStatusNotification() { }
    }
}
