/*
 * Maps a job's id, name and description from camelCase JSON, with a Shifts list that starts empty.
 */
using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex.v2
{
	public class Job
	{
		[JsonProperty("jobId")]
		public string JobId { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		public List<Shift> Shifts { get; set; } = new ();
	}
}
