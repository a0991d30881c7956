/*
 * Value message carrying one bool through the CommunityToolkit messenger.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace NorneLin.Messages
{
    public class LogoutMessage : ValueChangedMessage<bool>
    {
        public LogoutMessage(bool value)
            : base(value)
        {
        }
    }
}
