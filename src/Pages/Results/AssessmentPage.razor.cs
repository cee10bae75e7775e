/*
 * A Blazor page that loads one assessment result and renders it with hand-written render-tree code
 * instead of Razor markup. OnInitializedAsync calls HandleFetchDataAndSetState, which picks the
 * profile guid from the id query value or from the signed-in user. It then takes data persisted
 * during prerendering, or calls ResultsService if there is none, and copies the result into the
 * shared ResultsState. Fields such as errorMessageVisible and the modal flags hold the page state,
 * and BuildRenderTree reads them on every render. After the first render a JavaScript module is
 * imported; HandleDownload uses it to turn the captured page element into HTML that the server
 * stores as a PDF. DisposeAsync releases the persisting subscription and the module.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Jalbetia.UI.Components;
using Jalbetia.UI.Components.Icons;
using Jalbetia.UI.Shared;
using RealStrengths.Client.Services;
using RealStrengths.Models;
using RealStrengths.Models.ResultsModels;
using RealStrengths.Shared;

namespace RealStrengths.Client.Pages.Results
{
    /// <summary>
    /// All three routes render this same component, and the query parameters below are read the
    /// same way on each of them.
    /// </summary>
    [Route("/results/assessment")]
    [Route("/results/assessment/share")]
    [Route("/profile")]
    public class AssessmentPage : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Raw "id" query value. When present it must parse as a Guid or the page shows only the
        /// error alert. It is also passed on unchanged to attribute pages and to the navigation
        /// done when the intro video closes.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "id")]
        public string? urlParamId { get; set; }
        /// <summary>
        /// Only whether this is null matters. Any value the showIntroVideo query key carries opens
        /// the intro video modal once initialization finishes.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "showIntroVideo")]
        public string? urlParamUserShowIntroVideo { get; set; }

        [Inject]
        private IJSRuntime JS { get; set; }

        /// <summary>
        /// Carries assessmentData from the prerender to the interactive render under
        /// persistentStateKey, so the second initialization can skip the service call.
        /// </summary>
        [Inject]
        private PersistentComponentState PersistentState { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        private ResultsService ResultsService { get; set; }
        [Inject]
        private ResultsState ResultsState { get; set; }
        [Inject]
        private UserState UserState { get; set; }
        [Inject]
        private CookieService CookieService { get; set; }

        /// <summary>
        /// The same key is used to persist in PersistAssessmentData and to read back in
        /// HandleFetchDataAndSetState. The two must stay identical, or the interactive render
        /// always fetches again.
        /// </summary>
        private string persistentStateKey = "assessmentData";

        /// <summary>
        /// Set only for Leadership members in HandleFetchDataAndSetState and cleared by
        /// HandleWelcomeMessageModalHide; it drives the welcome modal's Show parameter.
        /// </summary>
        public bool welcomeMessageVisible;

        /// <summary>
        /// Assigned on the first line of HandleFetchDataAndSetState, before any early return, and
        /// disposed in DisposeAsync.
        /// </summary>
        private PersistingComponentStateSubscription persistingSubscription;
        /// <summary>
        /// Stays null until the first OnAfterRenderAsync has imported the module; HandleDownload
        /// does nothing while it is null.
        /// </summary>
        private IJSObjectReference? jsResultsModule;
        /// <summary>
        /// Null means still loading: BuildRenderTree shows only the spinner while this is null and
        /// no error has been raised.
        /// </summary>
        private AssessmentViewModel? assessmentData;
        /// <summary>
        /// Filled by HandleDownload when the upload returns a URL, then used as the Href of the
        /// Download button in the PDF modal. It is kept after the modal closes and replaced by the
        /// next successful download.
        /// </summary>
        public string printPdfUrl = "";
        /// <summary>
        /// Holds the same list reference as UserState.userMessageList, taken only for Leadership
        /// members to decide whether the welcome modal shows.
        /// </summary>
        private List<UserMessageModel>? userMessageData;

        /// <summary>
        /// True while HandleDownload awaits the script and the upload; passed to ShareResults as
        /// PrintFetching.
        /// </summary>
        public bool printFetching = false;

        public bool introVideoModalVisible = false;

        public bool printModalVisible = false;

        /// <summary>
        /// Raised by a failed or empty fetch, a failed welcome dismissal or a failed download. No
        /// code in this class sets it back to false, so the alert stays for the life of the
        /// component.
        /// </summary>
        public bool errorMessageVisible = false;

        public bool takeAssessmentModalVisible = false;

        public bool faqModalVisible = false;
        /// <summary>
        /// Set for the Leadership, Coaching and One2One membership levels; when true, the business
        /// consultation ad is hidden even on the user's own profile.
        /// </summary>
        public bool CoachingMember = false;

        /// <summary>
        /// Filled by AddElementReferenceCapture on the outer page div, and handed to the script's
        /// getHTMLForPrint so the PDF is built from that element's content.
        /// </summary>
        private ElementReference refAssessment;

        /// <summary>
        /// Lowercases the name and appends the id unchanged. For example, "Selling" with "abc"
        /// gives "/attribute/selling/overview?id=abc", while a null name gives
        /// "/attribute//overview".
        /// </summary>
        private string GetAttributePageUrl(string? attrName, string? urlParam)
        {
            var pageUrl = $"/attribute/{attrName?.ToLower()}/overview";

            if (urlParam != null)
            {
                pageUrl += "?id=" + urlParam;
            }

            return pageUrl;
        }

        /// <summary>
        /// executes when welcome message dialog hide event triggered
        /// </summary>
        private async Task HandleWelcomeMessageModalHide()
        {
            // The modal is hidden and a render requested before the service call, so it closes
            // without waiting for the request to finish.
            welcomeMessageVisible = false;
            StateHasChanged();

            try
            {
                // messageIdType 1 is the same value HandleFetchDataAndSetState looks for when
                // deciding whether the welcome modal should show again.
                var model = new UserMessageModel();
                model.userGuid = UserState.user.UserGuid;
                model.messageIdType = 1; // welcome message id = 1
                model.createDate = DateTime.UtcNow;

                // The stored record is added to the shared UserState list, so the next load of
                // this page in the same session sees the dismissal without fetching messages
                // again.
                var result = await ResultsService.DismissUserMessage(model);
                UserState.userMessageList ??= new List<UserMessageModel>();
                UserState.userMessageList.Add(result);
            }
            catch (Exception e)
            {
                // On failure the list is left unchanged, so the welcome modal will show again on
                // the next load of the page.
                errorMessageVisible = true;
            }

        }

        /// <summary>
        /// Rewrites the address without showIntroVideo while keeping any id, so a reload or a
        /// copied link does not reopen the video. forceLoad false keeps this as client-side
        /// navigation.
        /// </summary>
        private void HandleIntroVideoModalHide()
        {
            introVideoModalVisible = false;
            StateHasChanged();

            if (urlParamId != null)
            {
                Navigation.NavigateTo($"/results/assessment?id={urlParamId}", forceLoad: false);
            }
            else
            {
                Navigation.NavigateTo("/results/assessment", forceLoad: false);
            }
        }

        private void HandleLearnMoreClick(string? attributeName)
        {
            // Either flag is enough to open the attribute page; anyone with neither gets the
            // take-assessment modal instead.
            if (UserState.authenticated || UserState.hasCompletedQuestionnaire)
            {
                var pageUrl = GetAttributePageUrl(attributeName, urlParamId);
                Navigation.NavigateTo(pageUrl, forceLoad: false);
            }
            else
            {
                takeAssessmentModalVisible = true;
            }
        }

        private async Task HandleDownload()
        {
            // Until the first render has imported the module, a download click returns without
            // doing anything or showing an error.
            if (jsResultsModule != null)
            {
                printFetching = true;
                string? pdfUrl = null;

                try
                {
                    // The script receives the element reference captured in BuildRenderTree and
                    // returns the HTML that is uploaded below.
                    var htmlContent = await jsResultsModule.InvokeAsync<string>("getHTMLForPrint", refAssessment);

                    // Falls back to the current Unix time in milliseconds, as a decimal string,
                    // when the loaded data has no profile guid, so the request always carries a
                    // value.
                    var userProfileGuid = assessmentData?.userProfileGuid?.ToString() ?? DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString();

                    pdfUrl = await ResultsService.UploadPdfToBlobStorage(new UploadPdfToBlobStorageRequest
                    {
                        profileType = ProfileTypeName.Assessment,
                        userProfileGuid = userProfileGuid,
                        html = htmlContent
                    });

                    // A null URL leaves the PDF modal closed and raises no error, so the click
                    // simply ends.
                    if (pdfUrl != null)
                    {
                        printModalVisible = true;
                        printPdfUrl = pdfUrl;
                    }
                }
                catch (Exception e)
                {
                    errorMessageVisible = true;
                }

                // Reached after both success and a caught failure, so the ShareResults busy state
                // is always cleared; the event callback then re-renders the page.
                printFetching = false;
            }
        }

        /// <summary>
        /// Runs when the runtime persists component state at the end of prerendering and stores
        /// whatever assessmentData holds at that moment, including null.
        /// </summary>
        private Task PersistAssessmentData()
        {
            PersistentState.PersistAsJson(persistentStateKey, assessmentData);
            return Task.CompletedTask;
        }

        private async Task HandleFetchDataAndSetState()
        {
            // Registered before any early return, so every path through this method leaves a
            // subscription for DisposeAsync to release.
            persistingSubscription = PersistentState.RegisterOnPersisting(PersistAssessmentData);

            AssessmentViewModel? response = null;
            // The Guid.Empty start value is never used: every path that reaches the fetch
            // overwrites it, and every other path returns first.
            Guid? userProfileGuidForResults = Guid.Empty;

            if (urlParamId != null)
            {
                // When the id query value is present, it must be a GUID string; anything else shows
                // the error and loads nothing.
                if (!Guid.TryParse(urlParamId, out Guid parsedId))
                {
                    errorMessageVisible = true;
                    return;
                }
                userProfileGuidForResults = parsedId;
            }
            else
            {
                // Without an id, the user's own profile guid is used only when hasProfile is
                // false. Otherwise the user is sent to defaultRoute, and the spinner stays until
                // navigation replaces the page, since no error is raised.
                if (UserState.userProfileGuid != null && UserState.hasProfile == false)
                {
                    userProfileGuidForResults = UserState.userProfileGuid;
                } else
                {
                    Navigation.NavigateTo(UserState.defaultRoute);
                    return;
                }
               
            }

            try
            {
                // TryTakeFromJson gives back data persisted by the prerender only once and returns
                // false when there is none, as on the prerender itself; only then is the service
                // called. A persisted null gives a null response and so the error alert.
                if (!PersistentState.TryTakeFromJson<AssessmentViewModel?>(persistentStateKey, out AssessmentViewModel? persistedData))
                {
                    response = await ResultsService.GetAssessmentResults(userProfileGuidForResults);
                }
                else
                {
                    response = persistedData;
                }
            }
            catch (Exception e)
            {
                // A failed call leaves response null, so the else branch below raises the same
                // flag a second time; nothing is assigned to assessmentData.
                errorMessageVisible = true;
            }

            if (response != null)
            {
                assessmentData = response;
                // Copies the loaded profile into the injected shared state, so other components
                // using ResultsState can read it without another request.
                ResultsState.Initialized = true;
                ResultsState.NameOnProfile = response.nameOnProfile;
                ResultsState.Attributes = response.attributes;
                ResultsState.UserProfileGuid = response.userProfileGuid;

                // Check logged In User Profile Guid with SelfAssessmentResult owner profile guid
                // Show buttons if matched
                if (UserState?.userProfileGuid == response.userProfileGuid)
                {
                    ResultsState.IsMyProfile = true;
                }
                else
                {
                    ResultsState.IsMyProfile = false;
                }

                // For Leadership members the welcome modal shows unless the list already has a
                // messageIdType 1 entry; a null or empty list shows it. For example, a list with
                // types 2 and 3 shows it, while one holding a type 1 does not.
                if (UserState?.user?.MembershipLevel == "Leadership")
                {
                    userMessageData = UserState?.userMessageList;
                    CoachingMember = true;
                    if (userMessageData != null && userMessageData.Count > 0)
                    {
                        welcomeMessageVisible = !userMessageData.Any(message => message.messageIdType == 1);
                    }
                    else
                    {
                        welcomeMessageVisible = true;
                    }
                }

                // Coaching and One2One members only get CoachingMember; the welcome modal logic
                // above applies to Leadership alone.
                if ((UserState?.user?.MembershipLevel == "Coaching") || (UserState?.user?.MembershipLevel == "One2One"))
                {
                    CoachingMember = true;
                }

            }
            else
            {
                // A null response, whether from an empty result, a caught exception or persisted
                // null, shows the alert. assessmentData stays null, so the page frame renders with
                // the alert and no attribute sections.
                errorMessageVisible = true;
            }
        }

        private void HandleShowIntroVideoIfUrlParamExists()
        {
            // Presence is all that matters here, so showIntroVideo opens the modal even when the
            // fetch failed or redirected.
            if (urlParamUserShowIntroVideo != null)
            {
                introVideoModalVisible = true;
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // The fetch's early returns leave only HandleFetchDataAndSetState, so the intro video
            // check below still runs after a bad id or a redirect.
            await HandleFetchDataAndSetState();
            HandleShowIntroVideoIfUrlParamExists();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // JavaScript interop is not available during prerendering, so the module is
                // imported after the first interactive render and only once for each component
                // instance.
                jsResultsModule = await JS.InvokeAsync<IJSObjectReference>("import", "./scripts/results.js");
            }
        }

        /// <summary>
        /// Builds the whole page in this order: header, optional error alert, two alternative intro
        /// sections, attribute sections, ads, print footer, share bar, then five modals (intro
        /// video, PDF ready, take assessment, FAQ, welcome). Each modal's visibility comes from its
        /// flag field, and each click handler is created with this as receiver, so the component
        /// re-renders after every handler finishes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Until the data arrives, only the loading spinner is rendered. Sequence numbers are
            // fixed literals that the renderer uses to match frames between renders, so new frames
            // need their own increasing numbers rather than computed ones. A failed load renders
            // the page instead, so that its error alert shows.
            if (assessmentData == null && !errorMessageVisible)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "rs-view rs-results-view");
                builder.OpenComponent<Loading>(2);
                builder.AddAttribute(3, "Center", true);
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            // Picks which of the two intro sections is visible. Both are always rendered, and the
            // other one is hidden with the d-none class rather than left out.
            var isLeadershipOwner = UserState?.user?.MembershipLevel == "Leadership" && ResultsState.IsMyProfile;

            builder.OpenElement(4, "div");
            // The captured element wraps the header, alert, sections and footer, but not the share
            // bar or the modals, which are siblings after it.
            builder.AddElementReferenceCapture(5, value => refAssessment = value);

            // header
            builder.OpenElement(6, "header");
            builder.AddAttribute(7, "class", "rs-results-view-header");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "rs-results-view-header-container");
            builder.AddMarkupContent(10, "<div class=\"rs-results-view-header-primary\"><img src=\"https://assets.example/real-strengths/images/rs-logo-R.svg\" class=\"rs-results-view-header-logo\" width=\"320\">\n<span class=\"rs-results-view-header-type\">Assessment</span></div>\n");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "rs-results-view-header-secondary");
            builder.OpenElement(13, "h1");
            builder.AddAttribute(14, "class", "rs-results-view-header-name");
            // Null nameOnProfile, or null assessmentData on the error path, renders an empty
            // heading.
            builder.AddContent(15, assessmentData?.nameOnProfile);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "rs-view rs-results-view");

            // On the error path the alert appears at the top of the view, and the sections below
            // render with no attributes.
            if (errorMessageVisible)
            {
                builder.OpenComponent<Alert>(19);
                builder.AddAttribute(20, "Variant", Variants.Danger);
                builder.AddAttribute(21, "Class", "mb-5");
                builder.AddAttribute(22, "ChildContent", new RenderFragment(content =>
                {
                    content.AddContent(23, Constants.ErrorMessage);
                }));
                builder.CloseComponent();
            }

            // "what is it" section for everyone except leadership members on their own profile
            builder.OpenElement(24, "section");
            // The class is the opposite of the one on the Leadership section below, so exactly one
            // of the two is visible for a given isLeadershipOwner value.
            builder.AddAttribute(25, "class", isLeadershipOwner ? "d-none" : "rs-results-what-is-it");
            builder.AddAttribute(26, "data-no-print");
            builder.AddMarkupContent(27, "<div class=\"rs-results-what-is-it-primary c-pointer\"><strong>What is REALStrengths?</strong></div>\n");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "rs-results-what-is-it-secondary");
            builder.OpenComponent<Button>(30);
            builder.AddAttribute(31, "Variant", Variants.Secondary);
            builder.AddAttribute(32, "Outlined", true);
            builder.AddAttribute(33, "Round", true);
            // The handler only sets the flag; the re-render that follows the callback passes true
            // to the intro video modal's Show.
            builder.AddAttribute(34, "OnClick", EventCallback.Factory.Create(this, () => { introVideoModalVisible = true; }));
            builder.AddAttribute(35, "Class", "mr-3");
            builder.AddAttribute(36, "ChildContent", new RenderFragment(content =>
            {
                content.OpenComponent<IconPlayCircle>(37);
                content.AddAttribute(38, "Size", IconSizes.Large);
                content.AddAttribute(39, "Variant", Variants.Secondary);
                content.CloseComponent();
                content.AddMarkupContent(40, "\n");
                content.AddMarkupContent(41, "<span class=\"ml-2\">Watch Video</span>");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(42, "\n");
            builder.OpenComponent<Button>(43);
            builder.AddAttribute(44, "Variant", Variants.Link);
            builder.AddAttribute(45, "OnClick", EventCallback.Factory.Create(this, () => { faqModalVisible = true; }));
            builder.AddAttribute(46, "ChildContent", new RenderFragment(content =>
            {
                content.OpenComponent<IconHelp>(47);
                content.AddAttribute(48, "Variant", Variants.Secondary);
                content.AddAttribute(49, "Size", IconSizes.ExtraLarge);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(50, "\n");

            // leadership members on their own profile also get the report link
            builder.OpenElement(51, "section");
            // Visible only for a Leadership member viewing their own profile; it repeats the video
            // and FAQ buttons and adds the report link.
            builder.AddAttribute(52, "class", isLeadershipOwner ? "rs-results-what-is-it rs-results-no-border" : "d-none");
            builder.AddAttribute(53, "data-no-print");
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "rs-bordered-block");
            builder.AddMarkupContent(56, "<div class=\"rs-bordered-block-primary  c-pointer\"><strong>What is REALStrengths?</strong></div>\n");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "rs-bordered-block-secondary");
            builder.OpenComponent<Button>(59);
            builder.AddAttribute(60, "Variant", Variants.Secondary);
            builder.AddAttribute(61, "Outlined", true);
            builder.AddAttribute(62, "Round", true);
            builder.AddAttribute(63, "OnClick", EventCallback.Factory.Create(this, () => { introVideoModalVisible = true; }));
            builder.AddAttribute(64, "Class", "mr-3");
            builder.AddAttribute(65, "ChildContent", new RenderFragment(content =>
            {
                content.OpenComponent<IconPlayCircle>(66);
                content.AddAttribute(67, "Size", IconSizes.Large);
                content.AddAttribute(68, "Variant", Variants.Secondary);
                content.CloseComponent();
                content.AddMarkupContent(69, "\n");
                content.AddMarkupContent(70, "<span class=\"ml-2\">Watch Video</span>");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(71, "\n");
            builder.OpenComponent<Button>(72);
            builder.AddAttribute(73, "Variant", Variants.Link);
            builder.AddAttribute(74, "OnClick", EventCallback.Factory.Create(this, () => { faqModalVisible = true; }));
            builder.AddAttribute(75, "ChildContent", new RenderFragment(content =>
            {
                content.OpenComponent<IconHelp>(76);
                content.AddAttribute(77, "Variant", Variants.Secondary);
                content.AddAttribute(78, "Size", IconSizes.ExtraLarge);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(79, "\n");
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "rs-bordered-block");
            builder.AddMarkupContent(82, "<div class=\"rs-bordered-block-primary c-pointer\"><strong>Leadership Strengths Report</strong></div>\n");
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "rs-bordered-block-secondary");
            builder.OpenComponent<Button>(85);
            builder.AddAttribute(86, "Variant", Variants.Secondary);
            builder.AddAttribute(87, "Outlined", true);
            builder.AddAttribute(88, "Round", true);
            // A plain link to the report page; no handler in this component runs for it.
            builder.AddAttribute(89, "Href", "/report/motivator");
            builder.AddAttribute(90, "Class", "mr-3");
            builder.AddAttribute(91, "ChildContent", new RenderFragment(content =>
            {
                content.OpenComponent<IconNews>(92);
                content.AddAttribute(93, "Size", IconSizes.Large);
                content.AddAttribute(94, "Variant", Variants.Secondary);
                content.CloseComponent();
                content.AddMarkupContent(95, "\n");
                content.AddMarkupContent(96, "<span class=\"ml-2\">View</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(97, "\n");

            // attributes
            builder.OpenElement(98, "main");
            builder.AddAttribute(99, "class", "rs-results-main");
            // Each attribute gets one section. Every loop pass reuses the same sequence numbers,
            // as generated loop code does, and the renderer matches these frames in order.
            if (assessmentData?.attributes != null)
            {
                foreach (var profileAttribute in assessmentData.attributes)
                {
                    builder.OpenElement(100, "section");
                    builder.AddAttribute(101, "class", "rs-results-section");
                    builder.OpenElement(102, "div");
                    builder.AddAttribute(103, "class", "rs-results-section-content");
                    builder.OpenElement(104, "h5");
                    builder.AddAttribute(105, "class", "rs-results-category-label");
                    builder.AddContent(106, profileAttribute?.attributeCategoryName);
                    builder.CloseElement();
                    builder.AddMarkupContent(107, "\n");
                    builder.OpenElement(108, "h2");
                    builder.AddAttribute(109, "class", "rs-results-category");
                    // The heading colour comes from Utils.GetAttributeColor, keyed by the
                    // attribute name.
                    builder.AddAttribute(110, "style", "color: " + Utils.GetAttributeColor(profileAttribute?.attributeName));
                    builder.AddContent(111, profileAttribute?.attributeName);
                    builder.CloseElement();

                    if (profileAttribute?.attributeDescription != null)
                    {
                        // Each line of the description becomes its own h5. For example, "A\nB"
                        // gives two headings, and a description with no newline gives one.
                        foreach (var line in profileAttribute.attributeDescription.Split("\n"))
                        {
                            builder.OpenElement(112, "h5");
                            builder.AddContent(113, line);
                            builder.CloseElement();
                        }
                    }

                    builder.OpenElement(114, "div");
                    builder.AddAttribute(115, "data-no-print");
                    // The Learn more button is rendered only when attributePDF is non-null. The
                    // lambda captures this pass's foreach variable, which C# creates fresh for
                    // each pass, so each button uses its own attribute name.
                    if (profileAttribute?.attributePDF != null)
                    {
                        builder.OpenComponent<Button>(116);
                        builder.AddAttribute(117, "OnClick", EventCallback.Factory.Create(this, () => HandleLearnMoreClick(profileAttribute.attributeName)));
                        builder.AddAttribute(118, "Variant", Variants.Secondary);
                        builder.AddAttribute(119, "Outlined", true);
                        builder.AddAttribute(120, "Class", "mr-3");
                        builder.AddAttribute(121, "Round", true);
                        builder.AddAttribute(122, "ChildContent", new RenderFragment(content =>
                        {
                            content.AddMarkupContent(123, "\nLearn more\n");
                        }));
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(124, "\n");
                    builder.OpenElement(125, "div");
                    builder.AddAttribute(126, "class", "rs-results-section-image-container");
                    builder.OpenElement(127, "img");
                    // When attributeImage is null, Blazor leaves the src attribute out and the img
                    // element is rendered without a source.
                    builder.AddAttribute(128, "src", profileAttribute?.attributeImage);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.AddMarkupContent(129, "\n");

            builder.OpenComponent<AdTakeAssessment>(130);
            // Shown only when hasAssessment is exactly false; a null UserState makes the
            // comparison false and hides the ad.
            builder.AddAttribute(131, "Show", UserState?.hasAssessment == false);
            builder.CloseComponent();
            builder.AddMarkupContent(132, "\n");

            builder.OpenComponent<AdBusinessConsultation>(133);
            // Shown on the user's own profile unless one of the membership levels above set
            // CoachingMember.
            builder.AddAttribute(134, "Show", ResultsState.IsMyProfile && !CoachingMember);
            builder.CloseComponent();
            builder.AddMarkupContent(135, "\n");

            builder.OpenElement(136, "footer");
            builder.AddAttribute(137, "class", "rs-results-footer-print-only");
            builder.AddAttribute(138, "style", "display: none;");
            builder.AddContent(139, "© ");
            // The year is read from UTC time on every render.
            builder.AddContent(140, DateTime.UtcNow.Year);
            builder.AddContent(141, " Jalbetia & Company. All rights reserved.");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // sharing and download
            builder.OpenComponent<ShareResults>(142);
            // Shown only on the user's own profile. The busy flag and the download callback
            // connect the bar to HandleDownload.
            builder.AddAttribute(143, "Show", ResultsState.IsMyProfile);
            builder.AddAttribute(144, "OnDownloadClick", EventCallback.Factory.Create(this, HandleDownload));
            builder.AddAttribute(145, "ProfileType", "assessment");
            builder.AddAttribute(146, "PrintFetching", printFetching);
            // Null on the error path where assessmentData is null; otherwise the guid's string
            // form, which is empty if the guid itself is null.
            builder.AddAttribute(147, "UserProfileGuid", assessmentData?.userProfileGuid.ToString());
            builder.CloseComponent();

            // intro video modal
            builder.OpenComponent<Modal>(148);
            builder.AddAttribute(149, "Show", introVideoModalVisible);
            // Closing the video does more than clear the flag: HandleIntroVideoModalHide also
            // rewrites the address.
            builder.AddAttribute(150, "OnHide", EventCallback.Factory.Create(this, HandleIntroVideoModalHide));
            builder.AddAttribute(151, "ChildContent", new RenderFragment(modal =>
            {
                modal.OpenComponent<ModalHeader>(152);
                modal.AddAttribute(153, "ChildContent", new RenderFragment(header =>
                {
                    header.OpenComponent<ModalTitle>(154);
                    header.AddAttribute(155, "ChildContent", new RenderFragment(title =>
                    {
                        title.AddContent(156, "What is REALStrengths?");
                    }));
                    header.CloseComponent();
                }));
                modal.CloseComponent();
                modal.AddMarkupContent(157, "\n");
                modal.OpenComponent<ModalBody>(158);
                modal.AddAttribute(159, "Class", "text-center");
                modal.AddAttribute(160, "ChildContent", new RenderFragment(body =>
                {
                    body.OpenComponent<Video>(161);
                    body.AddAttribute(162, "Src", "https://player.vimeo.com/video/1020310761?h=84ee927197");
                    body.CloseComponent();
                }));
                modal.CloseComponent();
            }));
            builder.CloseComponent();

            // pdf ready modal
            builder.OpenComponent<Modal>(163);
            builder.AddAttribute(164, "Show", printModalVisible);
            // Closing only clears the flag; printPdfUrl keeps the last URL until the next
            // successful download replaces it.
            builder.AddAttribute(165, "OnHide", EventCallback.Factory.Create(this, () => { printModalVisible = false; }));
            builder.AddAttribute(166, "Size", Sizes.Small);
            builder.AddAttribute(167, "ChildContent", new RenderFragment(modal =>
            {
                modal.OpenComponent<ModalBody>(168);
                modal.AddAttribute(169, "Class", "text-center");
                modal.AddAttribute(170, "ChildContent", new RenderFragment(body =>
                {
                    body.OpenComponent<IconDocument>(171);
                    body.AddAttribute(172, "Size", IconSizes.Huge);
                    body.AddAttribute(173, "Variant", Variants.Success);
                    body.AddAttribute(174, "Class", "mt-3");
                    body.CloseComponent();
                    body.AddMarkupContent(175, "\n");
                    body.AddMarkupContent(176, "<h4 class=\"my-3\">Your Profile PDF is Ready</h4>");
                }));
                modal.CloseComponent();
                modal.AddMarkupContent(177, "\n");
                modal.OpenComponent<ModalFooter>(178);
                modal.AddAttribute(179, "Class", "flex justify-content-between");
                modal.AddAttribute(180, "ChildContent", new RenderFragment(footer =>
                {
                    footer.OpenComponent<Button>(181);
                    footer.AddAttribute(182, "Variant", Variants.Secondary);
                    footer.AddAttribute(183, "Outlined", true);
                    footer.AddAttribute(184, "OnClick", EventCallback.Factory.Create(this, () => { printModalVisible = false; }));
                    footer.AddAttribute(185, "Round", true);
                    footer.AddAttribute(186, "ChildContent", new RenderFragment(label =>
                    {
                        label.AddContent(187, "Close");
                    }));
                    footer.CloseComponent();
                    footer.AddMarkupContent(188, "\n");
                    footer.OpenComponent<Button>(189);
                    footer.AddAttribute(190, "Variant", Variants.Primary);
                    // Opens the URL returned by the upload in a new browser tab.
                    footer.AddAttribute(191, "Href", printPdfUrl);
                    footer.AddAttribute(192, "Target", "_blank");
                    footer.AddAttribute(193, "Round", true);
                    footer.AddAttribute(194, "ChildContent", new RenderFragment(label =>
                    {
                        label.AddContent(195, "Download");
                    }));
                    footer.CloseComponent();
                }));
                modal.CloseComponent();
            }));
            builder.CloseComponent();

            // take assessment modal
            builder.OpenComponent<Modal>(196);
            builder.AddAttribute(197, "Show", takeAssessmentModalVisible);
            builder.AddAttribute(198, "OnHide", EventCallback.Factory.Create(this, () => { takeAssessmentModalVisible = false; }));
            builder.AddAttribute(199, "Size", Sizes.Small);
            builder.AddAttribute(200, "ChildContent", new RenderFragment(modal =>
            {
                modal.OpenComponent<ModalHeader>(201);
                modal.AddAttribute(202, "ChildContent", new RenderFragment(header =>
                {
                    header.OpenComponent<ModalTitle>(203);
                    header.AddAttribute(204, "ChildContent", new RenderFragment(title =>
                    {
                        title.AddContent(205, "Unlock more");
                    }));
                    header.CloseComponent();
                }));
                modal.CloseComponent();
                modal.AddMarkupContent(206, "\n");
                modal.OpenComponent<ModalBody>(207);
                modal.AddAttribute(208, "Class", "text-center");
                modal.AddAttribute(209, "ChildContent", new RenderFragment(body =>
                {
                    body.AddMarkupContent(210, "<h4>Find out your REALStrengths today!</h4>\n");
                    body.OpenComponent<Button>(211);
                    // Links to the intro page, where a visitor who is neither signed in nor
                    // finished with the questionnaire can start.
                    body.AddAttribute(212, "Href", "/intro");
                    body.AddAttribute(213, "Round", true);
                    body.AddAttribute(214, "Class", "rs-button-purple my-3");
                    body.AddAttribute(215, "ChildContent", new RenderFragment(label =>
                    {
                        label.AddContent(216, "Take free assessment");
                    }));
                    body.CloseComponent();
                }));
                modal.CloseComponent();
            }));
            builder.CloseComponent();

            // FAQ modal
            builder.OpenComponent<Modal>(217);
            builder.AddAttribute(218, "Show", faqModalVisible);
            builder.AddAttribute(219, "OnHide", EventCallback.Factory.Create(this, () => { faqModalVisible = false; }));
            builder.AddAttribute(220, "ChildContent", new RenderFragment(modal =>
            {
                modal.OpenComponent<ModalHeader>(221);
                modal.AddAttribute(222, "ChildContent", new RenderFragment(header =>
                {
                    header.OpenComponent<ModalTitle>(223);
                    header.AddAttribute(224, "ChildContent", new RenderFragment(title =>
                    {
                        title.AddContent(225, "FAQs");
                    }));
                    header.CloseComponent();
                }));
                modal.CloseComponent();
                modal.AddMarkupContent(226, "\n");
                modal.OpenComponent<ModalBody>(227);
                modal.AddAttribute(228, "ChildContent", new RenderFragment(body =>
                {
                    // Static FAQ content, added as raw markup with no per-user data.
                    body.AddMarkupContent(229, "<div Class=\"card mb-4\"><div Class=\"card-header\"><h4><strong>What is REALStrengths<span>&#174;</span> Assessment?</strong></h4></div>\n<div Class=\"card-body\">REALStrengths is a framework for assessing and empowering your natural strengths in the workplace, specifically Selling, Communication and Serving.</div></div>\n");
                    body.AddMarkupContent(230, "<div Class=\"card mb-4\"><div Class=\"card-header\"><h4><strong>What does that mean?</strong></h4></div>\n<div Class=\"card-body\">We all have natural gifts and abilities. We call those strengths. REALStrengths allows you to become aware of your natural Selling, Communication and Serving strengths so you can manage them and ultimately master them.</div></div>\n");
                    body.AddMarkupContent(231, "<div Class=\"card mb-4\"><div Class=\"card-header\"><h4><strong>Why did we create REALStrengths Assessment?</strong></h4></div>\n<div Class=\"card-body\">We created REALStrengths to help leverage your natural strengths to communicate better and overcome potential work challenges, and to help Team Leaders work better with their teams.</div></div>\n");
                    body.AddMarkupContent(232, "<div Class=\"card mb-4\"><div Class=\"card-header\"><h4><strong>If I already have a REALStrengths Profile, should I also take the REALStrengths Assessment?</strong></h4></div>\n<div Class=\"card-body\">No, your REALStrengths Assessment will be derived automatically from your REALStrengths Profile and you already have a summary of this information.</div></div>\n");
                    body.AddMarkupContent(233, "<div Class=\"card mb-4\"><div Class=\"card-header\"><h4><strong>Is REALStrengths Assessment a personality assessment?</strong></h4></div>\n<div Class=\"card-body\">Yes, but more importantly it’s an assessment of how you show up in your business. It is how you put your personality into practice in the workplace.</div></div>\n");
                    body.AddMarkupContent(234, "<div Class=\"card mb-4\"><div Class=\"card-header\"><h4><strong>Why is REALStrengths only three strengths?</strong></h4></div>\n<div Class=\"card-body\">Jalbetia & Company found in over 25 years that the selling, communications, and serving strengths are fundamental and essential in the workplace. We chose to focus on these three first since they matter most and have the most direct impact on real estate teams.</div></div>");
                }));
                modal.CloseComponent();
            }));
            builder.CloseComponent();

            // welcome message modal
            builder.OpenComponent<Modal>(235);
            builder.AddAttribute(236, "Show", welcomeMessageVisible);
            // Unlike the other modals, closing this one also records the dismissal through the
            // service, so it stays closed on later loads.
            builder.AddAttribute(237, "OnHide", EventCallback.Factory.Create(this, HandleWelcomeMessageModalHide));
            builder.AddAttribute(238, "ChildContent", new RenderFragment(modal =>
            {
                modal.OpenComponent<ModalHeader>(239);
                modal.AddAttribute(240, "ChildContent", new RenderFragment(header =>
                {
                    header.OpenComponent<ModalTitle>(241);
                    header.AddAttribute(242, "ChildContent", new RenderFragment(title =>
                    {
                        // A non-breaking space gives the header some content while no visible
                        // title text is shown.
                        title.AddContent(243, "\u00A0");
                    }));
                    header.CloseComponent();
                }));
                modal.CloseComponent();
                modal.AddMarkupContent(244, "\n");
                modal.OpenComponent<ModalBody>(245);
                modal.AddAttribute(246, "ChildContent", new RenderFragment(body =>
                {
                    // Static announcement markup, shown only when welcomeMessageVisible was set
                    // for a Leadership member.
                    body.AddMarkupContent(247, "<div Class=\"card mb-4\"><div Class=\"card-header\"><h4><strong>Now Available – Leadership Strengths Report</strong></h4></div>\n<div Class=\"card-body\">This is a new resource for Leadership Coaching members to leverage for yourself, and with your Coach. Based on your REALStrengths Profile, there are leadership affirmations, awareness points, and top tips to leverage your natural leadership strengths. </div></div>");
                }));
                modal.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The subscription is always set by the time this runs after initialization, while the
        /// module exists only if a first render completed, hence the null check.
        /// </summary>
        async ValueTask IAsyncDisposable.DisposeAsync()
        {
            persistingSubscription.Dispose();
            if (jsResultsModule is not null)
            {
                await jsResultsModule.DisposeAsync();
            }
        }
    }
}
