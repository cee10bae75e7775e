/*
 * Shows the questionnaire start page under two routes and sends unauthenticated users, or users
 * who have already started, to their default route.
 */
using Jalbetia.UI.Shared;
using Microsoft.AspNetCore.Components;
using RealStrengths.Client.Shared;
using RealStrengths.Client.Services;

namespace RealStrengths.Client.Pages.Questionnaire
{
	[Layout(typeof(PublicLayout))]
	[Route("/questionnaire-start")]
	[Route("/assessment-start")]

	public partial class QuestionnaireStartPage : ComponentBase
	{
		[Inject]
		NavigationManager Navigation { get; set; }

		[Inject]
		UserState UserState { get; set; }

		protected void HandleStartClick()
		{
			// Must be set before navigating, because the questionnaire page sends users who have
			// not started and are not trial users back here.
			UserState.hasStartedQuestionnaire = true;
			Navigation.NavigateTo("/questionnaire");
		}

		protected override void OnInitialized() 
		{
			if(!UserState.authenticated || UserState.hasStartedQuestionnaire)
			{
				Navigation.NavigateTo(UserState.defaultRoute);
			}
		}
	}
}
