/*
 * Calls the results API through an injected HttpClient to fetch assessment and profile view
 * models, upload a PDF request and dismiss user messages. Each fetch overwrites a private copy of
 * the last result it received. ResultsState is a plain holder for what a results page knows about
 * the profile it shows: whose it is, its type and its attributes.
 */
using RealStrengths.Models;
using RealStrengths.Models.ResultsModels;
using System.Net.Http.Json;


namespace RealStrengths.Client.Services;

public class ResultsService
{
	private readonly HttpClient Http;

	private AssessmentViewModel UserAssessmentData { get; set; }
	private ProfileViewModel UserProfileData { get; set; }

	public ResultsService(HttpClient httpClient)
	{
		Http = httpClient;
	}

	public async Task<string> UploadPdfToBlobStorage(UploadPdfToBlobStorageRequest request)
	{
		var response = await Http.PostAsJsonAsync("api/results/assessment/pdf", request);
		return await response.Content.ReadAsStringAsync();
	}

	public async Task<AssessmentViewModel> GetAssessmentResults(Guid? userProfileGuid)
	{
		// A null Guid interpolates as an empty string, so the request goes to a URL ending in a
		// slash.
		UserAssessmentData = await Http.GetFromJsonAsync<AssessmentViewModel>($"api/results/assessment/{userProfileGuid}");
		return UserAssessmentData;
	}

	public async Task<ProfileViewModel> GetProfileResults(string id)
	{
		UserProfileData = await Http.GetFromJsonAsync<ProfileViewModel>($"api/results/profile/{id}");
		return UserProfileData;
	}

	public async Task<UserMessageModel> DismissUserMessage(UserMessageModel userMessage)
	{
		var response = await Http.PostAsJsonAsync("api/user/dismissUserMessage", userMessage);
		return await response.Content.ReadFromJsonAsync<UserMessageModel>();
	}
}

public class ResultsState
{
	/// <summary>
	/// A new instance counts as not yet loaded and as showing the user's own profile.
	/// </summary>
	public bool Initialized { get; set; } = false;
	public bool IsMyProfile { get; set; } = true;
	public string? NameOnProfile { get; set; }
	public int? ProfileTypeId { get; set; }
	public Guid? UserProfileGuid { get; set; }
	public List<UserAssessmentAttributeModel> Attributes { get; set; }
}
