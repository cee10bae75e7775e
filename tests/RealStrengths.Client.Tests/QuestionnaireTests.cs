/*
 * Covers the trial intro form, the start page and the questionnaire page by checking request
 * bodies, cookies, JS calls, UserState flags and where each flow navigates. OpenIntroForm and
 * ServeScenarios set up the state and canned replies that several tests share. Create and Answer
 * name the routes whose bodies are asserted. Tests that click and then assert navigation rely on
 * the handler finishing against the in-memory server. Pages that load data on render are awaited
 * with WaitForAssertion.
 */
using System.Net;
using RealStrengths.Client.Pages.Intro;
using RealStrengths.Client.Pages.Questionnaire;
using RealStrengths.Client.Services;
using RealStrengths.Models;
using RealStrengths.Models.QuestionnaireModels;

namespace RealStrengths.Client.Tests;

public class QuestionnaireTests : ClientTest
{
	private const string Create = "POST api/questionnaire/createPublicQuestionnaire";
	private const string Answer = "POST api/questionnaire/scenarioAnswer";
	/// <summary>
	/// A fresh guid in each test proves the stored cookie came from the create response and not
	/// from the fixed guids.
	/// </summary>
	private readonly Guid trialGuid = Guid.NewGuid();

	private IRenderedComponent<IntroPage> OpenIntroForm()
	{
		// An empty init model leaves the visitor anonymous, so the intro page shows the form
		// instead of creating the questionnaire directly.
		UserState.Init(new UserStateInitModel());
		Server.On(Create, new PublicQuestionnaireResponseModel { userGuid = trialGuid, userProfileGuid = ProfileGuid });
		var cut = Render<IntroPage>();
		// The purple button opens the modal form, and the inputs below exist only after this
		// click.
		cut.Find("button.rs-button-purple").Click();
		cut.Find("input[placeholder='First Name']").Change("Tess");
		cut.Find("input[placeholder='Last Name']").Change("Trial");
		cut.Find("select").Change("Canada");
		return cut;
	}

	[Fact]
	public async Task Intro_form_creates_the_questionnaire_stores_the_trial_and_moves_on()
	{
		var cut = OpenIntroForm();
		cut.Find("input[placeholder='Email']").Change("tess@example.com");

		cut.Find(".b-modal form").Submit();

		// The first and last name fields are joined with a space into nameOnProfile.
		Assert.Contains("\"email\":\"tess@example.com\"", Server.BodyOf(Create));
		Assert.Contains("\"nameOnProfile\":\"Tess Trial\"", Server.BodyOf(Create));
		Assert.Contains(JSInterop.Invocations["rsCookies.set"], i => i.Arguments.SequenceEqual(new object[] { CookieService.TrialUserGuidCookie, trialGuid.ToString() }));
		Assert.Contains(JSInterop.Invocations["rsCookies.set"], i => i.Arguments.SequenceEqual(new object[] { CookieService.TrialUserProfileGuidCookie, ProfileGuid.ToString() }));
		JSInterop.VerifyInvoke("submitMarketoForm");
		Assert.Equal(ProfileGuid, UserState.userProfileGuid);

		// Navigation waits for the marketing form callback, which the test raises by hand because
		// no script runs here.
		await cut.InvokeAsync(cut.Instance.NavigateAfterMarketoFormSubmission);

		Assert.Equal("/questionnaire", Path);
	}

	[Fact]
	public void Intro_form_without_email_stops_at_the_validation_message()
	{
		var cut = OpenIntroForm();

		cut.Find(".b-modal form").Submit();

		Assert.Equal("Email is required.", cut.Find(".validation-message").TextContent);
		// An empty request list proves that validation stops the create call before anything is
		// sent.
		Assert.Empty(Server.Requests);
	}

	[Fact]
	public void Intro_without_the_marketing_script_goes_straight_on()
	{
		// A failing loadScript stands for a blocked marketing script. The page then moves on at
		// once and never submits the marketing form.
		JSInterop.SetupVoid("loadScript", _ => true).SetException(new Microsoft.JSInterop.JSException("blocked"));
		var cut = OpenIntroForm();
		cut.Find("input[placeholder='Email']").Change("tess@example.com");

		cut.Find(".b-modal form").Submit();

		Assert.Empty(JSInterop.Invocations["submitMarketoForm"]);
		Assert.Equal("/questionnaire", Path);
	}

	[Fact]
	public void Intro_for_a_signed_in_member_skips_the_form()
	{
		// An empty info model gives the member no profile, so the button creates one for the
		// member's own guid without showing the form.
		SignIn(info: new UserInitInfoModel());
		Server.On(Create, new PublicQuestionnaireResponseModel { userGuid = UserGuid, userProfileGuid = ProfileGuid });
		var cut = Render<IntroPage>();

		cut.Find("button.rs-button-purple").Click();

		Assert.Contains($"\"userGuid\":\"{UserGuid}\"", Server.BodyOf(Create));
		Assert.Empty(cut.FindAll("form input"));
		Assert.Equal("/questionnaire", Path);
	}

	[Fact]
	public void Start_page_starts_an_assigned_questionnaire()
	{
		// hasStartedQuestionnaire is left false, so the assertion below shows that the start page
		// is what sets it.
		SignIn(info: new UserInitInfoModel { userProfileGuid = ProfileGuid });
		var cut = Render<QuestionnaireStartPage>();

		cut.Find("button").Click();

		Assert.True(UserState.hasStartedQuestionnaire);
		Assert.Equal("/questionnaire", Path);
	}

	private void ServeScenarios(bool started, int? current)
	{
		// The trial has neither started nor completed, so the scenarios response, not UserState,
		// decides where the page resumes.
		StartTrial(completed: false);
		Server.On($"GET api/questionnaire/scenarios/{ProfileGuid}", new GetScenariosResponseModel
		{
			questionnaireStarted = started,
			currentScenarioId = current,
			scenarios = new() { Scenario(1, "First statement"), Scenario(2, "Second statement"), Scenario(3, "Last statement") }
		});
		// Empty body, because the page needs only a success status from the answer post.
		Server.On(Answer, "");
	}

	private static ScenarioModel Scenario(int id, string text) => new() { profileScenarioID = id, profileDefID = 1, userProfileID = 7, scenarioText = text };

	[Fact]
	public void Questionnaire_answers_submit_and_advance_to_the_recorder()
	{
		ServeScenarios(started: false, current: null);
		var cut = Render<QuestionnairePage>();
		cut.WaitForAssertion(() => Assert.Equal("First statement", cut.Find(".rs-questionnaire-statement").TextContent));
		// Next stays disabled until an answer is chosen.
		Assert.True(cut.Find(".rs-questionnaire-nav-button").HasAttribute("disabled"));

		cut.Find("[aria-label='agree strongly']").Click();
		cut.WaitForAssertion(() => Assert.False(cut.Find(".rs-questionnaire-nav-button").HasAttribute("disabled")));
		Assert.Equal("true", cut.Find("[aria-label='agree strongly']").GetAttribute("aria-checked"));
		cut.Find(".rs-questionnaire-nav-button").Click();

		// "agree strongly" is posted as left 0 and right 9, and the first of three answers is not
		// marked last.
		Assert.Contains("\"profileScenarioID\":1,\"profileDefID\":1,\"userProfileID\":7,\"userAnswerLeftScore\":0,\"userAnswerRightScore\":9,\"isLastAnswer\":false", Server.BodyOf(Answer));
		cut.WaitForAssertion(() => Assert.Equal("Second statement", cut.Find(".rs-questionnaire-statement").TextContent));
		// With one of three scenarios answered, progress shows 33%.
		Assert.Equal("33%", cut.Find(".questionnaire-progress-text").TextContent);

		cut.Find("[aria-label='disagree strongly']").Click();
		cut.Find(".rs-questionnaire-nav-button").Click();
		cut.Find("[aria-label='disagree slightly']").Click();
		// On the last scenario the nav button reads Complete, and its post carries isLastAnswer
		// true.
		Assert.Equal("Complete", cut.Find(".rs-questionnaire-nav-button").TextContent);
		cut.Find(".rs-questionnaire-nav-button").Click();

		// "disagree slightly" is posted as left 3 and right 0 on the final answer.
		Assert.Contains("\"userAnswerLeftScore\":3,\"userAnswerRightScore\":0,\"isLastAnswer\":true", Server.BodyOf(Answer));
		Assert.True(UserState.hasCompletedQuestionnaire);
		Assert.Equal("/recorder", Path);
	}

	[Fact]
	public void Questionnaire_resumes_at_the_current_scenario()
	{
		ServeScenarios(started: true, current: 2);

		var cut = Render<QuestionnairePage>();

		cut.WaitForAssertion(() => Assert.Equal("Second statement", cut.Find(".rs-questionnaire-statement").TextContent));
		// Resuming at scenario 2 counts the first as answered, so progress matches the fresh flow
		// after one answer.
		Assert.Equal("33%", cut.Find(".questionnaire-progress-text").TextContent);
	}

	[Fact]
	public void Questionnaire_that_fails_to_load_shows_the_error()
	{
		StartTrial(completed: false);
		// A 500 from the scenarios route makes the page show its generic error alert.
		Server.On($"GET api/questionnaire/scenarios/{ProfileGuid}", "", HttpStatusCode.InternalServerError);

		var cut = Render<QuestionnairePage>();

		cut.WaitForAssertion(() => Assert.Contains("Something went wrong", cut.Find(".b-alert").TextContent));
	}

	[Fact]
	public void Questionnaire_sends_a_member_who_has_not_started_to_the_start_page()
	{
		// Without hasStartedQuestionnaire, the member is redirected to the start page as soon as
		// the questionnaire page renders.
		SignIn(info: new UserInitInfoModel { userProfileGuid = ProfileGuid });

		Render<QuestionnairePage>();

		Assert.Equal("/questionnaire-start", Path);
	}
}
