/*
 * Renders one radio-style choice for the questionnaire. It is a div with ARIA radio semantics
 * whose classes, label and checked state come from the parent. Inside is a fill div holding a
 * light check icon, and clicks are handed to the parent's onClick action.
 */
using System;
using Jalbetia.UI.Components.Icons;
using Jalbetia.UI.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RealStrengths.Client.Pages.Questionnaire
{
	public class QuestionnaireOption : ComponentBase
	{
		[Parameter]
		public bool isChecked { get; set; }

		[Parameter]
		public string? classNameSize { get; set; }

		[Parameter]
		public string? classNameDecision { get; set; }

		[Parameter]
		public string? ariaLabel { get; set; }

		[Parameter]
		public Action onClick { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			// A null size or decision class joins as an empty string, which leaves extra spaces in
			// the class list but raises no error.
			builder.AddAttribute(1, "class", "rs-questionnaire-option " + classNameSize + " " + classNameDecision);
			builder.AddAttribute(2, "role", "radio");
			builder.AddAttribute(3, "aria-label", ariaLabel);
			builder.AddAttribute(4, "aria-checked", isChecked ? "true" : "false");
			// Only the checked option gets tabIndex 0, so keyboard tabbing lands on the selected
			// choice; the unchecked options get -1 and are skipped.
			builder.AddAttribute(5, "tabIndex", isChecked ? "0" : "-1");
			builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));

			builder.OpenElement(7, "div");
			builder.AddAttribute(8, "class", "rs-questionnaire-option-fill");
			builder.OpenComponent<IconCheck>(9);
			builder.AddAttribute(10, "Variant", Variants.Light);
			builder.AddAttribute(11, "Class", "rs-questionnaire-option-icon");
			builder.CloseComponent();
			builder.CloseElement();

			builder.CloseElement();
		}
	}
}
