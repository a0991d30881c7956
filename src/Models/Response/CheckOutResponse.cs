/*
 * Adds optional message text to the shared success and error fields.
 */
namespace NorneLin.Models.Response
{
    public class CheckOutResponse : VelriBexResponse
    {
        public string? Message { get; set; }
    }
}
