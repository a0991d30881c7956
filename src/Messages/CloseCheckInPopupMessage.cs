/*
 * Messenger value message whose only payload is the bool given at construction.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace NorneLin.Messages
{
    public class CloseCheckInPopupMessage : ValueChangedMessage<bool>
    {
        public CloseCheckInPopupMessage(bool value)
            : base(value)
        {
        }
    }
}
