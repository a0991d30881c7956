/*
 * Adds a shift_id string to the inherited success and reason fields.
 */
using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex;
public class CheckInDto : VelriBexBaseDto
{
	[JsonProperty("shift_id")]
	public string ShiftId
	{
		get;
		set;
	}
}
