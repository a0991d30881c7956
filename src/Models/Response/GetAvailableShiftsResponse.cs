/*
 * Adds a list of available-shift entries that starts empty rather than null.
 */
using System.Collections.Generic;
using System.Text.Json;
using NorneLin.Models.VelriBex;

namespace NorneLin.Models.Response
{
    public class GetAvailableShiftsResponse : VelriBexResponse
    {
        public List<AvailableShiftsDto> Shifts { get; set; } = new();
    }
}
