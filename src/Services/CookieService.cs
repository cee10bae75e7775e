/*
 * Reads, writes and removes the two trial guid cookies through the rsCookies JavaScript functions,
 * so every call is an async interop round trip. Only the user guid can be read back here; the
 * profile guid is only written or removed.
 */
using Microsoft.JSInterop;

namespace RealStrengths.Client.Services;

/// <summary>
/// The trial guids live in browser cookies, which the server also reads when the app starts.
/// </summary>
public class CookieService
{
	public const string TrialUserGuidCookie = "rs_trial_user_guid";
	public const string TrialUserProfileGuidCookie = "rs_trial_user_profile_guid";

	private readonly IJSRuntime JS;

	public CookieService(IJSRuntime jsRuntime)
	{
		JS = jsRuntime;
	}

	public async Task<string> GetTrialUserGuid()
	{
		return await JS.InvokeAsync<string>("rsCookies.get", TrialUserGuidCookie);
	}

	public async Task SetTrialUserGuid(Guid? userGuid)
	{
		// A null guid is sent as a null value.
		await JS.InvokeVoidAsync("rsCookies.set", TrialUserGuidCookie, userGuid?.ToString());
	}

	public async Task SetTrialUserProfileGuid(Guid? userProfileGuid)
	{
		await JS.InvokeVoidAsync("rsCookies.set", TrialUserProfileGuidCookie, userProfileGuid?.ToString());
	}

	public async Task ClearTrialGuids()
	{
		await JS.InvokeVoidAsync("rsCookies.remove", TrialUserGuidCookie);
		await JS.InvokeVoidAsync("rsCookies.remove", TrialUserProfileGuidCookie);
	}
}
