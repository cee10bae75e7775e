/*
 * Backs a share panel for a user's results profile: it builds a link to a results page and a link
 * to an intro page, emails either link, and copies either to the clipboard. OnInitialized fills
 * six social share URLs once from the base URI, ProfileType and UserProfileGuid. The send handlers
 * read the two email form models bound to their modals and clear them afterward. Copying goes
 * through a JavaScript module that is imported on first use and held in a field, which
 * DisposeAsync releases. Outcomes are reported through MessageService with a duration argument of
 * 3.
 */
using Jalbetia.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using RealStrengths.Client.Services;
using RealStrengths.Models.SendEmailModels;

namespace RealStrengths.Client.Pages.Results
{
    [Route("/profile-share")]
    public partial class ShareResults : IAsyncDisposable
    {
        [Inject]
        private UserState UserState { get; set; }
        [Inject]
        private SendEmailsService SendEmailsService { get; set; }
        [Inject]
        private MessageService Message { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        private IJSRuntime JS { get; set; }

        #region Parameters
        [Parameter, EditorRequired]
        public bool? Show { get; set; } = false;

        [Parameter, EditorRequired]
        public EventCallback OnDownloadClick { get; set; }

        [Parameter, EditorRequired]
        public string ProfileType { get; set; }

        [Parameter, EditorRequired]
        public bool PrintFetching { get; set; }

        [Parameter, EditorRequired]
        public string UserProfileGuid { get; set; }
        #endregion

        /// <summary>
        /// Bound to the invite modal; HandleSendInviteEmail reads its Email and FirstName, and the
        /// invite hide handler clears them.
        /// </summary>
        private EmailFormModel InviteEmailForm = new EmailFormModel();

        /// <summary>
        /// Same role for the results modal; HandleSendResultsEmail reads it.
        /// </summary>
        private EmailFormModel ResultsEmailForm = new EmailFormModel();

        /// <summary>
        /// Filled once in OnInitialized by GetSocialShareUrl; nothing here rebuilds these when
        /// parameters change.
        /// </summary>
        private string inviteUrlFacebook = "";
        private string inviteUrlTwitter = "";
        private string inviteUrlLinkedIn = "";
        private string resultsUrlFacebook = "";
        private string resultsUrlTwitter = "";
        private string resultsUrlLinkedIn = "";
        /// <summary>
        /// Null until the first copy click imports the module; reused after that and disposed in
        /// DisposeAsync.
        /// </summary>
        private IJSObjectReference moduleShareResults;
        /// <summary>
        /// Overwritten with a freshly built link whenever a results copy or a results share URL is
        /// produced.
        /// </summary>
        private string profileUrl = "";
        private string inviteUrl = "";
        private bool sendInviteEmailModalVisible;
        private bool sendResultsEmailModalVisible;

        /// <summary>
        /// Closes the invite modal without sending and empties its form, so the next opening starts
        /// blank.
        /// </summary>
        private void HandleSendInviteEmailModalHide()
        {
            sendInviteEmailModalVisible = false;
            StateHasChanged();
            InviteEmailForm.Email = string.Empty;
            InviteEmailForm.FirstName = string.Empty;
        }
        private void HandleSendResultsEmailModalHide()
        {
            sendResultsEmailModalVisible = false;
            StateHasChanged();
            ResultsEmailForm.Email = string.Empty;
            ResultsEmailForm.FirstName = string.Empty;
        }

        /// <summary>
        /// Hides the modal and requests a render before the request is awaited, so the modal is
        /// already gone while the email is sent.
        /// </summary>
        private async void HandleSendInviteEmail()
        {
            sendInviteEmailModalVisible = false;
            StateHasChanged();
            try
            {
                string emailMessage = "";
                // The sender's full name travels in EmailMessage; a null or empty name leaves it
                // as an empty string.
                if (!String.IsNullOrEmpty(UserState.user.FullName))
                    emailMessage = UserState.user.FullName;

                HttpResponseMessage sendEmailResponse = await SendEmailsService.SendInviteEmail(new SendEmailClientRequestModel()
                {
                    Email = InviteEmailForm.Email,
                    FirstName = InviteEmailForm.FirstName,
                    Link = GetInviteUrl(),
                    EmailMessage = emailMessage
                });

                // A non-success status and a thrown exception produce different error messages;
                // either way the form is cleared below.
                if (sendEmailResponse.IsSuccessStatusCode)
                {
                    await Message.Success("Email Invite Sent!", 3);
                }
                else
                {
                    await Message.Error("Please try again with a different email address.", 3);
                }                
            }
            catch (Exception)
            {
                await Message.Error("Error sending email.", 3);
            }
            // Runs after success, failure and caught exceptions alike, because the catch block
            // does not rethrow.
            InviteEmailForm.Email = string.Empty;
            InviteEmailForm.FirstName = string.Empty;
        }

        private string GetProfileUrl()
        {
            // Example: ProfileType "Team" and UserProfileGuid "g1" give BaseUri followed by
            // "results/team/share?id=g1". A null ProfileType contributes nothing, which leaves
            // "results//share?id=g1".
            return Navigation.BaseUri + "results/" + ProfileType?.ToLower() + "/share?id=" + UserProfileGuid;
        }

        private string GetInviteUrl()
        {
            return Navigation.BaseUri + "intro";
        }

        /// <summary>
        /// Mirrors HandleSendInviteEmail, but uses the results form and sends the link from
        /// GetProfileUrl.
        /// </summary>
        private async void HandleSendResultsEmail()
        {
            sendResultsEmailModalVisible = false;
            StateHasChanged();
            try
            {
                string emailMessage = "";
                if (!String.IsNullOrEmpty(UserState.user.FullName))
                    emailMessage = UserState.user.FullName;

                HttpResponseMessage sendEmailResponse = await SendEmailsService.SendResultsEmail(new SendEmailClientRequestModel()
                {
                    Email = ResultsEmailForm.Email,
                    FirstName = ResultsEmailForm.FirstName,
                    Link = GetProfileUrl(),
                    EmailMessage = emailMessage
            });
                if (sendEmailResponse.IsSuccessStatusCode)
                {
                    await Message.Success("Results Email Sent!", 3);
                }
                else
                {
                    await Message.Error("Please try again with a different email address.", 3);
                }
            }
            catch (Exception)
            {
                await Message.Error("Error sending email.", 3);
            }
            ResultsEmailForm.Email = string.Empty;
            ResultsEmailForm.FirstName = string.Empty;
        }

        private async Task OnCopyClick(string type)
        {
            try
            {                
                bool isSuccessCopyLink = false;

                // Only the exact string "results" selects the profile link; any other type,
                // including null, copies the invite link.
                if (type == "results")
                {
                    profileUrl = GetProfileUrl();
                    // The module is imported on the first click and kept for later ones.
                    moduleShareResults ??= await JS.InvokeAsync<IJSObjectReference>("import", "./scripts/share-results.js");
                    isSuccessCopyLink = await moduleShareResults.InvokeAsync<bool>("shareResults.copyToClipboard", profileUrl);
                }
                else
                {                    
                    inviteUrl = GetInviteUrl();
                    moduleShareResults ??= await JS.InvokeAsync<IJSObjectReference>("import", "./scripts/share-results.js");
                    isSuccessCopyLink = await moduleShareResults.InvokeAsync<bool>("shareResults.copyToClipboard", inviteUrl);
                }                

                // The module function's boolean result picks the message. A failed interop call
                // throws instead and produces the third message.
                if (isSuccessCopyLink)
                {
                    await Message.Success("Link Copied!", 3);
                }
                else
                {
                    await Message.Error("Could not copy link.", 3);
                }
            }
            catch (Exception)
            {
                await Message.Error("Error copying link.", 3);
            }
        }

        /// <summary>
        /// Returns socialBaseUrl with the chosen absolute link appended without encoding, except
        /// that LinkedIn results links get their = signs escaped.
        /// </summary>
        private string GetSocialShareUrl(string socialBaseUrl, string type)
        {
            string absoluteUrl = "";
            if (type == "results")
            {
                profileUrl = GetProfileUrl();
                // Matched by substring, so any base URL containing "linkedin" takes this branch;
                // only results links reach it.
                if (socialBaseUrl.Contains("linkedin"))
                {
                    // For the example link this turns "share?id=g1" into "share?id%3Dg1", so no
                    // raw = is appended after the outer url= parameter.
                    string profileUrlWithEqualsEscaped = profileUrl.Replace("=", "%3D");
                    string linkedInProfileUrl = Navigation.ToAbsoluteUri(profileUrlWithEqualsEscaped).ToString();
                    return socialBaseUrl + linkedInProfileUrl;
                }
                // GetProfileUrl already starts with BaseUri, so ToAbsoluteUri resolves it to that
                // same absolute address.
                absoluteUrl = Navigation.ToAbsoluteUri(profileUrl).ToString();
            }                
            else
            {
                inviteUrl = GetInviteUrl();
                absoluteUrl = Navigation.ToAbsoluteUri(inviteUrl).ToString();
            }
            return socialBaseUrl + absoluteUrl;
        }

        /// <summary>
        /// Runs once per component instance, so the six links capture the parameter values present
        /// at first initialization.
        /// </summary>
        protected override void OnInitialized()
        {
            // Invite
            inviteUrlFacebook = GetSocialShareUrl("https://www.facebook.com/sharer.php?u=", "invite");
            inviteUrlTwitter = GetSocialShareUrl("https://twitter.com/intent/tweet?text=", "invite");
            inviteUrlLinkedIn = GetSocialShareUrl("https://www.linkedin.com/shareArticle?mini=true&url=", "invite");
            // Results
            resultsUrlFacebook = GetSocialShareUrl("https://www.facebook.com/sharer.php?u=", "results");
            resultsUrlTwitter = GetSocialShareUrl("https://twitter.com/intent/tweet?text=", "results");
            resultsUrlLinkedIn = GetSocialShareUrl("https://www.linkedin.com/shareArticle?mini=true&url=", "results");
        }

        /// <summary>
        /// The module exists only after a copy click, so a panel never used for copying has nothing
        /// to release.
        /// </summary>
        async ValueTask IAsyncDisposable.DisposeAsync()
        {
            if (moduleShareResults is not null)
            {
                await moduleShareResults.DisposeAsync();
            }
        }
    }
}
