/*
 * Renders the account page where a trial user claims a full account, with a form whose fields and
 * buttons depend on whether the entered email already belongs to a member. After the first render,
 * PrepopulateForm reads the trial GUID from a cookie, loads that user's saved details into
 * FormData, then calls HandleEmailChange to set IsMember before the loading spinner is swapped for
 * the form. Members see only the email field and a Login button that sends them to the external
 * auth login page. Everyone else gets the full form, whose valid submit creates the account,
 * clears the trial cookies, updates UserState and moves on to the assessment results.
 */
using Jalbetia.Auth.Models;
using Jalbetia.UI.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using RealStrengths.Client.Services;
using RealStrengths.Client.Shared;
using RealStrengths.Models.AccountModels;
using System.Linq.Expressions;
using System.Net.Http.Json;
using Jalbetia.UI.Services;
using Jalbetia.UI.Shared;

namespace RealStrengths.Client.Pages.Account
{
    [Layout(typeof(MainLayout))]
    [Route("/account")]
    public class AccountPage : ComponentBase
    {
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject] 
        private MessageService Message { get; set; }
        [Inject]
        private CookieService CookieService { get; set; }
        [Inject]
        private AccountService AccountService { get; set; }
        [Inject]
        private UserState UserState { get; set; }
        [Inject]
        private AppState AppState { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        /// <summary>
        /// Set only by HandleEmailChange; when true, the form shows just the email field and the
        /// footer shows Login instead of Submit.
        /// </summary>
        private bool IsMember;
        /// <summary>
        /// Chooses which return path GetSignInUrl appends, so it matters only on the member (Login)
        /// path.
        /// </summary>
        private bool IsRealStrengthsUser;
        /// <summary>
        /// True while CreateAccount is in flight; it swaps the Submit label for a small spinner.
        /// </summary>
        private bool CreateAccountRequestPending;
        /// <summary>
        /// Starts true so the first render shows a Loading spinner instead of an empty form while
        /// PrepopulateForm runs.
        /// </summary>
        private bool FetchingUserInfo = true;
        /// <summary>
        /// Locked once a stored email is loaded, so a prefilled user cannot swap the address the
        /// trial is tied to.
        /// </summary>
        private bool EmailFieldReadOnly = false;

        /// <summary>
        /// One instance is bound to the EditForm and to every input, and the ValueChanged callbacks
        /// change it in place; it is never replaced.
        /// </summary>
        private AccountFormData FormData = new AccountFormData();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "rs-view rs-account-view");
            builder.OpenElement(2, "section");
            builder.AddAttribute(3, "class", "rs-account-content");

            if (FetchingUserInfo)
            {
                builder.OpenComponent<Loading>(4);
                builder.AddAttribute(5, "Center", true);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<EditForm>(6);
                builder.AddAttribute(7, "Model", FormData);
                // EditForm invokes this only after the DataAnnotationsValidator placed in
                // RenderBody passes, so the password match is the one rule HandleValidSubmit
                // checks itself.
                builder.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
                // The EditContext argument is ignored; the card is the same whatever the context.
                builder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => RenderCard));
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the card shell and hands the body and footer to RenderBody and RenderFooter,
        /// which read the current state flags.
        /// </summary>
        private void RenderCard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Card>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<CardHeader>(2);
                card.AddAttribute(3, "ChildContent", (RenderFragment)(header =>
                    header.AddMarkupContent(4, "<strong>Claim your Strength</strong>")));
                card.CloseComponent();

                card.OpenComponent<CardBody>(5);
                card.AddAttribute(6, "ChildContent", (RenderFragment)RenderBody);
                card.CloseComponent();

                card.OpenComponent<CardFooter>(7);
                card.AddAttribute(8, "Class", "flex align-items-center");
                card.AddAttribute(9, "ChildContent", (RenderFragment)RenderFooter);
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The validator must sit inside the EditForm's content to attach to its EditContext. The
        /// email group always renders, and the rest are added only for non-members.
        /// </summary>
        private void RenderBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenComponent<FormRow>(1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<FormGroup>(3);
                row.AddAttribute(4, "As", "Col");
                row.AddAttribute(5, "Md", "6");
                row.AddAttribute(6, "ChildContent", (RenderFragment)(group =>
                {
                    group.OpenComponent<FormInput>(7);
                    group.AddAttribute(8, "Label", "Email");
                    group.AddAttribute(9, "ReadOnly", EmailFieldReadOnly);
                    // Blur, not each keystroke, triggers the membership lookup; because the
                    // callback targets this component, it re-renders after the awaited check, so a
                    // change in IsMember shows or hides the extra fields.
                    group.AddAttribute(10, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleEmailChange));
                    group.AddAttribute(11, "Value", FormData.email);
                    group.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => FormData.email = value));
                    // Gives the input and the ValidationMessage below the same field identity, so
                    // email validation errors show beside this input.
                    group.AddAttribute(13, "ValueExpression", (Expression<Func<string>>)(() => FormData.email));
                    group.CloseComponent();

                    group.OpenComponent<ValidationMessage<string>>(14);
                    group.AddAttribute(15, "For", (Expression<Func<string>>)(() => FormData.email));
                    group.CloseComponent();
                }));
                row.CloseComponent();

                // For a member, these fields and the Submit button are left out entirely, so their
                // values are neither shown nor validated on screen.
                if (!IsMember)
                {
                    RenderField<FormInput>(row, "Phone", "tel", FormData.phone, value => FormData.phone = value, () => FormData.phone);
                    RenderField<FormInput>(row, "First Name", "text", FormData.firstName, value => FormData.firstName = value, () => FormData.firstName);
                    RenderField<FormInput>(row, "Last Name", "text", FormData.lastName, value => FormData.lastName = value, () => FormData.lastName);
                    RenderField<FormInput>(row, "Password", "password", FormData.password, value => FormData.password = value, () => FormData.password);
                    RenderField<FormInput>(row, "Confirm Password", "password", FormData.passwordConfirmation, value => FormData.passwordConfirmation = value, () => FormData.passwordConfirmation);
                    RenderField<FormSelect>(row, "Country", null, FormData.countryCode, value => FormData.countryCode = value, () => FormData.countryCode, RenderCountryOptions);
                    RenderField<FormInput>(row, "Referral", "text", FormData.referral, value => FormData.referral = value, () => FormData.referral);
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shared builder for one labelled field plus its validation message in a half-width
        /// column; the same field expression ties the input's value binding to its
        /// ValidationMessage.
        /// </summary>
        private void RenderField<TInput>(RenderTreeBuilder builder, string label, string type, string value, Action<string> setValue, Expression<Func<string>> field, RenderFragment options = null)
            where TInput : IComponent
        {
            builder.OpenComponent<FormGroup>(0);
            builder.AddAttribute(1, "As", "Col");
            builder.AddAttribute(2, "Md", "6");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<TInput>(4);
                group.AddAttribute(5, "Label", label);
                // A null type, as passed for the Country select, leaves the component's Type at
                // its default.
                if (type != null)
                {
                    group.AddAttribute(6, "Type", type);
                }
                group.AddAttribute(7, "Value", value);
                group.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                group.AddAttribute(9, "ValueExpression", field);
                // Only the select passes options, which become its ChildContent.
                if (options != null)
                {
                    group.AddAttribute(10, "ChildContent", options);
                }
                group.CloseComponent();

                group.OpenComponent<ValidationMessage<string>>(11);
                group.AddAttribute(12, "For", field);
                group.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The first option has an empty value, so countryCode stays empty until a real country is
        /// picked.
        /// </summary>
        private void RenderCountryOptions(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<option value>Select...</option>");
            builder.AddMarkupContent(1, "<option value=\"US\">United States</option>");
            builder.AddMarkupContent(2, "<option value=\"CA\">Canada</option>");
        }

        /// <summary>
        /// IsMember decides which of the two buttons appears; the required-fields note is always
        /// shown.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<small>* Required fields</small>");

            if (!IsMember)
            {
                builder.OpenComponent<Button>(1);
                builder.AddAttribute(2, "Type", "submit");
                builder.AddAttribute(3, "Variant", Variants.Primary);
                builder.AddAttribute(4, "Size", Sizes.Large);
                builder.AddAttribute(5, "Class", "ml-auto");
                builder.AddAttribute(6, "Round", true);
                builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
                {
                    // While the create request is pending, the spinner replaces the label, and the
                    // return skips the Submit text.
                    if (CreateAccountRequestPending)
                    {
                        content.OpenComponent<Loading>(8);
                        content.AddAttribute(9, "Size", Sizes.Small);
                        content.CloseComponent();
                        return;
                    }

                    content.AddMarkupContent(10, "<span>Submit</span>");
                }));
                builder.CloseComponent();
            }

            if (IsMember)
            {
                builder.OpenComponent<Button>(11);
                builder.AddAttribute(12, "OnClick", EventCallback.Factory.Create(this, HandleLoginClick));
                builder.AddAttribute(13, "Variant", Variants.Primary);
                builder.AddAttribute(14, "Size", Sizes.Large);
                builder.AddAttribute(15, "Class", "ml-auto");
                builder.AddAttribute(16, "Round", true);
                builder.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddContent(18, "Login")));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Users who are not on a trial are sent to their default route, since this page only
        /// converts trial users.
        /// </summary>
        protected override void OnInitialized()
        {
            if (!UserState.isTrialUser)
            {
                Navigation.NavigateTo(UserState.defaultRoute);
            }
        }

        /// <summary>
        /// The fetch runs after the first render so the spinner is already visible; StateHasChanged
        /// is needed because finishing OnAfterRenderAsync does not re-render by itself.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                FetchingUserInfo = true;
                await PrepopulateForm();
                FetchingUserInfo = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Builds the auth login URL with the escaped email, and a returnUrl made of baseUri plus
        /// "existing-account", or for a non-RealStrengths user plus "existing-account/" and the
        /// trial GUID. For example, with baseUri B and GUID g, the returnUrl becomes B +
        /// "existing-account/g".
        /// </summary>
        private string GetSignInUrl(string email, string baseUri, string trialUserGuid, bool paramHasRealStrengths)
        {
            string loginUri = $"{AppState.JalbetiaAuthUri}/login?email={Uri.EscapeDataString(email)}&returnUrl={baseUri}";

            if (paramHasRealStrengths)
            {
                loginUri += "existing-account";
            }
            else
            {
                loginUri += "existing-account/" + trialUserGuid;
            }

            return loginUri;
        }

        /// <summary>
        /// Reads the trial GUID again from the cookie at click time and navigates without forcing a
        /// reload or replacing the history entry.
        /// </summary>
        private async Task HandleLoginClick()
        {
            var trialUserGuid = await CookieService.GetTrialUserGuid();
            var nextUri = GetSignInUrl(FormData.email, Navigation.BaseUri, trialUserGuid ,IsRealStrengthsUser);
            Navigation.NavigateTo(nextUri,false,false);
        }

        /// <summary>
        /// Called on email blur and at the end of PrepopulateForm. A blank email resets IsMember
        /// without calling the service, and it leaves IsRealStrengthsUser unchanged.
        /// </summary>
        public async Task HandleEmailChange()
        {
            if (FormData.email == null || FormData!.email!.Trim() == "")
            {
                IsMember = false;
                return;
            }

            try
            {
                // If the response is null, IsMember and IsRealStrengthsUser keep their previous
                // values. If the call throws, the email counts as a new user's, as a blank one does.
                var accountVerifyResponse = await AccountService.VerifyAccount(new AccountVerifyRequest { email = FormData.email });

                if (accountVerifyResponse != null)
                {
                    IsMember = accountVerifyResponse.isJalbetiaMember;
                    IsRealStrengthsUser = accountVerifyResponse.isRealStrengthsUser;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the user sees no error, only the full new-user form.
                Console.WriteLine(ex.Message);
                IsMember = false;
                IsRealStrengthsUser = false;
            }
           

        }

      
        /// <summary>
        /// Checks that the passwords match, then builds an AccountModel from FormData and the trial
        /// GUID and posts it; success leaves the page, while a failure or exception shows a timed
        /// error and keeps the form.
        /// </summary>
        private async Task HandleValidSubmit()
        {
            if (FormData.password != FormData.passwordConfirmation)
            {
                await Message.Error("Passwords do not match",3);
                return;
            }

            try
            {
                // Set inside the try so the finally clears it on every outcome, including the
                // early return after navigating.
                CreateAccountRequestPending = true;

                // If the cookie value is not a valid GUID, Guid.Parse throws here and the catch
                // shows the generic error instead of sending the request.
                var tempGuid = await CookieService.GetTrialUserGuid();

                var accountModel = new AccountModel
                {
                    email = FormData.email,
                    phone = FormData.phone,
                    firstName = FormData.firstName,
                    lastName = FormData.lastName,
                    password = FormData.password,
                    passwordConfirmation = FormData.passwordConfirmation,
                    referral = FormData.referral,
                    tempGuid = Guid.Parse(tempGuid)  ,
                    countryCode =  FormData.countryCode

                };

                var response = await AccountService.CreateAccount(accountModel);

                // On success, the trial cookies are cleared and the signed-in user's GUID becomes
                // the old trial GUID, so the assessment taken during the trial stays with the
                // account.
                if (response.IsSuccessStatusCode)
                {
                    await CookieService.ClearTrialGuids();
                    UserState.hasAssessment = true;
                    UserState.user = new UserInfo
                    {
                        UserGuid = Guid.Parse(tempGuid)
                    };
                    Navigation.NavigateTo("/results/assessment?showIntroVideo=1", false, false);
                    return;

                }

                // Any non-success status reaches this message, and the response body is not read.
                await Message.Error("Please try again with a different email address.",3);


            }
            catch (Exception)
            {
                await Message.Error(Constants.ErrorMessage,5);
            }
            finally
            {
                CreateAccountRequestPending = false;
            }
        }

        /// <summary>
        /// Fills FormData from the trial user's stored record. Any exception, including an
        /// unparsable cookie GUID, is reported with the generic error and leaves the form as it
        /// was.
        /// </summary>
        private async Task PrepopulateForm()
        {
            try
            {
                var trialUserGuid = await CookieService.GetTrialUserGuid();

                var userResponse = await AccountService.GetUserInfo(Guid.Parse(trialUserGuid));

                // With no record, the form stays empty and editable, and IsMember keeps its
                // default of false.
                if (userResponse == null)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(userResponse.email))
                {
                    EmailFieldReadOnly = true;

                    FormData.email = userResponse.email;
                }

                // Missing names become empty strings, so the inputs bind to "" rather than null.
                FormData.firstName = userResponse.firstName ?? "";
                FormData.lastName = userResponse.lastName ?? "";

                // Awaited so IsMember is already settled when OnAfterRenderAsync clears
                // FetchingUserInfo and re-renders.
                await HandleEmailChange();
            }
            catch (Exception)
            {
                await Message.Error(Constants.ErrorMessage,5);
            }
        }
    }
}
