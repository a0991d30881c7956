/*
 * Response listing organizations, which in turn nest events, then jobs, then shifts.
 */
using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex.v2;
public class GetShifts : VelriBexBaseDto
{
	public List<Organization> Organizations { get; set; } = new();
}
