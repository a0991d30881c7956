/*
 * Adds nothing to the base success flag and error message.
 */
namespace NorneLin.Models.Response
{
    public class SendEmailResponse : VelriBexResponse
    {
    }
}
