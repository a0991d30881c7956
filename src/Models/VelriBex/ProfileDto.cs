/*
 * Maps a profile response in camelCase JSON and joins the first and last names for display.
 */
using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex;
public class ProfileDto : VelriBexBaseDto
{
	[JsonProperty("email")]
	public string Email
	{
		get;
		set;
	}

	[JsonProperty("firstName")]
	public string FirstName
	{
		get;
		set;
	}

	[JsonProperty("lastName")]
	public string LastName
	{
		get;
		set;
	}

	[JsonProperty("zipCode")]
	public string ZipCode
	{
		get;
		set;
	}

	[JsonProperty("mobileNumber")]
	public string MobileNumber
	{
		get;
		set;
	}

	/// <summary>
	/// A single space is always inserted, and a null name part concatenates as empty, so one
	/// missing part leaves a leading or trailing space.
	/// </summary>
	public string FullName
	{
		get
		{
			return FirstName + " " + LastName;
		}
	}
}
