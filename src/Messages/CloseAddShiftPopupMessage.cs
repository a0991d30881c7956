/*
 * Messenger value message whose only payload is the bool given at construction.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace NorneLin.Messages
{
    public class CloseAddShiftPopupMessage : ValueChangedMessage<bool>
    {
        public CloseAddShiftPopupMessage(bool value)
            : base(value)
        {
        }
    }
}
