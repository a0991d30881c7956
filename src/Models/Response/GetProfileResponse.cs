/*
 * Adds a profile object, created empty when the response is constructed.
 */
using NorneLin.Models.VelriBex;

namespace NorneLin.Models.Response
{
    public class GetProfileResponse : VelriBexResponse
    {
        public ProfileDto Profile { get; set; } = new ProfileDto();
    }
}
