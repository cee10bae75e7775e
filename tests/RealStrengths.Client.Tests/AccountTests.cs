/*
 * Renders the account page for a visitor with a finished trial and drives it through each path.
 * The paths are the prefilled form, a created account, a refused one, mismatched passwords, and a
 * member sent to sign in. OpenForTrial sets the trial cookie and queues the userInfo and verify
 * replies on Server before rendering, then waits until a form appears. Each test then reads the
 * recorded requests, the JS interop calls, Messages and Path.
 */
using System.Net;
using AngleSharp.Dom;
using RealStrengths.Client.Pages.Account;
using RealStrengths.Models.AccountModels;

namespace RealStrengths.Client.Tests;

public class AccountTests : ClientTest
{
	private const string Create = "POST api/account/create";

	private IRenderedComponent<AccountPage> OpenForTrial(bool member)
	{
		StartTrial(completed: true);
		TrialCookie();
		Server.On($"GET api/account/userInfo/{UserGuid}", new UserInfoResponse { email = "tess@example.com", firstName = "Tess", lastName = "Trial" });
		Server.On("POST api/account/verify", new AccountVerifyResponse { isJalbetiaMember = member });
		var cut = Render<AccountPage>();
		cut.WaitForAssertion(() => cut.Find("form"));
		return cut;
	}

	/// <summary>
	/// StartsWith picks the label by its opening words: with labels "Password" and "Confirm
	/// Password", asking for "Password" matches only the first, while Single throws if two labels
	/// ever start alike.
	/// </summary>
	private static IElement Input(IRenderedComponent<AccountPage> cut, string label) =>
		cut.FindAll("label").Single(l => l.TextContent.Trim().StartsWith(label)).QuerySelector("input");

	private static void SubmitPasswords(IRenderedComponent<AccountPage> cut, string password, string confirmation)
	{
		Input(cut, "Password").Change(password);
		Input(cut, "Confirm Password").Change(confirmation);
		cut.Find("form").Submit();
	}

	[Fact]
	public void Trial_form_is_prefilled_and_locked_to_its_email()
	{
		var cut = OpenForTrial(member: false);

		Assert.Equal("tess@example.com", Input(cut, "Email").GetAttribute("value"));
		Assert.True(Input(cut, "Email").HasAttribute("readonly"));
		Assert.Equal("Tess", Input(cut, "First Name").GetAttribute("value"));
		Assert.Equal("text", Input(cut, "Last Name").GetAttribute("type"));
		Assert.Contains("tess@example.com", Server.BodyOf("POST api/account/verify"));
	}

	[Fact]
	public void Non_member_creates_the_account_and_opens_results()
	{
		var cut = OpenForTrial(member: false);
		Server.On(Create, "");

		SubmitPasswords(cut, "pw", "pw");

		cut.WaitForAssertion(() => Assert.Equal("/results/assessment?showIntroVideo=1", Path));
		Assert.Contains($"\"tempGuid\":\"{UserGuid}\"", Server.BodyOf(Create));
		Assert.Contains("\"email\":\"tess@example.com\"", Server.BodyOf(Create));
		// Two rsCookies.remove calls, one for each trial cookie.
		Assert.Equal(2, JSInterop.Invocations["rsCookies.remove"].Count);
		Assert.Equal(UserGuid, UserState.user.UserGuid);
	}

	[Fact]
	public void Refused_account_asks_for_another_email()
	{
		var cut = OpenForTrial(member: false);
		Server.On(Create, "", HttpStatusCode.Conflict);

		SubmitPasswords(cut, "pw", "pw");

		cut.WaitForAssertion(() => Assert.Equal("Please try again with a different email address.", Assert.Single(Messages.Messages).Text));
		Assert.Equal("/", Path);
	}

	[Fact]
	public void Mismatched_passwords_show_the_message_and_send_nothing()
	{
		var cut = OpenForTrial(member: false);

		SubmitPasswords(cut, "pw", "other");

		Assert.Equal("Passwords do not match", Assert.Single(Messages.Messages).Text);
		Assert.DoesNotContain(Server.Requests, r => r.Route == Create);
	}

	[Fact]
	public void Member_sees_only_login_which_goes_to_sign_in_and_back()
	{
		var cut = OpenForTrial(member: true);
		// A member's page shows a single input, so the registration fields are gone.
		cut.WaitForAssertion(() => Assert.Single(cut.FindAll("input")));

		cut.FindAll("button").Single(b => b.TextContent == "Login").Click();

		// The email is URL-encoded (@ as %40) but returnUrl is not, and returnUrl ends with the
		// trial user's guid.
		cut.WaitForAssertion(() => Assert.Equal($"http://127.0.0.1:5081/login?email=tess%40example.com&returnUrl=http://localhost/existing-account/{UserGuid}", Url));
	}
}
