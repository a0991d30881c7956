/*
 * Maps one available-shift record from snake_case JSON fields and adds display values computed
 * from it: a job name with its prefix stripped, a date and time from BeginDateTime, fixed button
 * labels, flags for HTML or plain-text descriptions with a wrapped WebView source, and visibility
 * flags from the numeric shift type. The computed getters build new strings or sources on every
 * read.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using NorneLin.Helpers;

namespace NorneLin.Models.VelriBex;
public class AvailableShiftsDto
{
	public int OrganizationId
	{
		get; set;
	}

	// ReSharper disable once StringLiteralTypo
	[JsonProperty("job_id")]
	public string JobId
	{
		get; set;
	}

	// ReSharper disable once StringLiteralTypo
	[JsonProperty("event_name")]
	public string EventName
	{
		get; set;
	}

	// ReSharper disable once StringLiteralTypo
	[JsonProperty("job_name")]
	public string JobName
	{
		get; set;
	}

	/// <summary>
	/// Removes job name prefix in case it exists.  example remove "Category: " from "Category: College Orientation".
	/// </summary>
	public string JobNameDisplay
	{
		get
		{
			if (string.IsNullOrEmpty(JobName))
			{
				return "";
			}

			// Only a colon after the first character triggers stripping. "Category: College
			// Orientation" gives "College Orientation", but ":abc" has index 0 and is returned
			// whole.
			if (JobName.Contains(":"))
			{
				var index = JobName.IndexOf(":", StringComparison.Ordinal);

				if (index > 0)
				{
					return JobName.Substring(index + 1).Trim();
				}
			}

			return JobName;
		}
	}

	// ReSharper disable once StringLiteralTypo
	[JsonProperty("job_password")]
	public string JobPassword
	{
		get; set;
	}

	// ReSharper disable once StringLiteralTypo
	[JsonProperty("shift_timing")]
	public string ShiftTiming
	{
		get; set;
	}

	// ReSharper disable once StringLiteralTypo
	[JsonProperty("job_description")]
	public string JobDescription
	{
		get; set;
	}

	// ReSharper disable once StringLiteralTypo
	[JsonProperty("shift_id")]
	public string ShiftId
	{
		get; set;
	}

	[JsonProperty("shift_password")]
	public string ShiftPassword
	{
		get; set;
	}

	[JsonProperty("checked")]
	public string Checked
	{
		get; set;
	}

	[JsonProperty("disabled")]
	public string Disabled
	{
		get; set;
	}

	[JsonProperty("location_name")]
	public string LocationName
	{
		get; set;
	}

	[JsonProperty("spots")]
	public int Spots
	{
		get; set;
	}

	[JsonProperty("start_date")]
	public string StartDate
	{
		get; set;
	}
	
	[JsonProperty("start_date_time_array")]
	public DateTimeArray StartDateTimeArray
	{
		get; set;
	}
	
	[JsonProperty("end_date_time_array")]
	public DateTimeArray EndDateTimeArray
	{
		get; set;
	}

	public DateTime? BeginDateTime
	{
		get; set;
	}

	public string EventDate
	{
		get
		{
			if (BeginDateTime.HasValue)
			{
				// "D" is the long date pattern of the current culture.
				return BeginDateTime.Value.ToString("D");
			}

			return "";
		}
	}

	public string EventTime
	{
		get
		{
			if (BeginDateTime.HasValue)
			{
				// Only the start time is shown; for example, 14:05 gives "2:05 PM" under an
				// English culture.
				return $"{BeginDateTime:h:mm tt}";
			}

			return "";
		}
	}

	public string ViewLabel
	{
		get
		{
			return "View Details";
		}
	}

	public string AddShiftLabel
	{
		get
		{
			return "Add Shift";
		}
	}

	// ReSharper disable once StringLiteralTypo
	public bool HasDescription => !string.IsNullOrWhiteSpace(JobDescription);

	public bool ShiftDescriptionPlainText => !ContentHasHtml();

	public bool ShiftDescriptionHtml => ContentHasHtml();

	/// <summary>
	/// Any text containing both '&lt;' and '&gt;' counts as HTML, so ShiftDescriptionPlainText and
	/// ShiftDescriptionHtml are always opposites.
	/// </summary>
	private bool ContentHasHtml()
	{
		return !string.IsNullOrEmpty(JobDescription) && JobDescription.Contains('<') && JobDescription.Contains('>');
	}

	public HtmlWebViewSource ShiftDetailsHtmlSource
	{
		get
		{
			// A blank description yields an empty source rather than wrapped empty markup.
			if (string.IsNullOrWhiteSpace(JobDescription))
			{
				return new HtmlWebViewSource();
			}

			return new HtmlWebViewSource
			{
				Html = Helpers.WebViewHelper.GetHtmlWrapper(Helpers.WebViewHelper.GetContentWrapper(JobDescription))
			};
		}
	}

	// 0=Regular shift
	// 1=Event(date and time), times would show instead of "Show Times"
	// 2=Info Only
	// 3=Event(date only)
	[JsonProperty("shift_type")]
	public string ShiftType
	{
		get; set;
	}

	/// <summary>
	/// A null, empty or non-numeric ShiftType falls back to 0, the regular shift, so neither the
	/// date nor the time is shown.
	/// </summary>
	private int ShiftTypeInt
	{
		get
		{
			var result = int.TryParse(ShiftType, out var shiftTypeInt);

			return result ? shiftTypeInt : 0;
		}
	}

	/// <summary>
	/// Types 1 and 3 show the date, and only type 1 also shows the time.
	/// </summary>
	public bool ShowEventDate => ShiftTypeInt == 1 || ShiftTypeInt == 3;

	public bool ShowEventTime => ShiftTypeInt == 1;

	public bool ShowEventName
	{
		get; set;
	}

	public float Radius
	{
		get { return HelperFunctions.GetRadiusForBorder; }
	}
}
