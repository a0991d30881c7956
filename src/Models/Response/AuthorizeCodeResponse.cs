/*
 * Adds an optional token string to the shared success and error fields.
 */
using System.Text.Json;

namespace NorneLin.Models.Response
{
    public class AuthorizeCodeResponse : VelriBexResponse
    {
        public string? Token { get; set; }
    }
}
