/*
 * Value message carrying one bool through the CommunityToolkit messenger.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace NorneLin.Messages
{
    public class RefreshShiftsMessage : ValueChangedMessage<bool>
    {
        public RefreshShiftsMessage(bool value)
            : base(value)
        {
        }
    }
}
