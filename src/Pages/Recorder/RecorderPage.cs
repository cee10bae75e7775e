/*
 * Records a spoken or filmed answer to one prompt through a JavaScript recorder module and uploads
 * it, or logs a skip instead. After the first render the page imports recorder.js and loads a
 * vendor script. If the module reports Safari-only, the page skips straight ahead; otherwise it
 * reveals the recorder UI. The module reports progress through the [JSInvokable] handlers using a
 * DotNetObjectReference, and those handlers flip the recording flags that BuildRenderTree reads to
 * pick which button to show. Upload success, recorder errors and skips all end in
 * HandleProceedToNextStep, and disposal releases both the reference and the module.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Jalbetia.UI.Components;
using Jalbetia.UI.Components.Icons;
using Jalbetia.UI.Services;
using Jalbetia.UI.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using RealStrengths.Client.Services;
using RealStrengths.Models.QuestionnaireModels;

namespace RealStrengths.Client.Pages.Recorder
{
	[Route("/recorder")]
	public class RecorderPage : ComponentBase, IAsyncDisposable
	{
		[Inject]
		private IJSRuntime JS { get; set; }

		[Inject]
		private HttpClient Http { get; set; }

		[Inject]
		private UserState UserState { get; set; }

		[Inject]
		private MessageService Message { get; set; }

		[Inject]
		private QuestionnaireService QuestionnaireService { get; set; }

		[Inject]
		private CookieService CookieService { get; set; }

		[Inject]
		private NavigationManager Navigation { get; set; }

		/// <summary>
		/// Stays true until first-render JS setup finishes or fails; while it is true, only the
		/// spinner is rendered.
		/// </summary>
		private bool isRendering = true;
		private ElementReference refVideo;
		/// <summary>
		/// Created in OnAfterRenderAsync, so it is null until the first render's setup runs. The
		/// module needs it to call back into this component.
		/// </summary>
		private DotNetObjectReference<RecorderPage>? refDotNet;
		/// <summary>
		/// Null until the import succeeds; the wrapper methods check it and do nothing while it is
		/// null.
		/// </summary>
		private IJSObjectReference? moduleRecorder;

		public bool recorderHasError = false;
		public bool submitting = false;
		public bool timerActive = false;
		public bool audioOnly = false;

		private bool recordingApproved = false;
		private string? recordingCountDown;
		private bool recordingInitialized = false;
		/// <summary>
		/// Together with recordingInitialized and recordingStopped this forms the recorder state.
		/// All false is idle and shows Start. Started but not stopped shows Stop. Stopped shows
		/// Record Again and Continue.
		/// </summary>
		private bool recordingStarted = false;
		private bool recordingStopped = false;
		private bool recordingLoadingCamera = false;
		private bool errorMessageVisible = false;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			if (isRendering)
			{
				// Bail early and leave the loading spinner visible before the JS check finishes
				builder.OpenElement(0, "div");
				builder.AddAttribute(1, "class", "rs-recorder-view");
				builder.OpenComponent<Loading>(2);
				builder.AddAttribute(3, "Center", true);
				builder.AddAttribute(4, "Size", Sizes.Lg);
				builder.CloseComponent();
				builder.CloseElement();
			}
			else
			{
				builder.OpenElement(5, "div");
				builder.AddAttribute(6, "class", "rs-recorder-view");
				builder.AddMarkupContent(7, "<h1><strong>Why do you enjoy your profession?</strong></h1>\r\n\t\t");
				builder.AddMarkupContent(8, "<h5><strong>Please record a 60-90 second recording with your response.</strong></h5>\r\n\t\t");
				builder.AddMarkupContent(9, "<p class=\"mb-4\">Once you are ready to start your recording, select the Record button. You will get a 3-second countdown to start. Once you&apos;re ready to stop recording, select the Record button again. You can re-record by selecting the &quot;Record Again&quot; button or click the &quot;Continue&quot; button when done.</p>\r\n\t\t");
				// Catches exceptions thrown while rendering the recorder section and swaps in the
				// warning alert, which links to results.
				builder.OpenComponent<ErrorBoundary>(10);
				builder.AddAttribute(11, "ChildContent", (RenderFragment)(content =>
				{
					content.OpenElement(12, "section");
					content.OpenElement(13, "div");
					content.AddAttribute(14, "class", RecorderContainerClassNames());
					content.AddMarkupContent(15, "<div class=\"recorder-spacer\"></div>\r\n\t\t\t\t\t\t");

					content.OpenElement(16, "video");
					content.AddAttribute(17, "autoplay");
					content.AddAttribute(18, "playsinline");
					content.AddAttribute(19, "disablepictureinpicture");
					content.AddAttribute(20, "class", "recorder");
					content.AddAttribute(21, "width", "1600");
					content.AddAttribute(22, "height", "900");
					// Native video controls appear only while a stopped take is waiting for the
					// user's choice.
					content.AddAttribute(23, "controls", recordingStopped && !recordingApproved);
					// refVideo is handed to the JS startRecord, stopRecord and resetVideoSrc
					// calls, so it must be captured before any of them run.
					content.AddElementReferenceCapture(24, value => refVideo = value);
					content.CloseElement();

					// Loading camera and microphone
					if (recordingLoadingCamera)
					{
						// This spinner shows between HandleCameraLoading and
						// HandleCameraLoadingComplete.
						content.OpenElement(25, "div");
						content.AddAttribute(26, "class", "recorder-button-container");
						content.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartRecord));
						content.OpenElement(28, "button");
						content.AddAttribute(29, "class", "recorder-button");
						content.OpenComponent<Loading>(30);
						content.AddAttribute(31, "Class", "recorder-loading");
						content.CloseComponent();
						content.CloseElement();
						content.CloseElement();
					}

					// Start Recording
					if (!recordingStarted && !recordingStopped && !recordingInitialized)
					{
						// Start appears only in the idle state. HandleCameraLoading sets
						// recordingInitialized, so Start disappears as soon as JS reports that the
						// camera is loading.
						content.OpenElement(32, "div");
						content.AddAttribute(33, "class", "recorder-button-container");
						content.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartRecord));
						content.OpenElement(35, "button");
						content.AddAttribute(36, "class", "recorder-button");
						content.AddAttribute(37, "title", "Record Start");
						content.OpenElement(38, "span");
						content.AddAttribute(39, "class", "recorder-button-start");
						// In audio-only mode a microphone icon fills the start button; otherwise
						// the span is left empty.
						if (audioOnly)
						{
							content.OpenComponent<IconMicrophone>(40);
							content.AddAttribute(41, "Variant", Variants.Light);
							content.AddAttribute(42, "Size", IconSizes.Lg);
							content.CloseComponent();
						}
						content.CloseElement();
						content.CloseElement();
						content.CloseElement();
					}

					// Stop Recording
					if (recordingStarted && !recordingStopped)
					{
						// Shown from HandleRecordingStarted until HandleRecordingStopped.
						content.OpenElement(43, "div");
						content.AddAttribute(44, "class", "recorder-button-container");
						content.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StopRecord));
						content.AddMarkupContent(46, "<button class=\"recorder-button\" title=\"Record Stop\"><span class=\"recorder-button-stop\"></span></button>");
						content.CloseElement();
					}
					content.CloseElement();

					// Uploading
					if (submitting)
					{
						// submitting is set by HandleSubmitVideo and cleared by
						// HandlePostVideoRecordingSuccess or by the submit failure path.
						content.OpenComponent<Alert>(47);
						content.AddAttribute(48, "Variant", Variants.Info);
						content.AddAttribute(49, "Class", "mb-3");
						content.AddAttribute(50, "ChildContent", (RenderFragment)(alertContent =>
						{
							alertContent.AddContent(51, "Uploading video. This may take a while.");
						}));
						content.CloseComponent();
					}

					// Proceed Without Recording
					if (recordingStopped && !recordingApproved)
					{
						// These review buttons stay visible while recordingStopped is true;
						// HandleReRecord clears it.
						content.OpenElement(52, "div");
						content.AddAttribute(53, "class", "flex justify-content-between mt-3");

						content.OpenComponent<Button>(54);
						content.AddAttribute(55, "Variant", Variants.Danger);
						content.AddAttribute(56, "Outlined", true);
						content.AddAttribute(57, "OnClick", EventCallback.Factory.Create(this, HandleReRecord));
						content.AddAttribute(58, "Round", true);
						content.AddAttribute(59, "ChildContent", (RenderFragment)(buttonContent =>
						{
							buttonContent.AddContent(60, "Record Again");
						}));
						content.CloseComponent();

						content.AddMarkupContent(61, "\r\n\t\t\t\t\t\t\t");

						content.OpenComponent<Button>(62);
						content.AddAttribute(63, "OnClick", EventCallback.Factory.Create(this, HandleSubmitVideo));
						content.AddAttribute(64, "Round", true);
						// Disabled while uploading, so this button cannot start postVideoRecording
						// a second time.
						content.AddAttribute(65, "Disabled", submitting);
						content.AddAttribute(66, "ChildContent", (RenderFragment)(buttonContent =>
						{
							if (submitting)
							{
								buttonContent.OpenComponent<Loading>(67);
								buttonContent.AddAttribute(68, "Size", Sizes.Xs);
								buttonContent.CloseComponent();
							}
							else
							{
								buttonContent.AddMarkupContent(69, "<span>Continue</span>");
							}
						}));
						content.CloseComponent();

						content.CloseElement();
					}
					content.CloseElement();
				}));
				builder.AddAttribute(70, "ErrorContent", (RenderFragment<Exception>)(context => errorContent =>
				{
					errorContent.OpenComponent<Alert>(71);
					errorContent.AddAttribute(72, "Variant", Variants.Warning);
					errorContent.AddAttribute(73, "ChildContent", (RenderFragment)(alertContent =>
					{
						alertContent.AddMarkupContent(74, "<span class=\"mr-2\">Something went wrong with the recorder.</span>\r\n\t\t\t\t\t");
						alertContent.OpenComponent<Button>(75);
						alertContent.AddAttribute(76, "Variant", Variants.Primary);
						alertContent.AddAttribute(77, "Href", "/results/assessment");
						alertContent.AddAttribute(78, "ChildContent", (RenderFragment)(buttonContent =>
						{
							buttonContent.AddContent(79, "Continue to Results");
						}));
						alertContent.CloseComponent();
					}));
					errorContent.CloseComponent();
				}));
				builder.CloseComponent();

				builder.AddMarkupContent(80, "\r\n\t\t");
				builder.OpenElement(81, "section");
				builder.AddAttribute(82, "class", "mt-3 mb-4");
				builder.AddMarkupContent(83, "<p class=\"mb-3\">Note: As your recorder launches, you may be prompted to allow the screen recorder. Please click &quot;Allow&quot;.</p>\r\n\t\t\t");
				builder.OpenComponent<Button>(84);
				builder.AddAttribute(85, "Variant", Variants.Secondary);
				builder.AddAttribute(86, "Outlined", true);
				builder.AddAttribute(87, "OnClick", EventCallback.Factory.Create(this, HandleSkipClick));
				builder.AddAttribute(88, "Round", true);
				builder.AddAttribute(89, "Size", Sizes.Xs);
				builder.AddAttribute(90, "ChildContent", (RenderFragment)(buttonContent =>
				{
					buttonContent.AddContent(91, "Skip");
				}));
				builder.CloseComponent();
				builder.CloseElement();
				builder.CloseElement();
			}

			// Rendered independently of isRendering. After a setup failure or a failed submit, the
			// alert appears below the recorder view.
			if (errorMessageVisible)
			{
				builder.OpenElement(92, "div");
				builder.AddAttribute(93, "class", "rs-recorder-view");
				builder.OpenComponent<Alert>(94);
				builder.AddAttribute(95, "Variant", Variants.Danger);
				builder.AddAttribute(96, "Class", "mb-5");
				builder.AddAttribute(97, "ChildContent", (RenderFragment)(alertContent =>
				{
					alertContent.AddContent(98, "Oops! Something went wrong. Please try again or call 1-800-555-0199 x1 for help.");
					alertContent.AddContent(99, ". ");
					alertContent.OpenComponent<NavLink>(100);
					// The link runs the same skip flow as the Skip button.
					alertContent.AddAttribute(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSkipClick));
					alertContent.AddAttribute(102, "ChildContent", (RenderFragment)(linkContent =>
					{
						linkContent.AddContent(103, "Continue to Results");
					}));
					alertContent.CloseComponent();
				}));
				builder.CloseComponent();
				builder.CloseElement();
			}
		}

		/// <summary>
		/// Prefers the signed-in user's guid and otherwise builds one from the trial cookie value.
		/// new Guid throws if that value is not a valid guid, and every caller catches the
		/// exception.
		/// </summary>
		async Task<Guid> GetUserGuid()
		{
			if (UserState?.user?.UserGuid is Guid userGuid)
			{
				return userGuid;
			}
			else
			{
				var trialUserGuid = await CookieService.GetTrialUserGuid();
				return new Guid(trialUserGuid);
			}
		}

		/// <summary>
		/// Unauthenticated trial users go to the account page. Everyone else has their trial
		/// cookies cleared first, then lands on results with showIntroVideo=1.
		/// </summary>
		async Task HandleProceedToNextStep()
		{
			if (UserState.isTrialUser && !UserState.authenticated)
			{
				Navigation.NavigateTo("/account");
			}
			else
			{
				await CookieService.ClearTrialGuids();
				Navigation.NavigateTo("/results/assessment?showIntroVideo=1");
			}
		}

		/// <summary>
		/// Errors, including userProfileGuid.Value on a null profile guid, are logged and reported
		/// through the message service. They are not rethrown, so the caller still navigates
		/// afterwards.
		/// </summary>
		async Task PostVideoRecordingSkipped()
		{
			try
			{
				var userGuid = await GetUserGuid();
				var model = new PostVideoRecordingSkipModel()
				{
					userGuid = userGuid,
					userProfileGuid = UserState.userProfileGuid.Value
				};
				await QuestionnaireService.PostVideoRecordingSkipped(model);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				await Message.Error("Oops! Something went wrong. Please try again or call 1-800-555-0199 x1 for help.", 3);
			}
		}

		/// <summary>
		/// For example, audioOnly true yields "recorder-container audio", while false yields just
		/// "recorder-container".
		/// </summary>
		string RecorderContainerClassNames()
		{
			string result = "recorder-container";

			if (audioOnly)
			{
				result += " audio";
			}
			return result;
		}

		/**
		DOTNET Interop - JavaScript function wrappers
		*/
		/* Check for Limited Features (ie Browsers and Audio Recording) */
		private async void CheckIfAudioOnly()
		{
			if (moduleRecorder is not null)
			{
				audioOnly = await moduleRecorder.InvokeAsync<bool>("recorder.isAudioOnly");
				StateHasChanged();
			}
		}

		/// <summary>
		/// Passes the video element and the .NET reference so the module can report progress
		/// through the [JSInvokable] handlers below.
		/// </summary>
		private async void StartRecord()
		{
			if (moduleRecorder is not null)
			{
				await moduleRecorder.InvokeVoidAsync("recorder.startRecord", refVideo, refDotNet);
			}
		}

		private async void StopRecord()
		{
			if (moduleRecorder is not null)
			{
				await moduleRecorder.InvokeVoidAsync("recorder.stopRecord", refVideo, refDotNet);
			}
		}

		/// <summary>
		/// The skip is recorded before navigation, and failures of the post are handled inside it,
		/// so navigation still follows.
		/// </summary>
		private async void HandleSkipClick()
		{
			await PostVideoRecordingSkipped();
			await HandleProceedToNextStep();
		}

		/// <summary>
		/// Returns every flag to the idle state so Start reappears, then asks JS to clear the video
		/// element's source before re-rendering.
		/// </summary>
		private async void HandleReRecord()
		{
			recordingApproved = false;
			recordingCountDown = null;
			recordingInitialized = false;
			recordingStarted = false;
			recordingStopped = false;
			recordingLoadingCamera = false;

			if (moduleRecorder is not null)
			{
				await moduleRecorder.InvokeVoidAsync("recorder.resetVideoSrc", refVideo);
			}

			StateHasChanged();
		}

		/// <summary>
		/// Failures are only written to the console; no message is shown, because navigation is
		/// already under way.
		/// </summary>
		private async void PostVideoRecordingError(string errorMessage)
		{
			try
			{
				var userGuid = await GetUserGuid();
				var model = new PostVideoRecordingErrorModel()
				{
					userGuid = userGuid,
					userProfileGuid = UserState.userProfileGuid.Value,
					errorMessage = errorMessage
				};
				await QuestionnaireService.PostVideoRecordingError(model);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// GetUserGuid runs before submitting is set, so a guid failure shows the error alert
		/// without the upload notice. On success nothing more happens here; completion arrives
		/// through HandlePostVideoRecordingSuccess.
		/// </summary>
		private async void HandleSubmitVideo()
		{
			try
			{
				var userGuid = await GetUserGuid();
				submitting = true;
				StateHasChanged();

				if (moduleRecorder is not null)
				{
					// Unlike the skip and error posts, this passes the nullable profile guid
					// itself rather than its Value.
					await moduleRecorder.InvokeVoidAsync("recorder.postVideoRecording", refDotNet, userGuid, UserState.userProfileGuid);
				}
			}
			catch
			{
				errorMessageVisible = true;
				submitting = false;
				StateHasChanged();
			}
		}

		/* Recorder Controls and Responses */
		[JSInvokable]
		public void HandleCameraLoading()
		{
			// Setting recordingInitialized hides Start while the spinner shows.
			recordingInitialized = true;
			recordingLoadingCamera = true;
			StateHasChanged();
		}

		[JSInvokable]
		public void HandleCameraLoadingComplete()
		{
			recordingLoadingCamera = false;
			StateHasChanged();
		}

		[JSInvokable]
		public void HandleRecordingStarted()
		{
			recordingStarted = true;
			StateHasChanged();
		}

		[JSInvokable]
		public void HandleRecordingStopped()
		{
			// Clearing initialized and started while setting stopped moves the view to the review
			// state, with playback controls enabled.
			recordingInitialized = false;
			recordingStarted = false;
			recordingStopped = true;
			StateHasChanged();
		}

		/* Submission */
		[JSInvokable]
		public async Task HandlePostVideoRecordingSuccess()
		{
			submitting = false;
			await HandleProceedToNextStep();
		}

		[JSInvokable]
		public async Task HandleRecordingError(string errorMessage)
		{
			// Not awaited: the error report runs in the background while navigation proceeds at
			// once.
			PostVideoRecordingError(errorMessage);
			await HandleProceedToNextStep();
		}

		protected override void OnInitialized()
		{
			// Users who have not finished the questionnaire are sent to their default route.
			if (!UserState.hasCompletedQuestionnaire)
			{
				Navigation.NavigateTo(UserState.defaultRoute);
			}
		}

		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			// JS interop is only available after rendering, so module setup runs once, on the
			// first render.
			if (firstRender)
			{
				try
				{
					/* Create a reference to this component so it can be used in JS */
					refDotNet = DotNetObjectReference.Create(this);
					moduleRecorder = await JS.InvokeAsync<IJSObjectReference>("import", "./scripts/recorder.js");

					/* Add 3rd party JS dependencies */
					await moduleRecorder.InvokeVoidAsync("recorder.loadScript", "./scripts/vendor/record-rtc.js");
					// When the module reports Safari-only, the recorder is bypassed entirely. The
					// skip is posted and the user moves on while the spinner is still showing.
					if (await moduleRecorder.InvokeAsync<bool>("recorder.isSafariOnly"))
					{
						// post without video recording
						await PostVideoRecordingSkipped();
						await HandleProceedToNextStep();
						return;
					}
					else
					{
						CheckIfAudioOnly();
						isRendering = false;
						StateHasChanged();
					}
				}
				catch (Exception)
				{
					// Any failure in the import, script load or Safari check reveals the recorder
					// view together with the danger alert.
					errorMessageVisible = true;
					isRendering = false;
					StateHasChanged();
				}
			}
		}

		/// <summary>
		/// Called from DisposeAsync; releasing the reference stops the JS module from invoking this
		/// component.
		/// </summary>
		public void Dispose()
		{
			if (refDotNet != null)
			{
				refDotNet.Dispose();
			}
		}

		/// <summary>
		/// Releases the .NET reference and the imported recorder module.
		/// </summary>
		async ValueTask IAsyncDisposable.DisposeAsync()
		{
			Dispose();
			// Unload my JS modules
			if (moduleRecorder != null)
			{
				await moduleRecorder.DisposeAsync();
			}
		}
	}
}
