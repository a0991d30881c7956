/*
 * Messenger value message whose only payload is the bool given at construction.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace NorneLin.Messages
{
    public class CloseCancelPopupMessage : ValueChangedMessage<bool>
    {
        public CloseCancelPopupMessage(bool value)
            : base(value)
        {
        }
    }    
}
