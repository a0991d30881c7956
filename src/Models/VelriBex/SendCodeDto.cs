/*
 * Response carrying a token and an organization list that defaults to empty, plus the inherited
 * success fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex;
public class SendCodeDto : VelriBexBaseDto
{
	[JsonProperty("token")]
	public string Token
	{
		get;
		set;
	}

	[JsonProperty("organizations")]
	public List<OrganizationDto> Organizations
	{
		get;
		set;
	} = new ();
}
