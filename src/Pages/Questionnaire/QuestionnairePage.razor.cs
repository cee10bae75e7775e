/*
 * Runs the questionnaire one scenario at a time. After the first render it checks UserState and
 * either redirects the user or loads their scenarios from QuestionnaireService, starting at the
 * first scenario or resuming at the server's current one. Answer changes write both scores onto
 * the scenario object in the loaded list. Next posts that answer, then either moves to the
 * following scenario or, after the last one, marks the questionnaire complete and opens the
 * recorder page. A failed load or post sets errorMessageVisible instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalbetia.UI.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using RealStrengths.Client.Services;
using RealStrengths.Client.Shared;
using RealStrengths.Models.QuestionnaireModels;

namespace RealStrengths.Client.Pages.Questionnaire
{
	[Route("/questionnaire")]
	public partial class QuestionnairePage : ComponentBase
	{
		[Inject]
		private UserState UserState { get; set; }

		[Inject]
		private CookieService CookieService { get; set; }

		[Inject]
		private QuestionnaireService QuestionnaireService { get; set; }

		[Inject]
		private NavigationManager Navigation { get; set; }

		private ElementReference refContent;
		private ElementReference refSubmitButton;
		/// <summary>
		/// Starts true so the page reads as loading until GetDataAndSetState finishes, whether it
		/// succeeds or fails.
		/// </summary>
		private bool fetchingQuestionnaireData = true;
		private GetScenariosResponseModel questionnaireData;
		private ScenarioModel currentScenario;
		private double progress;
		private bool errorMessageVisible = false;

		protected override async Task OnAfterRenderAsync(bool firstRender) 
		{
			// Checks and loading run once, after the first render; later renders do nothing here.
			if (firstRender)
			{
				// Users with no profile id, or who have already finished, go to their default
				// route before any data is fetched; trial users then skip the start page.
				if (!UserState.userProfileGuid.HasValue || UserState.hasCompletedQuestionnaire)
				{
					Navigation.NavigateTo(UserState.defaultRoute);
					return;
				}
				else if (!UserState.hasStartedQuestionnaire && !UserState.isTrialUser)
				{
					Navigation.NavigateTo("/questionnaire-start");
					return;
				}

				await GetDataAndSetState();
			}
		}

		private int getCurrentIndex(List<ScenarioModel> scenarios, ScenarioModel currentScenario) =>
			scenarios.FindIndex(item => item.profileScenarioID == currentScenario?.profileScenarioID);

		/// <summary>
		/// Gives the whole-number percentage of scenarios before the current one, e.g. index 3 of
		/// 10 gives floor(3 / 10 * 100) = 30; a missing list or scenario gives 0.
		/// </summary>
		private double calculateProgress(List<ScenarioModel> scenarios, ScenarioModel currentScenario)
		{
			if (scenarios == null || currentScenario == null)
			{ return 0; }

			var total = scenarios.Count;
			var currentIndex = scenarios.FindIndex(d => d.profileScenarioID == currentScenario?.profileScenarioID);
			return Math.Floor((double)currentIndex / total * 100);
		}

		/// <summary>
		/// Unanswered means both scores are null or zero; a null scenario returns false, so Next
		/// stays enabled then.
		/// </summary>
		private bool noAnswers(ScenarioModel currentScenario)
		{
			if (currentScenario == null)
			{ return false; }

			return (currentScenario?.userAnswerLeftScore == null || currentScenario?.userAnswerLeftScore == 0) && 
				(currentScenario?.userAnswerRightScore == null || currentScenario?.userAnswerRightScore == 0);
		}

		private bool atLastScenario(List<ScenarioModel> scenarios, ScenarioModel currentScenario)
		{
			if (scenarios == null)
			{ return false; }

			return scenarios[^1]?.profileScenarioID == currentScenario?.profileScenarioID;
		}

		private bool nextDisabled(ScenarioModel currentScenario) 
		{
			if(noAnswers(currentScenario))
				return true;

			return false;
		}

		private async Task handleChange(int? profileScenarioID, int? decisionLeft, int? decisionRight)
		{
			// The loaded list holds the same object as currentScenario, so nextDisabled sees the
			// new scores.
			var matchingScenario = questionnaireData?.scenarios.Find(s => s.profileScenarioID == profileScenarioID);

			if (matchingScenario != null)
			{
				matchingScenario.userAnswerLeftScore = decisionLeft;
				matchingScenario.userAnswerRightScore = decisionRight;
			}

			await Task.Delay(100);

			await refSubmitButton.FocusAsync();
		}

		private async Task handleNextClick(List<ScenarioModel> paramScenarios, ScenarioModel paramCurrentScenario)
		{
			var payload = new PostScenarioAnswerModel
			{
				profileScenarioID = paramCurrentScenario?.profileScenarioID,
				profileDefID = paramCurrentScenario?.profileDefID,
				userAnswerLeftScore = paramCurrentScenario?.userAnswerLeftScore,
				userAnswerRightScore = paramCurrentScenario?.userAnswerRightScore,
				userProfileID = paramCurrentScenario?.userProfileID,
				isLastAnswer = atLastScenario(paramScenarios, paramCurrentScenario)
			};

			try
			{
				await QuestionnaireService.PostAnswer(payload);
			}
			catch (System.Exception)
			{
				// On failure the current scenario stays shown and UserState is unchanged.
				errorMessageVisible = true;
				return;
			}

			// Marking the user finished makes this page redirect them away if they come back to
			// it.
			if (atLastScenario(paramScenarios, paramCurrentScenario))
			{
				UserState.hasCompletedQuestionnaire = true;
				UserState.hasAssessment = true;
				Navigation.NavigateTo("/recorder");
			}
			else 
			{
				// Advances by list position, e.g. from index 4 of 10 to index 5, which gives
				// progress 50.
				var currentIndex = getCurrentIndex(paramScenarios, paramCurrentScenario);

				currentScenario = paramScenarios[currentIndex + 1];
				progress = calculateProgress(paramScenarios, currentScenario);

				StateHasChanged();
			}
		}

		private async Task GetDataAndSetState() 
		{
			fetchingQuestionnaireData = true;

			try
			{
				var response = await QuestionnaireService.GetQuestionnaireData(UserState.userProfileGuid.ToString());

				questionnaireData = response;

				// If no scenario matches currentScenarioId, currentScenario stays null and
				// progress is 0.
				if (questionnaireData?.questionnaireStarted == false)
				{
					// show first question if not started
					currentScenario = questionnaireData?.scenarios[0];
				}
				else
				{
					// show default question
					var matchingScenario = questionnaireData?.scenarios.Find(item => item.profileScenarioID == questionnaireData?.currentScenarioId);
					currentScenario = matchingScenario;
				}

				fetchingQuestionnaireData = false;
				progress = calculateProgress(questionnaireData?.scenarios, currentScenario);
				// OnAfterRenderAsync does not re-render by itself, so the new state is pushed here
				// and in the catch.
				StateHasChanged();
			}
			catch (Exception e)
			{
				fetchingQuestionnaireData = false;
				errorMessageVisible = true;
				StateHasChanged();
				Console.WriteLine(e);
			}
		}
	}
}
