/*
 * Messenger value message whose only payload is the bool given at construction.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace NorneLin.Messages
{
    public class RefreshAvailableShiftsMessage : ValueChangedMessage<bool>
    {
        public RefreshAvailableShiftsMessage(bool value)
            : base(value)
        {
        }
    }
}
