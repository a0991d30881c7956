/*
 * Messenger value message carrying a CheckInOutMessageDto, handed to the base unchanged.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using NorneLin.Models;

namespace NorneLin.Messages
{
    public class CheckOutMessage : ValueChangedMessage<CheckInOutMessageDto>
    {
        public CheckOutMessage(CheckInOutMessageDto value)
            : base(value)
        { }
    }
}
