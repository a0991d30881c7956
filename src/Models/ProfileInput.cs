/*
 * Holds profile form input and checks it: email, first name, last name and mobile number must not
 * be blank, and ZipCode is optional.
 */
using System.Text;
namespace NorneLin.Models;
public class ProfileInput
{
	public required string Email { get; set; }
	public required string FirstName { get; set; }
	public required string LastName { get; set; }
	public string? ZipCode { get; set; }
	public string MobileNumber { get; set; }

	public bool IsValid()
	{
		return (!string.IsNullOrWhiteSpace(Email)) &&
			(!string.IsNullOrWhiteSpace(FirstName)) &&
			(!string.IsNullOrWhiteSpace(LastName)) &&
			(!string.IsNullOrWhiteSpace(MobileNumber));
	}

	/// <summary>
	/// Returns an empty string when valid. Otherwise it returns one line per blank required field,
	/// in field order, each ending with a newline; for example, a blank first name and mobile
	/// number give two lines.
	/// </summary>
	public string GetValidationMessage()
	{
		if (IsValid())
		{
			return string.Empty;
		}

		var builder = new StringBuilder();

		if (string.IsNullOrWhiteSpace(Email))
		{
			builder.AppendLine("Email is required.");
		}

		if (string.IsNullOrWhiteSpace(FirstName))
		{
			builder.AppendLine("First Name is required.");
		}

		if (string.IsNullOrWhiteSpace(LastName))
		{
			builder.AppendLine("Last Name is required.");
		}

		if (string.IsNullOrWhiteSpace(MobileNumber))
		{
			builder.AppendLine("Mobile Number is required.");
		}

		return builder.ToString();
	}
}
