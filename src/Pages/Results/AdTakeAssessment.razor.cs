/*
 * Banner for the results page that links, in the same tab, to the in-app /intro route with a
 * heading and a round primary Button inviting the visitor to take the assessment.
 */
using Jalbetia.UI.Components;
using Jalbetia.UI.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RealStrengths.Client.Pages.Results;

public class AdTakeAssessment : ComponentBase
{
	[Parameter] public bool Show { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Returning before any frame is added leaves nothing rendered, so the parent decides
		// visibility through Show alone.
		if (!Show)
		{
			return;
		}

		builder.OpenElement(0, "a");
		builder.AddAttribute(1, "href", "/intro");
		builder.AddAttribute(2, "data-no-print");
		builder.AddAttribute(3, "class", "rs-results-ad-container");
		builder.AddMarkupContent(4, "<h3 class=\"rs-results-ad-message\">Find out your REALStrengths today!</h3>\r\n\t\t");
		builder.OpenComponent<Button>(5);
		builder.AddAttribute(6, "Round", true);
		builder.AddAttribute(7, "Variant", Variants.Primary);
		builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, "Take free assessment")));
		builder.CloseComponent();
		builder.CloseElement();
	}
}
