/*
 * Value message carrying one bool through the CommunityToolkit messenger.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace NorneLin.Messages
{
    public class LoginMessage : ValueChangedMessage<bool>
    {
        public LoginMessage(bool value)
            : base(value)
        {
        }
    }
}
