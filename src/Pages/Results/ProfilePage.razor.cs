/*
 * Routable Blazor component that shows a strengths profile at /results/profile and
 * /results/profile/share, building its markup through a hand-written render tree.
 * OnInitializedAsync chooses the profile id from the id query value or the signed-in user.
 * HandleFetchDataAndSetState then loads the profile from persisted prerender state or from
 * ResultsService, and fills profileData, ResultsState and the welcome-message flag.
 * BuildRenderTree shows a spinner until profileData is set; after that it shows the header, three
 * attribute tables, the truths list and four modals, whose visibility fields the click handlers
 * switch. Download depends on the script module imported in OnAfterRenderAsync, which turns the
 * captured profile element into HTML; ResultsService uploads that HTML and returns the PDF link
 * for the print modal, and DisposeAsync releases the persisting subscription and the module.
 */
using Jalbetia.UI.Components;
using Jalbetia.UI.Components.Icons;
using Jalbetia.UI.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using RealStrengths.Client.Components;
using RealStrengths.Client.Services;
using RealStrengths.Models.ResultsModels;
using RealStrengths.Models;
using RealStrengths.Shared;
using Microsoft.AspNetCore.Components.Web;

namespace RealStrengths.Client.Pages.Results
{
    /// <summary>
    /// Both routes render the same component with the same logic; closing the intro video through
    /// HandleIntroVideoModalHide navigates to the plain profile route.
    /// </summary>
    [Route("/results/profile")]
    [Route("/results/profile/share")]
    public class ProfilePage : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Handle returned by RegisterOnPersisting in HandleFetchDataAndSetState; DisposeAsync
        /// disposes it so PersistProfileData is no longer called once the component is gone.
        /// </summary>
        private PersistingComponentStateSubscription persistingSubscription;
        /// <summary>
        /// Drives the leadership welcome modal. HandleFetchDataAndSetState sets it only for
        /// Leadership-level members, and HandleWelcomeMessageModalHide clears it.
        /// </summary>
        public bool welcomeMessageVisible = false;
        [Inject] NavigationManager Navigation { get; set; } = default!;
        [Inject] IJSRuntime JS { get; set; } = default!;
        [Inject] ResultsService ResultsService { get; set; } = default!;
        [Inject] NavigationManager NavManager { get; set; } = default!;
        [Inject] ResultsState ResultsState { get; set; } = default!;
        [Inject] UserState UserState { get; set; } = default!;
        [Inject] CookieService CookieService { get; set; } = default!;
        [Inject] PersistentComponentState PersistentState { get; set; } = default!;
        /// <summary>
        /// Bound from the id query string value, so /results/profile?id=abc gives "abc"; when it is
        /// absent or empty, OnInitializedAsync falls back to the signed-in user's UserGuid.
        /// </summary>
        [SupplyParameterFromQuery(Name = "id")] [Parameter] public string? urlParamId { get; set; }

        /// <summary>
        /// The same key is used for writing in PersistProfileData and reading in
        /// HandleFetchDataAndSetState.
        /// </summary>
        private string persistentStateKey = "profileData";
        /// <summary>
        /// Title, PDF link and audio link shown in the attribute modal; HandleAttributeModalShow
        /// sets all three, and an empty string means the matching control is left out of the modal
        /// body.
        /// </summary>
        private string attributeModalTitle = string.Empty;
        private string attributeModalPdfUrl = string.Empty;
        private string attributeModalAudioUrl = string.Empty;
        /// <summary>
        /// Link returned by the upload in HandleDownload, used as the target of the View PDF button
        /// in the print modal.
        /// </summary>
        private string printPdfUrl = string.Empty;
        private string? salesforceId = null;
        private string userGuid = string.Empty;
        /// <summary>
        /// Target of the Leadership Strengths Report button, built in HandleFetchDataAndSetState
        /// from the first primary attribute's name.
        /// </summary>
        private string reportURL = string.Empty;

        /// <summary>
        /// Filled by the element reference capture on the outer wrapper in BuildRenderTree;
        /// HandleDownload passes it to the script module to get the HTML that is printed.
        /// </summary>
        private ElementReference refProfile;
        /// <summary>
        /// Null until OnAfterRenderAsync finishes importing the script module, so a download click
        /// before then does nothing.
        /// </summary>
        private IJSObjectReference? jsResultsModule;
        /// <summary>
        /// Stays null until a profile loads; BuildRenderTree treats null as the signal to render
        /// only the loading spinner.
        /// </summary>
        private ProfileViewModel profileData = default!;
        private List<UserMessageModel> userMessageData = default!;
        /// <summary>
        /// Set by any caught failure in loading, downloading or dismissing the welcome message; it
        /// adds a danger alert at the top of the page and nothing here clears it again.
        /// </summary>
        private bool errorMessageVisible = false;
        private bool introVideoBannerVisible = false;
        private bool introVideoModalVisible = false;
        private bool attributeModalVisible = false;
        /// <summary>
        /// True while the profile HTML is being converted and uploaded; passed to ShareResults as
        /// PrintFetching so that control can show the request is running.
        /// </summary>
        private bool printFetching = false;
        /// <summary>
        /// Opened by HandleDownload when the upload returns a link, closed by the print modal's
        /// Close button or its hide callback.
        /// </summary>
        private bool printModalVisible = false;

        /// <summary>
        /// The sequence numbers are fixed literals so the renderer's diff can match frames between
        /// renders. Frames inside a foreach reuse the same numbers for every item, and changing a
        /// number changes how existing elements are matched on update.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The alert does not end rendering: the code below still runs, so the alert can appear
            // above either the spinner or the full profile.
            if (errorMessageVisible)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "rs-view rs-results-view");
                builder.OpenComponent<Alert>(2);
                builder.AddAttribute(3, "Variant", Variants.Danger);
                builder.AddAttribute(4, "Class", "mb-5");
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(6, Constants.ErrorMessage);
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Until profileData is set, only the spinner is rendered and the method returns early,
            // so the profile markup and all modals are absent while loading.
            if (profileData == null)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "rs-view rs-results-view");
                builder.OpenComponent<Loading>(9);
                builder.AddAttribute(10, "Center", true);
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            // This wrapper holds the header and every result section but closes before
            // AdTakeAssessment, ShareResults and the modals. The element captured into refProfile,
            // and so the HTML printed from it, leaves those parts out.
            builder.OpenElement(11, "div");
            builder.AddElementReferenceCapture(12, value => { refProfile = value; });

            builder.OpenElement(13, "header");
            builder.AddAttribute(14, "class", "rs-results-view-header");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "rs-results-view-header-container");
            builder.AddMarkupContent(17, "<div class=\"rs-results-view-header-primary\"><img src=\"https://assets.example/real-strengths/images/rs-logo-R.svg\" class=\"rs-results-view-header-logo\" width=\"320\"> <span class=\"rs-results-view-header-type\">Profile</span></div>");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "rs-results-view-header-secondary");
            builder.OpenElement(20, "h1");
            builder.AddAttribute(21, "class", "rs-results-view-header-name");
            // Reads the name from the loaded profile; the same value is repeated in the truths
            // heading further down.
            builder.AddContent(22, profileData?.FullName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(24, "div");
            // The view's class reflects sign-in state, is-authenticated or not-authenticated, for
            // styling.
            builder.AddAttribute(25, "class", $"rs-view rs-results-view {(UserState.authenticated ? "is-authenticated" : "not-authenticated")}");

            // True only for a Leadership-level member viewing their own profile. It decides which
            // of the next two sections is hidden with d-none, so exactly one intro block is
            // visible.
            bool isLeadershipOwner = UserState?.user?.MembershipLevel == "Leadership" && ResultsState.IsMyProfile;

            builder.OpenElement(26, "section");
            // Hidden for leadership owners, who get the bordered version below with the extra
            // report button instead. The data-no-print marker is set here and on the chevrons, the
            // parts that are only interactive.
            builder.AddAttribute(27, "class", isLeadershipOwner ? "d-none" : "rs-results-what-is-it");
            builder.AddAttribute(28, "data-no-print");
            builder.AddMarkupContent(29, "<div class=\"rs-results-what-is-it-primary c-pointer\"><strong>What is REALStrengths?</strong></div>");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "rs-results-what-is-it-secondary");
            builder.OpenComponent<Button>(32);
            builder.AddAttribute(33, "Variant", Variants.Secondary);
            builder.AddAttribute(34, "Outlined", true);
            builder.AddAttribute(35, "Round", true);
            // Both Watch Video buttons only set introVideoModalVisible; closing the modal then
            // goes through HandleIntroVideoModalHide.
            builder.AddAttribute(36, "OnClick", EventCallback.Factory.Create(this, () => { introVideoModalVisible = true; }));
            builder.AddAttribute(37, "Class", "mr-3");
            builder.AddAttribute(38, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<IconPlayCircle>(39);
                content.AddAttribute(40, "Size", IconSizes.Md);
                content.AddAttribute(41, "Variant", Variants.Secondary);
                content.CloseComponent();
                content.AddMarkupContent(43, "<span class=\"ml-2\">Watch Video</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(45, "section");
            builder.AddAttribute(46, "class", isLeadershipOwner ? "rs-results-what-is-it rs-results-no-border" : "d-none");
            builder.AddAttribute(47, "data-no-print");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "rs-bordered-block");
            builder.AddMarkupContent(50, "<div class=\"rs-bordered-block-primary c-pointer\"><strong>What is REALStrengths?</strong></div>");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "rs-bordered-block-secondary");
            builder.OpenComponent<Button>(53);
            builder.AddAttribute(54, "Variant", Variants.Secondary);
            builder.AddAttribute(55, "Outlined", true);
            builder.AddAttribute(56, "Round", true);
            builder.AddAttribute(57, "OnClick", EventCallback.Factory.Create(this, () => { introVideoModalVisible = true; }));
            builder.AddAttribute(58, "Class", "mr-3");
            builder.AddAttribute(59, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<IconPlayCircle>(60);
                content.AddAttribute(61, "Size", IconSizes.Md);
                content.AddAttribute(62, "Variant", Variants.Secondary);
                content.CloseComponent();
                content.AddMarkupContent(64, "<span class=\"ml-2\">Watch Video</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "rs-bordered-block");
            builder.AddMarkupContent(68, "<div class=\"rs-bordered-block-primary c-pointer\"><strong>Leadership Strengths Report</strong></div>");
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "rs-bordered-block-secondary");
            builder.OpenComponent<Button>(71);
            builder.AddAttribute(72, "Variant", Variants.Secondary);
            builder.AddAttribute(73, "Outlined", true);
            builder.AddAttribute(74, "Round", true);
            // Links to reportURL, which HandleFetchDataAndSetState builds from the first primary
            // attribute's name.
            builder.AddAttribute(75, "Href", reportURL);
            builder.AddAttribute(76, "Class", "mr-3");
            builder.AddAttribute(77, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<IconNews>(78);
                content.AddAttribute(79, "Size", IconSizes.Md);
                content.AddAttribute(80, "Variant", Variants.Secondary);
                content.CloseComponent();
                content.AddMarkupContent(82, "<span class=\"ml-2\">View</span>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(84, "section");
            builder.AddAttribute(85, "class", "rs-profile-view-results-container");
            builder.AddMarkupContent(86, "<h2 class=\"rs-profile-view-results-container-title\">Strengths You Are Compelled To Use</h2>");
            // When a list is null, the section keeps its title but drops the column heading and
            // the rows. The style and natural sections below follow the same rule.
            if (profileData?.PrimaryAttributes != null)
            {
                builder.AddMarkupContent(87, "<div class=\"rs-profile-attribute rs-profile-attribute-heading\"><div class=\"rs-profile-attribute-primary\"><strong>Family</strong></div> <div class=\"rs-profile-attribute-secondary\"><strong>Strength</strong></div></div>");
                // Primary attributes always open the attribute modal on click; the other two lists
                // send common attributes to their overview page instead.
                foreach (var primaryAttributes in profileData.PrimaryAttributes)
                {
                    builder.OpenElement(88, "div");
                    builder.AddAttribute(89, "class", "rs-profile-attribute");
                    builder.OpenElement(90, "div");
                    builder.AddAttribute(91, "class", "rs-profile-attribute-primary");
                    builder.OpenElement(92, "span");
                    builder.AddContent(93, primaryAttributes.strFamilyName);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(95, "div");
                    builder.AddAttribute(96, "class", "rs-profile-attribute-secondary");
                    // Each foreach iteration has its own loop variable, so the lambda keeps its
                    // own row's attribute. For signed-out viewers the click has no effect, because
                    // HandleAttributeModalShow returns early.
                    builder.AddAttribute(97, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleAttributeModalShow(primaryAttributes.strAttributeName, primaryAttributes.audioUrl, primaryAttributes.pdfUrl)));
                    builder.OpenElement(98, "span");
                    builder.AddAttribute(99, "class", "rs-profile-attribute-secondary-name");
                    builder.AddContent(100, primaryAttributes.strAttributeName);
                    builder.CloseElement();
                    builder.OpenElement(102, "span");
                    builder.AddAttribute(103, "class", "rs-profile-attribute-chevron ml-2");
                    builder.AddAttribute(104, "data-no-print");
                    builder.OpenComponent<IconChevronRight>(105);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.OpenElement(107, "section");
            builder.AddAttribute(108, "class", "rs-profile-view-results-container");
            builder.AddMarkupContent(109, "<h2 class=\"rs-profile-view-results-container-title\">The Style of Your Strengths</h2>");
            if (profileData?.StyleAttributes != null)
            {
                builder.AddMarkupContent(110, "<div class=\"rs-profile-attribute rs-profile-attribute-heading\"><div class=\"rs-profile-attribute-primary\"><strong>Style</strong></div> <div class=\"rs-profile-attribute-secondary\"><strong>Strength</strong></div></div>");
                foreach (var styleAttributes in profileData.StyleAttributes)
                {
                    builder.OpenElement(111, "div");
                    builder.AddAttribute(112, "class", "rs-profile-attribute");
                    builder.OpenElement(113, "div");
                    builder.AddAttribute(114, "class", "rs-profile-attribute-primary");
                    // Style rows place the family name directly in the div, while primary rows
                    // wrap it in a span.
                    builder.AddContent(115, styleAttributes.strFamilyName);
                    builder.CloseElement();
                    // IsCommonAttribute picks the row type. For names such as motivator or
                    // create-execute the strength is a NavLink to the attribute overview page;
                    // otherwise it is a clickable div that opens the attribute modal.
                    if (IsCommonAttribute(styleAttributes.strAttributeName))
                    {
                        builder.OpenElement(116, "div");
                        builder.AddAttribute(117, "class", "rs-profile-attribute-secondary");
                        builder.OpenComponent<NavLink>(118);
                        // GetCommonAttributeUrl adds the profile guid to the link only when
                        // ResultsState says the profile is not the viewer's own.
                        builder.AddAttribute(119, "href", GetCommonAttributeUrl(styleAttributes.strAttributeName, ResultsState.IsMyProfile));
                        builder.AddAttribute(120, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(121, "span");
                            content.AddAttribute(122, "class", "rs-profile-attribute-secondary-name");
                            content.AddContent(123, styleAttributes.strAttributeName);
                            content.CloseElement();
                            content.OpenElement(125, "span");
                            content.AddAttribute(126, "class", "rs-profile-attribute-chevron ml-2");
                            content.AddAttribute(127, "data-no-print");
                            content.OpenComponent<IconChevronRight>(128);
                            content.CloseComponent();
                            content.CloseElement();
                        }));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(129, "div");
                        builder.AddAttribute(130, "class", "rs-profile-attribute-secondary");
                        builder.AddAttribute(131, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleAttributeModalShow(styleAttributes.strAttributeName, styleAttributes.audioUrl, styleAttributes.pdfUrl)));
                        builder.OpenElement(132, "span");
                        builder.AddAttribute(133, "class", "rs-profile-attribute-secondary-name");
                        builder.AddContent(134, styleAttributes.strAttributeName);
                        builder.CloseElement();
                        builder.OpenElement(136, "span");
                        builder.AddAttribute(137, "class", "rs-profile-attribute-chevron ml-2");
                        builder.AddAttribute(138, "data-no-print");
                        builder.OpenComponent<IconChevronRight>(139);
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.OpenElement(141, "section");
            builder.AddAttribute(142, "class", "rs-profile-view-results-container");
            builder.AddMarkupContent(143, "<h2 class=\"rs-profile-view-results-container-title\">Your Natural Perspectives</h2>");
            if (profileData?.NaturalAttributes != null)
            {
                builder.AddMarkupContent(144, "<div class=\"rs-profile-attribute rs-profile-attribute-heading\"><div class=\"rs-profile-attribute-primary\"><strong>Perspective</strong></div> <div class=\"rs-profile-attribute-secondary\"><strong>Strength</strong></div></div>");
                foreach (var naturalAttributes in profileData.NaturalAttributes)
                {
                    builder.OpenElement(145, "div");
                    builder.AddAttribute(146, "class", "rs-profile-attribute");
                    builder.OpenElement(147, "div");
                    builder.AddAttribute(148, "class", "rs-profile-attribute-primary");
                    builder.AddContent(149, naturalAttributes.strFamilyName);
                    builder.CloseElement();
                    // Same branching as the style list: common attributes navigate to their
                    // overview page, and all others open the modal.
                    if (IsCommonAttribute(naturalAttributes.strAttributeName))
                    {
                        builder.OpenElement(150, "div");
                        builder.AddAttribute(151, "class", "rs-profile-attribute-secondary");
                        builder.OpenComponent<NavLink>(152);
                        builder.AddAttribute(153, "href", GetCommonAttributeUrl(naturalAttributes.strAttributeName, ResultsState.IsMyProfile));
                        builder.AddAttribute(154, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(155, "span");
                            content.AddAttribute(156, "class", "rs-profile-attribute-secondary-name");
                            content.AddContent(157, naturalAttributes.strAttributeName);
                            content.CloseElement();
                            content.OpenElement(159, "span");
                            content.AddAttribute(160, "class", "rs-profile-attribute-chevron ml-2");
                            content.AddAttribute(161, "data-no-print");
                            content.OpenComponent<IconChevronRight>(162);
                            content.CloseComponent();
                            content.CloseElement();
                        }));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(163, "div");
                        builder.AddAttribute(164, "class", "rs-profile-attribute-secondary");
                        builder.AddAttribute(165, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleAttributeModalShow(naturalAttributes.strAttributeName, naturalAttributes.audioUrl, naturalAttributes.pdfUrl)));
                        builder.OpenElement(166, "span");
                        builder.AddAttribute(167, "class", "rs-profile-attribute-secondary-name");
                        builder.AddContent(168, naturalAttributes.strAttributeName);
                        builder.CloseElement();
                        builder.OpenElement(170, "span");
                        builder.AddAttribute(171, "class", "rs-profile-attribute-chevron ml-2");
                        builder.AddAttribute(172, "data-no-print");
                        builder.OpenComponent<IconChevronRight>(173);
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            // Forces a page break in printed output, so the truths section starts on a new page.
            builder.AddMarkupContent(174, "<div style=\"page-break-after: always;\"></div>");

            builder.OpenElement(175, "section");
            builder.AddAttribute(176, "class", "rs-profile-view-title-container");
            builder.AddMarkupContent(177, "<h2><strong>REALStrengths</strong> Truth About</h2>");
            builder.OpenElement(178, "span");
            builder.AddAttribute(179, "class", "rs-profile-view-truth-name");
            builder.AddContent(180, profileData?.FullName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(182, "<section class=\"rs-profile-view-truth-title\"><h3>I am Encouraged when&hellip;</h3></section>");
            builder.OpenElement(183, "section");
            builder.AddAttribute(184, "class", "rs-profile-view-truth-container");
            builder.OpenElement(185, "ul");
            // Each truth becomes one list item showing its Description; a null list leaves the ul
            // empty while the headings stay.
            if (profileData?.UserTruths != null)
            {
                foreach (var truth in profileData.UserTruths)
                {
                    builder.OpenElement(186, "li");
                    builder.AddAttribute(187, "class");
                    builder.AddContent(188, truth.Description);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<AdTakeAssessment>(189);
            // Shown only when both flags are exactly false; if UserState is null, both comparisons
            // are false and the ad stays hidden.
            builder.AddAttribute(190, "Show", UserState?.hasAssessment == false && UserState?.hasProfile == false);
            builder.CloseComponent();

            builder.OpenComponent<ShareResults>(191);
            // Share and download controls appear only on the viewer's own profile. The download
            // click goes to HandleDownload, and printFetching tells the control that a request is
            // running.
            builder.AddAttribute(192, "Show", ResultsState.IsMyProfile);
            builder.AddAttribute(193, "OnDownloadClick", EventCallback.Factory.Create(this, HandleDownload));
            builder.AddAttribute(194, "ProfileType", "profile");
            builder.AddAttribute(195, "PrintFetching", printFetching);
            builder.AddAttribute(196, "UserProfileGuid", profileData?.UserProfileGuid.ToString());
            builder.CloseComponent();

            builder.OpenComponent<Modal>(197);
            builder.AddAttribute(198, "Show", introVideoModalVisible);
            // HandleIntroVideoModalHide also navigates, so closing the video leaves the page on
            // the profile route.
            builder.AddAttribute(199, "OnHide", EventCallback.Factory.Create(this, HandleIntroVideoModalHide));
            builder.AddAttribute(200, "ChildContent", (RenderFragment)(modal =>
            {
                modal.OpenComponent<ModalHeader>(201);
                modal.AddAttribute(202, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<ModalTitle>(203);
                    header.AddAttribute(204, "ChildContent", (RenderFragment)(title => title.AddContent(205, "What is REALStrengths?")));
                    header.CloseComponent();
                }));
                modal.CloseComponent();
                modal.OpenComponent<ModalBody>(207);
                modal.AddAttribute(208, "Class", "text-center");
                modal.AddAttribute(209, "ChildContent", (RenderFragment)(body =>
                {
                    body.OpenComponent<Video>(210);
                    body.AddAttribute(211, "Src", "https://player.vimeo.com/video/000000000?h=0000000000");
                    body.CloseComponent();
                }));
                modal.CloseComponent();
            }));
            builder.CloseComponent();

            // Attribute modal filled by HandleAttributeModalShow; the audio player and the PDF
            // button each render only when their URL is non-empty.
            builder.OpenComponent<Modal>(212);
            builder.AddAttribute(213, "Show", attributeModalVisible);
            builder.AddAttribute(214, "OnHide", EventCallback.Factory.Create(this, HandleAttributeModalHide));
            builder.AddAttribute(215, "ChildContent", (RenderFragment)(modal =>
            {
                modal.OpenComponent<ModalHeader>(216);
                modal.AddAttribute(217, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<ModalTitle>(218);
                    header.AddAttribute(219, "Class", "rs-profile-attr-modal-attr-name");
                    header.AddAttribute(220, "ChildContent", (RenderFragment)(title => title.AddContent(221, attributeModalTitle)));
                    header.CloseComponent();
                }));
                modal.CloseComponent();
                modal.OpenComponent<ModalBody>(223);
                modal.AddAttribute(224, "Class", "rs-profile-attr-modal-body");
                modal.AddAttribute(225, "ChildContent", (RenderFragment)(body =>
                {
                    if (!string.IsNullOrEmpty(attributeModalAudioUrl))
                    {
                        // The audio source is declared as audio/mpeg whatever link the attribute
                        // supplied.
                        body.OpenElement(226, "audio");
                        body.AddAttribute(227, "controls");
                        body.AddAttribute(228, "class", "rs-profile-attr-modal-audio");
                        body.OpenElement(229, "source");
                        body.AddAttribute(230, "src", attributeModalAudioUrl);
                        body.AddAttribute(231, "type", "audio/mpeg");
                        body.CloseElement();
                        body.CloseElement();
                    }
                    if (!string.IsNullOrEmpty(attributeModalPdfUrl))
                    {
                        body.OpenComponent<Button>(232);
                        body.AddAttribute(233, "Href", attributeModalPdfUrl);
                        body.AddAttribute(234, "Variant", Variants.Info);
                        body.AddAttribute(235, "Class", "rs-profile-attr-modal-pdf-btn");
                        body.AddAttribute(236, "Target", "_blank");
                        body.AddAttribute(237, "Round", true);
                        body.AddAttribute(238, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<IconDownload>(239);
                            content.AddAttribute(240, "Class", "mr-1");
                            content.CloseComponent();
                            content.AddContent(241, "PDF");
                        }));
                        body.CloseComponent();
                    }
                }));
                modal.CloseComponent();
            }));
            builder.CloseComponent();

            // Print result modal, opened by HandleDownload once an upload returns a link; both of
            // its close paths only clear printModalVisible.
            builder.OpenComponent<Modal>(242);
            builder.AddAttribute(243, "Show", printModalVisible);
            builder.AddAttribute(244, "OnHide", EventCallback.Factory.Create(this, () => { printModalVisible = false; }));
            builder.AddAttribute(245, "Size", Sizes.Sm);
            builder.AddAttribute(246, "ChildContent", (RenderFragment)(modal =>
            {
                modal.OpenComponent<ModalBody>(247);
                modal.AddAttribute(248, "Class", "text-center");
                modal.AddAttribute(249, "ChildContent", (RenderFragment)(body =>
                {
                    body.OpenComponent<IconDocument>(250);
                    body.AddAttribute(251, "Size", IconSizes.Xxl);
                    body.AddAttribute(252, "Variant", Variants.Success);
                    body.AddAttribute(253, "Class", "mt-3");
                    body.CloseComponent();
                    body.AddMarkupContent(255, "<h4 class=\"my-3\">Your Profile PDF is Ready</h4>");
                }));
                modal.CloseComponent();
                modal.OpenComponent<ModalFooter>(257);
                modal.AddAttribute(258, "Class", "flex justify-content-between");
                modal.AddAttribute(259, "ChildContent", (RenderFragment)(footer =>
                {
                    footer.OpenComponent<Button>(260);
                    footer.AddAttribute(261, "Variant", Variants.Secondary);
                    footer.AddAttribute(262, "Outlined", true);
                    footer.AddAttribute(263, "OnClick", EventCallback.Factory.Create(this, () => { printModalVisible = false; }));
                    footer.AddAttribute(264, "Round", true);
                    footer.AddAttribute(265, "ChildContent", (RenderFragment)(content => content.AddContent(266, "Close")));
                    footer.CloseComponent();
                    footer.OpenComponent<Button>(268);
                    footer.AddAttribute(269, "Variant", Variants.Primary);
                    // Opens the uploaded PDF link in a new browser tab.
                    footer.AddAttribute(270, "Href", printPdfUrl);
                    footer.AddAttribute(271, "Target", "_blank");
                    footer.AddAttribute(272, "Round", true);
                    footer.AddAttribute(273, "ChildContent", (RenderFragment)(content => content.AddContent(274, "View PDF")));
                    footer.CloseComponent();
                }));
                modal.CloseComponent();
            }));
            builder.CloseComponent();

            // Leadership welcome modal. Hiding it runs HandleWelcomeMessageModalHide, which
            // records the dismissal so the modal stays hidden on later loads.
            builder.OpenComponent<Modal>(275);
            builder.AddAttribute(276, "Show", welcomeMessageVisible);
            builder.AddAttribute(277, "OnHide", EventCallback.Factory.Create(this, HandleWelcomeMessageModalHide));
            builder.AddAttribute(278, "ChildContent", (RenderFragment)(modal =>
            {
                modal.OpenComponent<ModalHeader>(279);
                modal.AddAttribute(280, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<ModalTitle>(281);
                    // The title is a single non-breaking space, so the header renders with no
                    // visible text.
                    header.AddAttribute(282, "ChildContent", (RenderFragment)(title => title.AddContent(283, "\u00A0")));
                    header.CloseComponent();
                }));
                modal.CloseComponent();
                modal.OpenComponent<ModalBody>(285);
                modal.AddAttribute(286, "ChildContent", (RenderFragment)(body =>
                {
                    body.AddMarkupContent(287, "<div Class=\"card mb-4\"><div Class=\"card-header\"><h4><strong>Now Available – Leadership Strengths Report</strong></h4></div> <div Class=\"card-body\">This is a new resource for Leadership Coaching members to leverage for yourself, and with your Coach. Based on your REALStrengths Profile, there are leadership affirmations, awareness points, and top tips to leverage your natural leadership strengths. </div></div>");
                }));
                modal.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Hides the video modal and re-renders at once. It then navigates inside the app to the
        /// profile route, keeping the id query value when one was given, so closing from the share
        /// route lands on /results/profile.
        /// </summary>
        private void HandleIntroVideoModalHide()
        {
            introVideoModalVisible = false;
            StateHasChanged();

            if (urlParamId != null)
            {
                Navigation.NavigateTo($"/results/profile?id={urlParamId}", forceLoad: false, replace: false);
            }
            else
            {
                Navigation.NavigateTo("/results/profile", forceLoad: false, replace: false);
            }
        }

        /// <summary>
        /// Closes the modal before the server call so the user is not kept waiting, then stores a
        /// dismissal record with messageIdType 1 and the current UTC time.
        /// </summary>
        private async Task HandleWelcomeMessageModalHide()
        {
            welcomeMessageVisible = false;
            StateHasChanged();
            try
            {
                // If UserState.user is null, the null-forgiving dereference throws and the catch
                // shows the error alert instead.
                var dismissRes = await ResultsService.DismissUserMessage(
                    new UserMessageModel
                    {
                        userGuid = UserState.user!.UserGuid,
                        messageIdType = 1,
                        createDate = DateTime.UtcNow
                    }
                );
                // Adding the returned record to UserState.userMessageList lets
                // HandleFetchDataAndSetState find a messageIdType 1 entry on the next load and
                // keep the modal hidden; the list is created first when it is null.
                UserState.userMessageList ??= new List<UserMessageModel>();
                UserState.userMessageList.Add(dismissRes);
            }
            catch (Exception)
            {
                errorMessageVisible = true;
            }
        }

        /// <summary>
        /// Produces and uploads the printable profile; without the imported script module it
        /// returns at once.
        /// </summary>
        private async Task HandleDownload()
        {
            if(jsResultsModule != null)
            {
                // As an awaited event callback, the component re-renders at the first await, so
                // ShareResults sees printFetching as true during the request and false after.
                printFetching = true;
                string? response = null;
                try
                {
                    // The script module turns the captured wrapper element into an HTML string.
                    string html = await jsResultsModule.InvokeAsync<string>("getHTMLForPrint", refProfile);
                    // The profile guid identifies the upload; when profileData is null, the value
                    // falls back to the current Unix time in milliseconds.
                    string userProfileGuid = profileData?.UserProfileGuid.ToString() ?? DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString();
                    // The request carries the profile type, the guid string and the HTML; the
                    // response is the PDF link, or null.
                    response = await ResultsService.UploadPdfToBlobStorage(new UploadPdfToBlobStorageRequest
                    {
                        profileType = ProfileTypeName.profile,
                        userProfileGuid = userProfileGuid,
                        html = html
                    });
                    // A null response leaves the print modal closed and shows no error; only a
                    // thrown exception sets errorMessageVisible.
                    if(response != null)
                    {
                        printModalVisible = true;
                        printPdfUrl = response;
                    }
                }
                catch (Exception)
                {
                    errorMessageVisible = true;
                }
                // Reset after both the success path and the caught-error path, since the catch
                // swallows the exception.
                printFetching = false;
            }
        }

        /// <summary>
        /// Compares the lower-cased name with a fixed list, so "Execute-Finalize" becomes
        /// "execute-finalize" and matches, while "Strategist" does not; a null name gives false.
        /// </summary>
        private bool IsCommonAttribute(string attributeToCheck)
        {
            if (attributeToCheck == null) return false;

            string[] commonAttributes = new[] { 
                "motivator",
                "facilitator",
                "aesthetic",
                "pragmatic",
                "create",
                "finalize",
                "execute-finalize",
                "create-execute"
            };
            return Array.Exists(commonAttributes, x => x == attributeToCheck.ToLower());
        }

        /// <summary>
        /// Maps the two compound names onto the page of one part and builds the overview link. For
        /// "Create-Execute" on one's own profile the result is
        /// /attribute/create/overview?profileTypeId=2; on someone else's profile, id=&lt;their
        /// UserProfileGuid&gt;&amp; comes before profileTypeId.
        /// </summary>
        private string GetCommonAttributeUrl(string? attributeName, bool isMyProfile)
        {
            if (!string.IsNullOrEmpty(attributeName) && attributeName.ToLower() == "execute-finalize")
            {
                attributeName = "finalize";
            }
            if (!string.IsNullOrEmpty(attributeName) && attributeName.ToLower() == "create-execute")
            {
                attributeName = "create";
            }
            // Construct and return the attribute URL based on profile ownership
            return isMyProfile ? $"/attribute/{attributeName?.ToLower()}/overview?profileTypeId=2" : $"/attribute/{attributeName?.ToLower()}/overview?id={profileData?.UserProfileGuid}&profileTypeId=2";
        }

        /// <summary>
        /// Signed-out viewers get no modal. For signed-in viewers, null links become empty strings,
        /// which the modal body treats as absent.
        /// </summary>
        private void HandleAttributeModalShow(string? attribute, string? audioUrl, string? pdfUrl)
        {
            if(!UserState.authenticated) return;

            attributeModalVisible = true;
            attributeModalTitle = attribute ?? "";
            attributeModalAudioUrl = audioUrl ?? "";
            attributeModalPdfUrl = pdfUrl ?? "";
        }

        /// <summary>
        /// Only the audio link is cleared; the title and PDF link keep their values until the next
        /// HandleAttributeModalShow overwrites them.
        /// </summary>
        private void HandleAttributeModalHide()
        {
            attributeModalVisible = false;
            attributeModalAudioUrl = string.Empty;
        }

        /// <summary>
        /// Callback for the persisting event: it stores the loaded profile under persistentStateKey
        /// as JSON and stores nothing when no profile is loaded. The work is synchronous, so it
        /// returns a completed task.
        /// </summary>
        private Task PersistProfileData()
        {
            if (profileData != null)
            {
                PersistentState.PersistAsJson(persistentStateKey, profileData);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads the profile for id, updates ResultsState and decides whether the welcome modal
        /// shows. Load errors are caught here and only bring up the alert.
        /// </summary>
        private async Task HandleFetchDataAndSetState(string id)
        {
            // This registers PersistProfileData so the loaded profile is written under
            // persistentStateKey when state is persisted. Registration happens on every call, even
            // when id is null.
            persistingSubscription = PersistentState.RegisterOnPersisting(PersistProfileData);
            ProfileViewModel? response = null;
            if (id != null)
            {
                try
                {
                    // TryTakeFromJson removes the entry it returns, so a profile persisted during
                    // prerendering is reused once instead of being fetched again; when nothing was
                    // persisted, the server is called.
                    if (!PersistentState.TryTakeFromJson<ProfileViewModel>(persistentStateKey, out var persistedData))
                    {
                        // If we don't have persisted data, fetch from server
                        response = await ResultsService.GetProfileResults(id);
                    }
                    else
                    {
                        // If we have persisted data, use it
                        response = persistedData;
                    }
                }
                catch (Exception)
                {
                    errorMessageVisible = true;
                }
            }
            // A null response, from a null id, a failed fetch or an empty result, leaves
            // profileData null, so the spinner keeps showing.
            if (response != null)
            {
                profileData = response;
                profileData.FullName = response.FullName;
                profileData.UserGuid = response.UserGuid;
                profileData.ProfileTypeId = response.ProfileTypeId;
                profileData.NaturalAttributes = response.NaturalAttributes;
                profileData.PrimaryAttributes = response.PrimaryAttributes;
                profileData.StyleAttributes = response.StyleAttributes;
                profileData.UserTruths = response.UserTruths;
                profileData.UserProfileGuid = response.UserProfileGuid;
                // For a first primary attribute named "Big Picture" this gives
                // /report/bigpicture?profileTypeId=2: spaces are removed and the name is
                // lower-cased.
                reportURL = "/report/" + response?.PrimaryAttributes![0]?.strAttributeName!.Replace(" ", "").ToLower() + "?profileTypeId=2";
                salesforceId = response.SalesforceId;
                if (response != null)
                {
                    // Shared ResultsState receives the profile name and guid and is flagged as
                    // Initialized.
                    ResultsState.NameOnProfile = response.FullName;
                    ResultsState.Initialized = true;
                    ResultsState.UserProfileGuid = response.UserProfileGuid;
                    userGuid = response.UserProfileGuid.ToString();
                    // Ownership comes from comparing the viewer's userProfileGuid with the loaded
                    // profile's guid. IsMyProfile then gates the share controls, the leadership
                    // block and the format of the attribute links.
                    if (UserState?.userProfileGuid == response.UserProfileGuid)
                    {
                        ResultsState.IsMyProfile = true;
                    }
                    else
                    {
                        ResultsState.IsMyProfile = false;
                    }
                }
            }
            // Runs whether or not a profile loaded. A Leadership member sees the welcome modal
            // when the message list is null or empty, or has no messageIdType 1 entry; a list
            // holding only type 2 entries shows it, and one with a type 1 entry hides it.
            if (UserState?.user?.MembershipLevel == "Leadership")
            {
                userMessageData = UserState?.userMessageList!;
                if (userMessageData != null && userMessageData.Count > 0)
                {
                    welcomeMessageVisible = !userMessageData.Any(message => message.messageIdType == 1);
                }
                else
                {
                    welcomeMessageVisible = true;
                }
            }
        }

        /// <summary>
        /// Chooses the profile to show: the id query value first, else the signed-in user's
        /// UserGuid, else a redirect to /intro with nothing loaded.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
            if (!string.IsNullOrEmpty(urlParamId))
            {
                await HandleFetchDataAndSetState(urlParamId);
            }
            else if (UserState?.user?.UserGuid.ToString() is string userGuid)
            {
                await HandleFetchDataAndSetState(userGuid);
            }
            else
            {
                Navigation.NavigateTo("/intro", forceLoad: false, replace: false);
            }
            }
            catch (Exception)
            {
                errorMessageVisible = true;
            }
        }

        /// <summary>
        /// JavaScript interop runs only after rendering, so the module import waits for the first
        /// render and happens once.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                jsResultsModule = await JS.InvokeAsync<IJSObjectReference>("import", "./scripts/results.js");
            }
        }

        /// <summary>
        /// Stops the persisting callback and releases the imported module if the import finished.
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
