/*
 * Wraps a CheckInOutMessageDto as a CommunityToolkit messenger value message.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using NorneLin.Models;

namespace NorneLin.Messages
{
    public class AddShiftMessage(CheckInOutMessageDto value) : ValueChangedMessage<CheckInOutMessageDto>(value)
    {
    }
}
