/*
 * SendEmailClientRequestModel carries a mail's address, first name, link and message.
 * EmailFormModel collects the address and first name; both are required, and the address must look
 * like an email.
 */
using System.ComponentModel.DataAnnotations;

namespace RealStrengths.Models.SendEmailModels;

public class SendEmailClientRequestModel
{
	public string Email { get; set; }
	public string FirstName { get; set; }
	public string Link { get; set; }
	public string EmailMessage { get; set; }
}

public class EmailFormModel
{
	[Required(ErrorMessage = "Email is required."), EmailAddress(ErrorMessage = "Please enter a valid email.")]
	public string Email { get; set; }

	[Required(ErrorMessage = "First name is required.")]
	public string FirstName { get; set; }
}
