/*
 * Typed wrapper over an injected HttpClient for the questionnaire API, with one GET for scenario
 * data and JSON POSTs for answers, public questionnaire creation, and skipped or failed video
 * recordings.
 */
using RealStrengths.Models.QuestionnaireModels;
using System.Net.Http.Json;

namespace RealStrengths.Client.Services;

public class QuestionnaireService
{
	private readonly HttpClient Http;

	public QuestionnaireService(HttpClient httpClient)
	{
		Http = httpClient;
	}

	public async Task<GetScenariosResponseModel?> GetQuestionnaireData(string userProfileGuid)
	{
		// GetFromJsonAsync throws an HttpRequestException when the status code is not a success.
		return await Http.GetFromJsonAsync<GetScenariosResponseModel>($"api/questionnaire/scenarios/{userProfileGuid}");
	}

	public async Task PostAnswer(PostScenarioAnswerModel request)
	{
		await Http.PostAsJsonAsync("api/questionnaire/scenarioAnswer", request);
	}
	/// <summary>
	/// Unlike the other posts here, this returns the raw response so the caller can inspect the
	/// status and body.
	/// </summary>
	public async Task<HttpResponseMessage> CreatePublicQuestionnaire(PublicQuestionnaireRequestModel request)
	{
		return await Http.PostAsJsonAsync("api/questionnaire/createPublicQuestionnaire", request);
	}
	public async Task PostVideoRecordingSkipped(PostVideoRecordingSkipModel request)
	{
		await Http.PostAsJsonAsync("api/questionnaire/videoRecordingSkipped", request);
	}
	public async Task PostVideoRecordingError(PostVideoRecordingErrorModel request)
	{
		await Http.PostAsJsonAsync("api/questionnaire/videoRecordingError", request);
	}
}
