/*
 * Value message whose Value property carries a CheckInOutMessageDto to messenger recipients.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using NorneLin.Models;

namespace NorneLin.Messages
{
    public class CancelShiftMessage : ValueChangedMessage<CheckInOutMessageDto>
    {
        public CancelShiftMessage(CheckInOutMessageDto value)
            : base(value)
        { }
    }
}
