/*
 * Holds a token, an email address, an organization list that starts empty, and an email-entered
 * flag.
 */
using NorneLin.Models.VelriBex;
namespace NorneLin.Models;
public class UserSettings
{
	public string Token
	{
		get; set;
	}

	public string EmailAddress
	{
		get;
		set;
	}

	public List<OrganizationDto> Organizations
	{
		get;
		set;
	} = new ();

	public bool EmailAddressEntered
	{
		get;
		set;
	}
}
