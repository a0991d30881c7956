/*
 * Messenger value message whose only payload is the bool given at construction.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace NorneLin.Messages
{
    public class CloseCheckOutPopupMessage : ValueChangedMessage<bool>
    {
        public CloseCheckOutPopupMessage(bool value)
            : base(value)
        {
        }
    }
}
