/*
 * Defines ShiftItemDto, a shift row whose display values are derived from its begin and end times,
 * its description and its check-in state, and ShiftsDto, a response whose data payload is left
 * untyped. Reading When can swap the begin and end times stored on the object, which then affects
 * EventDate and EventTime.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using NorneLin.Helpers;

namespace NorneLin.Models.VelriBex;
public class ShiftItemDto
{
	public int Id { get; set; }

	public int OrganizationId
	{
		get;
		set;
	}

	public DateTime? BeginDateTime
	{
		get; set;
	}

	public DateTime? EndDateTime
	{
		get; set;
	}

	public string Opportunity
	{
		get;
		set;
	}

	public string Title
	{
		get;
		set;
	}

	public string Description
	{
		get;
		set;
	}

	public string ShiftDescription
	{
		get;
		set;
	}

	public bool HasDescription => !string.IsNullOrWhiteSpace(ShiftDescription);

	public bool ShiftDescriptionPlainText => !ContentHasHtml();

	public bool ShiftDescriptionHtml => ContentHasHtml();

	private bool ContentHasHtml()
	{
		return !string.IsNullOrEmpty(ShiftDescription) && ShiftDescription.Contains('<') && ShiftDescription.Contains('>');
	}
	
	/// <summary>
	/// The description is trimmed before being passed through the content wrapper and then the HTML
	/// wrapper.
	/// </summary>
	public HtmlWebViewSource ShiftDetailsHtmlSource
	{
		get
		{
			if (string.IsNullOrWhiteSpace(ShiftDescription))
			{
				return new HtmlWebViewSource();
			}

			return new HtmlWebViewSource
			{
				Html = Helpers.WebViewHelper.GetHtmlWrapper(Helpers.WebViewHelper.GetContentWrapper(ShiftDescription.Trim()))
			};
		}
	}

	public DateTime? CheckInDateTime
	{
		get;
		set;
	}

	public DateTime? CheckOutDateTime
	{
		get;
		set;
	}

	public bool CheckedIn
	{
		get;
		set;
	}

	public bool CheckedOut
	{
		get;
		set;
	}

	public string OpportunitySort
	{
		get
		{
			// A null or blank opportunity sorts under "?".
			if (string.IsNullOrWhiteSpace(Opportunity) || Opportunity.Length == 0)
			{
				return "?";
			}

			return Opportunity;
		}
	}
	
	public string EventDate
	{
		get
		{
			if (BeginDateTime.HasValue)
			{
				return BeginDateTime.Value.ToString("D");
			}

			return "";
		}
	}

	public string EventTime
	{
		get
		{
			// Example: 9:00 and 13:30 give "9:00 AM - 1:30 PM". With no end time, only the start
			// is shown.
			if (BeginDateTime.HasValue && EndDateTime.HasValue)
			{
				return $"{BeginDateTime:h:mm tt} - {EndDateTime:h:mm tt}";
			}

			if (BeginDateTime.HasValue)
			{
				return $"{BeginDateTime:h:mm tt}";
			}

			return "";
		}
	}

	public string When
	{
		get
		{
			// Both times are required, and if either is missing When is empty.
			if (BeginDateTime != null && EndDateTime is not null)
			{
				// If the begin date is after the end date... swap them....
				if (EndDateTime < BeginDateTime)
				{
					// The swap writes back to the properties, so later reads of EventDate and
					// EventTime see the reordered times.
					var b = BeginDateTime;
					BeginDateTime = EndDateTime;
					EndDateTime = b;
				}

				// The M pattern already includes the day number, and GetEndingForDate appends its
				// suffix for that day.
				if (HelperFunctions.IsTheSameDay(BeginDateTime.Value, EndDateTime.Value))
				{
					if (!HelperFunctions.IsTheSameTime(BeginDateTime.Value, EndDateTime.Value))
					{
						// #2 An Afternoon on Monday, February 6th
						return $"{BeginDateTime:h:mm tt} - {EndDateTime:h:mm tt} on {BeginDateTime.Value:dddd}, {BeginDateTime:M}{HelperFunctions.GetEndingForDate(BeginDateTime.Value.Day)}";
					}
					else
					{
						// #1 An Afternoon on Monday, February 6th - Single Time
						return $"{BeginDateTime:h:mm tt} on {BeginDateTime.Value:dddd}, {BeginDateTime:M}{HelperFunctions.GetEndingForDate(BeginDateTime.Value.Day)}";
					}
				}
				else
				{
					// #3
					var begin = $"{BeginDateTime:h:mm tt} {BeginDateTime.Value:dddd}, {BeginDateTime:M}{HelperFunctions.GetEndingForDate(BeginDateTime.Value.Day)}";
					// On different days, each end gets its own time, weekday and date, and the two
					// are joined with " - ".
					var end = $"{EndDateTime:h:mm tt} {EndDateTime.Value:dddd}, {EndDateTime:M}{HelperFunctions.GetEndingForDate(EndDateTime.Value.Day)}";

					return $"{begin} - {end}";
				}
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

	public string CheckInLabel
	{
		get
		{
			return "Check In";
		}
	}

	public string CheckOutLabel
	{
		get
		{
			return "Check Out";
		}
	}

	/// <summary>
	/// Check-in shows until the shift is checked in.
	/// </summary>
	public bool ShowCheckIn
	{
		get
		{
			return !CheckedIn;
		}
	}

	/// <summary>
	/// Check-out shows only between check-in and check-out.
	/// </summary>
	public bool ShowCheckOut
	{
		get
		{
			return CheckedIn && !CheckedOut;
		}
	}

	public bool CheckInEnabled
	{
		get
		{
			// Also false for a shift marked checked out without being checked in.
			return !CheckedIn && !CheckedOut;
		}
	}

	public bool CheckOutEnabled
	{
		get
		{
			// The expression reduces to CheckedIn && !CheckedOut, matching ShowCheckOut.
			return (CheckedIn || CheckedOut) && (CheckedIn && !CheckedOut);
		}
	}

	public int ShiftType
	{
		get;
		set;
	}

	/// <summary>
	/// Types 1 and 3 show the date, and only type 1 shows the time.
	/// </summary>
	public bool ShowEventDate
	{
		get {
			return ShiftType == 1 || ShiftType == 3;
		}
	}

	public bool ShowEventTime
	{
		get {
			return ShiftType == 1;
		}
	}

	public bool ShowEventName
	{
		get; set;
	}

	public float Radius { get => HelperFunctions.GetRadiusForBorder; }
}

public class ShiftsDto : VelriBexBaseDto
{
	/// <summary>
	/// Declared as object, so Newtonsoft stores a JSON object or array here as a JObject or JArray.
	/// </summary>
	[JsonProperty("data")]
	public object Data
	{
		get;
		set;
	}
}
