/*
 * Maps one shift from camelCase JSON through Newtonsoft attributes; the id and all dates stay
 * unparsed strings, and some names differ, e.g. "shiftStart" fills StartDate.
 */
using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex.v2
{
    public class Shift
    {
        [JsonProperty("shiftId")]
        public string? ShiftId { get; set; }

        [JsonProperty("shiftStart")]
        public string? StartDate { get; set; }

        [JsonProperty("shiftEnd")]
        public string? EndDate { get; set; }

        [JsonProperty("description")]
        public string? Description { get; set; }

        /// <summary>
        /// A missing canCheckIn key leaves this false.
        /// </summary>
        [JsonProperty("canCheckIn")]
        public bool CanCheckIn { get; set; }

        [JsonProperty("checkInDate")]
        public string? CheckInDate { get; set; }

        [JsonProperty("checkOutDate")]
        public string? CheckOutDate { get; set; }
    }
}
