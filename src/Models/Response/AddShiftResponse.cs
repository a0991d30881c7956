/*
 * Adds optional message text to the shared success and error fields.
 */
namespace NorneLin.Models.Response
{
    public class AddShiftResponse : VelriBexResponse
    {
        public string? Message { get; set; }
    }
}
