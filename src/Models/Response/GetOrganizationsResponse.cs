/*
 * Adds an organization list that starts empty rather than null, until someone assigns it.
 */
using System.Collections.Generic;
using System.Text.Json;
using NorneLin.Models.VelriBex;

namespace NorneLin.Models.Response
{
    public class GetOrganizationsResponse : VelriBexResponse
    {
        public List<OrganizationDto> Organizations { get; set; } = new ();
    }
}
