/*
 * Posts invite and results email requests as JSON to the email API through an injected HttpClient,
 * and returns the raw response so callers can check whether the send succeeded.
 */
using RealStrengths.Models.SendEmailModels;
using System.Net.Http.Json;

namespace RealStrengths.Client.Services
{
	public class SendEmailsService
	{
		private readonly HttpClient Http;

		public SendEmailsService(HttpClient httpClient)
		{
			Http = httpClient;
		}

		public async Task<HttpResponseMessage> SendInviteEmail(SendEmailClientRequestModel request)
		{
			return await Http.PostAsJsonAsync("api/sendEmail/invite", request);
		}

		public async Task<HttpResponseMessage> SendResultsEmail(SendEmailClientRequestModel request)
		{
			return await Http.PostAsJsonAsync("api/sendEmail/results", request);
		}
	}
}
