/*
 * Drives the recorder page against a mocked recorder.js module. The page calls the module to
 * start, stop and upload, and each test plays the module's callbacks by invoking the page's Handle
 * methods directly. Where the page goes next depends on the user: a trial goes to /account and a
 * member goes to the assessment results with the intro video flag. Each test first waits for the
 * Record Start button, which appears once the module has loaded.
 */
using Microsoft.JSInterop;
using RealStrengths.Client.Pages.Recorder;
using RealStrengths.Models;

namespace RealStrengths.Client.Tests;

public class RecorderTests : ClientTest
{
	private BunitJSInterop RecorderModule(bool audioOnly = false)
	{
		var module = JSInterop.SetupModule("./scripts/recorder.js");
		// isAudioOnly chooses between the video layout and the microphone-only layout.
		module.Setup<bool>("recorder.isAudioOnly").SetResult(audioOnly);
		return module;
	}

	/// <summary>
	/// Single fails the test if no button or more than one button has the label.
	/// </summary>
	private static void ClickButton(IRenderedComponent<RecorderPage> cut, string text) =>
		cut.FindAll("button").Single(b => b.TextContent.Trim() == text).Click();

	[Theory]
	[InlineData(false, "/account")]
	[InlineData(true, "/results/assessment?showIntroVideo=1")]
	public void Skip_posts_the_skip_and_moves_on(bool signedIn, string next)
	{
		// A trial also needs the cookie, so the page can read the trial user guid for the skip
		// body.
		if (signedIn) { SignIn(); } else { StartTrial(completed: true); TrialCookie(); }
		RecorderModule();
		Server.On("POST api/questionnaire/videoRecordingSkipped", "");
		var cut = Render<RecorderPage>();
		cut.WaitForAssertion(() => cut.Find("button[title='Record Start']"));

		ClickButton(cut, "Skip");

		cut.WaitForAssertion(() => Assert.Equal(next, Path));
		// Both guids are sent for members and trials alike; the doubled braces are literal JSON
		// braces in the interpolated string.
		Assert.Equal($"{{\"userGuid\":\"{UserGuid}\",\"userProfileGuid\":\"{ProfileGuid}\"}}", Server.BodyOf("POST api/questionnaire/videoRecordingSkipped"));
	}

	[Fact]
	public async Task Record_stop_and_continue_uploads_the_take_and_moves_on()
	{
		StartTrial(completed: true);
		TrialCookie();
		var module = RecorderModule();
		var cut = Render<RecorderPage>();
		cut.WaitForAssertion(() => cut.Find("button[title='Record Start']"));
		Assert.Empty(cut.FindAll(".recorder-container.audio"));

		cut.Find(".recorder-button-container").Click();
		module.VerifyInvoke("recorder.startRecord");
		// Stands in for the module's started callback; after it, the second click is expected to
		// call stopRecord.
		await cut.InvokeAsync(cut.Instance.HandleRecordingStarted);
		cut.Find(".recorder-button-container").Click();
		module.VerifyInvoke("recorder.stopRecord");
		await cut.InvokeAsync(cut.Instance.HandleRecordingStopped);
		ClickButton(cut, "Continue");

		// Skip(1) drops the first argument, leaving the user guid and the profile guid.
		cut.WaitForAssertion(() => Assert.Equal(new object[] { UserGuid, ProfileGuid }, module.VerifyInvoke("recorder.postVideoRecording").Arguments.Skip(1)));
		await cut.InvokeAsync(cut.Instance.HandlePostVideoRecordingSuccess);
		Assert.Equal("/account", Path);
	}

	[Fact]
	public async Task Recording_error_without_a_profile_is_logged_and_moves_on()
	{
		// No profile guid is set here, so the error handler still navigates, and the failure it
		// meets is written to the console.
		SignIn(info: new UserInitInfoModel { hasCompletedQuestionnaire = true });
		RecorderModule();
		var cut = Render<RecorderPage>();
		cut.WaitForAssertion(() => cut.Find("button[title='Record Start']"));
		var log = new StringWriter();
		// Console output is captured so the logged message can be checked.
		Console.SetOut(log);

		await cut.InvokeAsync(() => cut.Instance.HandleRecordingError("NotAllowedError"));

		Assert.Equal("/results/assessment?showIntroVideo=1", Path);
		cut.WaitForAssertion(() => Assert.Contains("Nullable object must have a value.", log.ToString()));
	}

	[Fact]
	public void Recorder_without_a_camera_records_sound_only()
	{
		StartTrial(completed: true);
		RecorderModule(audioOnly: true);

		var cut = Render<RecorderPage>();

		cut.WaitForAssertion(() => Assert.NotNull(cut.Find(".recorder-container.audio .IconMicrophone")));
	}

	[Fact]
	public void Recorder_whose_scripts_fail_to_load_shows_the_error()
	{
		StartTrial(completed: true);
		// Only the vendor script load throws, and the page shows the danger alert instead of the
		// recorder.
		RecorderModule().SetupVoid("recorder.loadScript", "./scripts/vendor/record-rtc.js").SetException(new JSException("missing"));

		var cut = Render<RecorderPage>();

		cut.WaitForAssertion(() => Assert.Contains("Something went wrong", cut.Find(".b-alert.danger").TextContent));
	}
}
