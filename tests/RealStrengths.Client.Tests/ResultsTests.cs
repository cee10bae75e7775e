/*
 * Checks the assessment, profile and share views against canned results. The tests cover how
 * strengths render, where Learn more leads for members and for visitors, PDF download, the
 * one-time leadership notice, and the share dialog's email and copy actions. ServeAssessment
 * answers the assessment route for ProfileGuid with three strengths in a fixed order, so tests can
 * assert that order and that the first strength drives Learn more. Visitors reach the shared view
 * through the share URL with an id query value, while members use their signed-in profile guid.
 * Messages from the share dialog are read from MessageService, not from the markup.
 */
using Microsoft.AspNetCore.Components;
using System.Net;
using RealStrengths.Client.Pages.Results;
using RealStrengths.Models;
using RealStrengths.Models.ResultsModels;

namespace RealStrengths.Client.Tests;

public class ResultsTests : ClientTest
{
	private void ServeAssessment() => Server.On($"GET api/results/assessment/{ProfileGuid}", new AssessmentViewModel
	{
		userProfileGuid = ProfileGuid,
		nameOnProfile = "Tess Trial",
		attributes = new() { Strength("Selling", "Facilitator"), Strength("Communication", "Aesthetic"), Strength("Serving", "Finalize") }
	});

	private static UserAssessmentAttributeModel Strength(string category, string name) =>
		new() { attributeCategoryName = category, attributeName = name, attributeDescription = "Line one\nLine two", attributePDF = "/media/x.pdf" };

	/// <summary>
	/// Clicks the first button or link with the given text, so duplicate labels resolve to the
	/// earliest one in the markup.
	/// </summary>
	private static void Click<T>(IRenderedComponent<T> cut, string text) where T : IComponent =>
		cut.FindAll("button, a").First(b => b.TextContent.Trim() == text).Click();

	[Fact]
	public void Assessment_shows_each_strength_and_learn_more_opens_its_overview()
	{
		SignIn();
		ServeAssessment();
		var cut = Render<AssessmentPage>();
		// Each strength's name appears as the category heading and its category name as the label.
		cut.WaitForAssertion(() => Assert.Equal(new[] { "Facilitator", "Aesthetic", "Finalize" }, cut.FindAll(".rs-results-category").Select(e => e.TextContent)));
		Assert.Equal(new[] { "Selling", "Communication", "Serving" }, cut.FindAll(".rs-results-category-label").Select(e => e.TextContent));
		Assert.Equal("Tess Trial", cut.Find(".rs-results-view-header-name").TextContent);

		Click(cut, "Learn more");

		// Learn more uses the first strength, lowercased, in the overview route.
		Assert.Equal("/attribute/facilitator/overview", Path);
	}

	[Fact]
	public void Assessment_with_a_malformed_id_shows_the_error()
	{
		UserState.Init(new UserStateInitModel());
		// An id that is not a guid must fail before any results request is made.
		Navigate("/results/assessment/share?id=not-a-guid");

		var cut = Render<AssessmentPage>();

		cut.WaitForAssertion(() => Assert.Contains("Something went wrong", cut.Find(".b-alert.danger").TextContent));
		Assert.DoesNotContain(Server.Requests, r => r.Route.StartsWith("GET api/results"));
	}

	[Fact]
	public void Learn_more_offers_a_visitor_the_assessment()
	{
		UserState.Init(new UserStateInitModel());
		ServeAssessment();
		Navigate($"/results/assessment/share?id={ProfileGuid}");
		var cut = Render<AssessmentPage>();
		cut.WaitForAssertion(() => cut.Find(".rs-results-category"));
		// Visitors get no share container; only members see it.
		Assert.Empty(cut.FindAll(".rs-results-share-container"));

		Click(cut, "Learn more");

		// A visitor's Learn more opens the "Unlock more" modal and stays on the share URL.
		Assert.Equal("Unlock more", cut.Find(".b-modal-title").TextContent);
		Assert.Equal($"/results/assessment/share?id={ProfileGuid}", Path);
	}

	[Fact]
	public void Download_posts_the_html_and_opens_the_ready_modal()
	{
		SignIn();
		ServeAssessment();
		// getHTMLForPrint returns a fixed string, so the test can find it inside the posted body.
		JSInterop.SetupModule("./scripts/results.js").Setup<string>("getHTMLForPrint", _ => true).SetResult("<html>kept</html>");
		Server.On("POST api/results/assessment/pdf", "/api/results/pdf/1");
		var cut = Render<AssessmentPage>();
		cut.WaitForAssertion(() => cut.Find(".rs-results-share-container"));

		Click(cut, "Download");

		cut.WaitForAssertion(() => Assert.Equal("/api/results/pdf/1", cut.Find(".b-modal a").GetAttribute("href")));
		Assert.Equal($"{{\"profileType\":0,\"userProfileGuid\":\"{ProfileGuid}\",\"html\":\"\\u003Chtml\\u003Ekept\\u003C/html\\u003E\"}}", Server.BodyOf("POST api/results/assessment/pdf"));
	}

	[Fact]
	public void Leadership_member_sees_the_welcome_notice_once()
	{
		SignIn("Leadership");
		ServeAssessment();
		// The dismiss reply returns the stored message, which is expected to land in
		// UserState.userMessageList.
		Server.On("POST api/user/dismissUserMessage", new UserMessageModel { userGuid = UserGuid, messageIdType = 1 });
		var cut = Render<AssessmentPage>();
		cut.WaitForAssertion(() => Assert.Contains("Leadership Strengths Report", cut.Find(".b-modal").TextContent));

		cut.Find(".b-modal-close").Click();

		cut.WaitForAssertion(() => Assert.Single(UserState.userMessageList));
		Assert.Contains("\"messageIdType\":1", Server.BodyOf("POST api/user/dismissUserMessage"));
		// A second render with the dismissed message already in UserState shows no modal, so the
		// notice appears only once.
		var again = Render<AssessmentPage>();
		again.WaitForAssertion(() => again.Find(".rs-results-category"));
		Assert.Empty(again.FindAll(".b-modal"));
	}

	[Fact]
	public void Profile_lists_its_groups_links_common_strengths_and_opens_the_others()
	{
		// hasProfile plus a profile guid makes the profile page fetch by the user guid, as the
		// route below shows.
		SignIn("Basic", new UserInitInfoModel { hasProfile = true, userProfileGuid = ProfileGuid });
		Server.On($"GET api/results/profile/{UserGuid}", new ProfileViewModel
		{
			UserProfileGuid = ProfileGuid,
			FullName = "Lee Leader",
			PrimaryAttributes = new() { new() { strFamilyName = "Selling", strAttributeName = "Motivator", audioUrl = "/media/m.mp3", pdfUrl = "/media/m.pdf" } },
			StyleAttributes = new() { new() { strFamilyName = "Thinking", strAttributeName = "Strategist", audioUrl = "/media/s.mp3", pdfUrl = "/media/s.pdf" } },
			NaturalAttributes = new() { new() { strFamilyName = "Serving", strAttributeName = "Create-Execute" } },
			UserTruths = new() { new() { Description = "My team wins together." } }
		});
		var cut = Render<ProfilePage>();
		cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll(".rs-profile-view-results-container-title").Count));
		Assert.Equal("My team wins together.", cut.Find(".rs-profile-view-truth-container li").TextContent);
		// The natural attribute links straight to its overview: "Create-Execute" becomes "create",
		// and profileTypeId 2 is carried along.
		Assert.Equal("/attribute/create/overview?profileTypeId=2", cut.Find("a[href*='attribute']").GetAttribute("href"));

		// Clicking a style attribute opens a modal with that attribute's own audio and pdf links.
		cut.FindAll(".rs-profile-attribute-secondary").Single(e => e.TextContent.Contains("Strategist")).Click();

		Assert.Equal("Strategist", cut.Find(".rs-profile-attr-modal-attr-name").TextContent);
		Assert.Equal("/media/s.mp3", cut.Find(".b-modal audio source").GetAttribute("src"));
		Assert.Equal("/media/s.pdf", cut.Find(".b-modal a").GetAttribute("href"));
	}

	private IRenderedComponent<ShareResults> RenderShare()
	{
		SignIn();
		// The share dialog is rendered already open, for the assessment profile type and
		// ProfileGuid.
		return Render<ShareResults>(p => p.Add(x => x.Show, true).Add(x => x.ProfileType, "assessment").Add(x => x.UserProfileGuid, ProfileGuid.ToString()));
	}

	[Theory]
	[InlineData(HttpStatusCode.OK, "Email Invite Sent!")]
	[InlineData(HttpStatusCode.BadRequest, "Please try again with a different email address.")]
	public void Share_email_invite_reports_the_mailer_answer(HttpStatusCode status, string message)
	{
		Server.On("POST api/sendEmail/invite", "", status);
		var cut = RenderShare();
		cut.FindAll("button").First(b => b.TextContent.Trim() == "Email").Click();

		cut.Find(".b-modal input").Change("friend@example.com");
		// The second input is the first name; the sender's full name is sent as emailMessage.
		cut.FindAll(".b-modal input")[1].Change("Fran");
		cut.Find(".b-modal form").Submit();

		// Exactly one message is expected, and its text depends on the response status.
		cut.WaitForAssertion(() => Assert.Equal(message, Assert.Single(Messages.Messages).Text));
		// The invite link points to the intro page on the test base address.
		Assert.Equal($"{{\"email\":\"friend@example.com\",\"firstName\":\"Fran\",\"link\":\"http://localhost/intro\",\"emailMessage\":\"Mem Ber\"}}",
			Server.BodyOf("POST api/sendEmail/invite"));
	}

	[Theory]
	[InlineData(true, "Link Copied!")]
	[InlineData(false, "Could not copy link.")]
	public void Share_copy_reports_the_script_answer(bool copied, string message)
	{
		var module = JSInterop.SetupModule("./scripts/share-results.js");
		module.Setup<bool>("shareResults.copyToClipboard", _ => true).SetResult(copied);
		var cut = RenderShare();

		// Last picks the final button labelled Link.
		cut.FindAll("button").Last(b => b.TextContent.Trim() == "Link").Click();

		cut.WaitForAssertion(() => Assert.Equal(message, Assert.Single(Messages.Messages).Text));
		// The copied link is the share URL, built from the base address and the profile guid.
		Assert.Equal($"http://localhost/results/assessment/share?id={ProfileGuid}", module.VerifyInvoke("shareResults.copyToClipboard").Arguments[0]);
	}
}
