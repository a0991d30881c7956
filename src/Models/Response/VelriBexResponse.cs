/*
 * Base response holding a success flag, false by default, and optional error text.
 */
using System.Text.Json;

namespace NorneLin.Models.Response
{
    public class VelriBexResponse
    {
        public bool IsSuccessful { get; set; }

        public string? ErrorMessage { get; set; }
    }
}
