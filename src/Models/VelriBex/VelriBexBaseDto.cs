using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex;
public class VelriBexBaseDto
{
	[JsonProperty("success")]
	public int Success
	{
		get;
		set;
	}

	[JsonProperty("reason")]
	public string Reason
	{
		get;
		set;
	}

	/// <summary>
	/// Gets a value indicating if the Success property is true.
	/// </summary>
	public bool IsSuccessful
	{
		// Only 1 counts as success; 0, any other value or a missing field counts as failure.
		get { return Success == 1; }
	}
}
