/*
 * Groups a shift id, an organization id and a screen source into one object.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
namespace NorneLin.Models;
public class CheckInOutMessageDto
{
	public int ShiftId
	{
		get; set;
	}
	public int OrganizationId
	{
		get;
		set;
	}
	public ScreenSource ScreenSource
	{
		get;
		set;
	}
}
