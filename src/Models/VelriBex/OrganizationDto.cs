/*
 * Maps an organization from JSON (id, name, logo and a settings object) and decides whether to
 * show the logo as an image or a text label instead.
 */
using NorneLin.Helpers;
using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex;
public class OrganizationDto
{
	[JsonProperty("id")]
	public int Id
	{
		get;
		set;
	}

	[JsonProperty("name")]
	public string Name
	{
		get;
		set;
	}

	[JsonProperty("logo")]
	public string Logo
	{
		get;
		set;
	}

	[JsonProperty("settings")]
	public Settings Settings
	{
		get;
		set;
	} = new ();

	public string ImageUrl => Logo;
	
	/// <summary>
	/// ShowLabel is the inverse of ShowImage, so exactly one of the two is true, depending on
	/// HelperFunctions.IsValidUrl.
	/// </summary>
	public bool ShowImage => HelperFunctions.IsValidUrl(ImageUrl);
	public bool ShowLabel => !ShowImage;
	public string MyShiftsLabel => "View my shifts";
	public string ViewShiftsLabel => "Search for more shifts";

	public float Radius { get => HelperFunctions.GetRadiusForBorder; }
}

/// <summary>
/// Holds per-organization settings, here an integer event-name display flag.
/// </summary>
public class Settings
{
	[JsonProperty("display_event_name")]
	public int DisplayEventName
	{
		get;
		set;
	}
}
