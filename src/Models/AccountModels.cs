/*
 * Data shapes for the account flow. AccountFormData is the form, with its checks given by
 * DataAnnotations attributes. AccountVerifyRequest and AccountVerifyResponse carry an email check
 * and its two yes/no answers. AccountModel is the creation body and adds tempGuid.
 * UserInfoResponse returns a user's name and email.
 */
using System.ComponentModel.DataAnnotations;

namespace RealStrengths.Models.AccountModels;

/// <summary>
/// The account form; members only fill in the email.
/// </summary>
public class AccountFormData
{
	[Required(ErrorMessage = "Email is required."), EmailAddress(ErrorMessage = "Please enter a valid email.")]
	public string email { get; set; }
	/// <summary>
	/// Phone, countryCode and referral have no attributes, so the form accepts them empty.
	/// </summary>
	public string phone { get; set; }
	[Required(ErrorMessage = "First name is required.")]
	public string firstName { get; set; }
	[Required(ErrorMessage = "Last name is required.")]
	public string lastName { get; set; }
	[Required(ErrorMessage = "Password is required.")]
	public string password { get; set; }
	/// <summary>
	/// Required only checks that a confirmation is present; no attribute here compares it with
	/// password.
	/// </summary>
	[Required(ErrorMessage = "Please confirm the password.")]
	public string passwordConfirmation { get; set; }
	public string countryCode { get; set; }
	public string referral { get; set; }
}

public class AccountVerifyRequest
{
	public string email { get; set; }
}

public class AccountVerifyResponse
{
	public bool isJalbetiaMember { get; set; }
	public bool isRealStrengthsUser { get; set; }
}

public class AccountModel
{
	public string email { get; set; }
	public string phone { get; set; }
	public string firstName { get; set; }
	public string lastName { get; set; }
	public string password { get; set; }
	public string passwordConfirmation { get; set; }
	public string referral { get; set; }
	public string countryCode { get; set; }
	/// <summary>
	/// The tests expect this to carry the trial user's guid when the account is created.
	/// </summary>
	public Guid tempGuid { get; set; }
}

public class UserInfoResponse
{
	public string email { get; set; }
	public string firstName { get; set; }
	public string lastName { get; set; }
}
