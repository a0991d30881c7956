using Newtonsoft.Json;
namespace NorneLin.Models.VelriBex;
/// <summary>
/// The base result plus the shift id, sent as a string under shift_id.
/// </summary>
public class AddShiftDto : VelriBexBaseDto
{
	// ReSharper disable once StringLiteralTypo
	[JsonProperty("shift_id")]
	public string ShiftId
	{
		get;
		set;
	}
}
