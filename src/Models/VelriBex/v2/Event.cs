/*
 * Maps an event from camelCase JSON fields for id, name, location, website and image. Jobs has no
 * attribute and starts as an empty list.
 */
using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex.v2
{
	public class Event
	{
		[JsonProperty("eventId")]
		public string EventId { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("programLocation")]
		public string ProgramLocation { get; set; }

		[JsonProperty("website")]
		public string Website { get; set; }

		[JsonProperty("imageUrl")]
		public string ImageUrl { get; set; }

		public List<Job> Jobs { get; set; } = new ();
	}
}
