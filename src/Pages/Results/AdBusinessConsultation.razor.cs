/*
 * Hand-built render tree for a results-page banner: an anchor that opens an external consultation
 * page in a new tab, holding a heading and a round primary Button.
 */
using Jalbetia.UI.Components;
using Jalbetia.UI.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RealStrengths.Client.Pages.Results;

public class AdBusinessConsultation : ComponentBase
{
	[Parameter] public bool Show { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// When Show is false nothing is emitted at all, so the parent controls visibility through
		// this one parameter.
		if (!Show)
		{
			return;
		}

		builder.OpenElement(0, "a");
		builder.AddAttribute(1, "href", "https://coaching.example/coaching/business-consultation/?utm_source=realstrengths&utm_medium=referral&utm_campaign=rs-assessment");
		builder.AddAttribute(2, "target", "_blank");
		builder.AddAttribute(3, "data-no-print");
		builder.AddAttribute(4, "class", "rs-results-ad-container");
		builder.AddMarkupContent(5, "<h3 class=\"rs-results-ad-message\">Master your strengths with a business&nbsp;coach</h3>\r\n\t\t");
		builder.OpenComponent<Button>(6);
		builder.AddAttribute(7, "Round", true);
		builder.AddAttribute(8, "Variant", Variants.Primary);
		// The Button's label is passed as a RenderFragment lambda, and its sequence number belongs
		// to the nested builder that lambda receives.
		builder.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddContent(10, "Free Consultation")));
		builder.CloseComponent();
		builder.CloseElement();
	}
}
