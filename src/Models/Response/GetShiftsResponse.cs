/*
 * Holds a raw Data string next to a parsed shift list that starts empty.
 */
using System.Collections.Generic;
using NorneLin.Models.VelriBex;

namespace NorneLin.Models.Response
{
    public class GetShiftsResponse : VelriBexResponse
    {
        public string? Data { get; set; }

        public List<ShiftItemDto> Shifts { get; set; } = new();
    }
}
