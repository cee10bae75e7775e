/*
 * Root page with no markup of its own that immediately navigates to whatever default route
 * UserState holds.
 */
using Microsoft.AspNetCore.Components;
using RealStrengths.Client.Services;
using RealStrengths.Client.Shared;

namespace RealStrengths.Client.Pages;
[Route("/")]
[Layout(typeof(MainLayout))]
public class Index : ComponentBase
{
	[Inject] NavigationManager Navigation { get; set; }
	[Inject] UserState UserState { get; set; }

	protected override async Task OnInitializedAsync()
	{
		Navigation.NavigateTo(UserState.defaultRoute);
	}
}
