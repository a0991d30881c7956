/*
 * Holds a date and time as separate year, month, day, hour and minute strings, each read from a
 * lowercase JSON field of the same name.
 */
using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex;
public class DateTimeArray
{
    [JsonProperty("year")]
    public string Year
    {
        get; set;
    }

    [JsonProperty("month")]
    public string Month
    {
        get; set;
    }

    [JsonProperty("day")]
    public string Day
    {
        get; set;
    }

    [JsonProperty("hour")]
    public string Hour
    {
        get; set;
    }

    [JsonProperty("minute")]
    public string Minute
    {
        get; set;
    }
}
