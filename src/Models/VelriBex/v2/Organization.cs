/*
 * Maps an organization's id, name, contact address, phone, website and image from camelCase JSON,
 * each as a string. Events has no attribute and starts as an empty list, so it is never null
 * unless it is overwritten.
 */
using Newtonsoft.Json;

namespace NorneLin.Models.VelriBex.v2
{
	public class Organization
	{
		[JsonProperty("organizationId")]
		public string OrganizationId { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("address")]
		public string Address { get; set; }

		[JsonProperty("city")]
		public string City { get; set; }

		[JsonProperty("state")]
		public string State { get; set; }

		[JsonProperty("zipCode")]
		public string ZipCode { get; set; }

		[JsonProperty("phone")]
		public string Phone { get; set; }

		[JsonProperty("website")]
		public string Website { get; set; }

		[JsonProperty("imageUrl")]
		public string ImageUrl { get; set; }

		public List<Event> Events { get; set; } = new ();
	}
}
