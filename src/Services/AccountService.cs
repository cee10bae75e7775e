using RealStrengths.Models.AccountModels;
using System.Net.Http.Json;

namespace RealStrengths.Client.Services;

public class AccountService
{
	private readonly HttpClient Http;

	public AccountService(HttpClient httpClient)
	{
		Http = httpClient;
	}

	public async Task<AccountVerifyResponse> VerifyAccount(AccountVerifyRequest request)
	{
		var response = await Http.PostAsJsonAsync("api/account/verify", request);
		return await response.Content.ReadFromJsonAsync<AccountVerifyResponse>();
	}

	/// <summary>
	/// The raw response is returned so that the caller can check the status.
	/// </summary>
	public async Task<HttpResponseMessage> CreateAccount(AccountModel request)
	{
		return await Http.PostAsJsonAsync("api/account/create", request);
	}

	public async Task<UserInfoResponse> GetUserInfo(Guid userGuid)
	{
		return await Http.GetFromJsonAsync<UserInfoResponse>($"api/account/userInfo/{userGuid}");
	}
}

/// <summary>
/// Settings read at start-up; JalbetiaAuthUri is the sign-in service's address.
/// </summary>
public class AppState
{
	public string JalbetiaAuthUri { get; set; }
}
