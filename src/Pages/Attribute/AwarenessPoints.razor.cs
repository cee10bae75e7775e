/*
 * Blazor page that fetches the attribute named in the route through AttributeService on each
 * parameter set, keeps its awareness-point data in PageData and marks loading done.
 */
using RealStrengths.Client.Services;
using RealStrengths.Shared;
using Microsoft.AspNetCore.Components;

namespace RealStrengths.Client.Pages.Attribute
{
	[Route("/attribute/{AttributeName}/awareness-points")]
	public partial class AwarenessPoints: ComponentBase
	{
		[Inject] private AttributeService AttributeService { get; set; }

		/// <summary>
		/// Starts as an empty instance, so it is never null before the first fetch completes.
		/// </summary>
		AwarenessPointsData PageData = new AwarenessPointsData();

		[Parameter] public string AttributeName { get; set; }
		[Parameter, SupplyParameterFromQuery(Name = "id")] public string? UrlParamUserProfileGuid { get; set; }
		[Parameter, SupplyParameterFromQuery(Name = "profileTypeId")] public string? UrlParamUserProfileTypeId { get; set; }

		/// <summary>
		/// Once set true it is never reset here, so later reloads keep showing the previous data
		/// until replaced.
		/// </summary>
		bool DataLoaded = false;

        protected override async Task OnParametersSetAsync()
		{
			AttributeData AttrData = await AttributeService.GetAttributeData(AttributeName);
			// When no data comes back, PageData is emptied, and DataLoaded is still set.
			if (AttrData != null) { PageData = AttrData.AwarenessPointsData; }
			else { PageData = new AwarenessPointsData(); }
			DataLoaded = true;
		}
	}
}
