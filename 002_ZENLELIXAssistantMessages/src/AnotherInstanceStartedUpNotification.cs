/*
 * Message with no data; its type alone marks the event.
 */
namespace ZENLELIX.Assistant.Messages
{
    public class AnotherInstanceStartedUpNotification 
    {
        public AnotherInstanceStartedUpNotification() { }
    }
}
