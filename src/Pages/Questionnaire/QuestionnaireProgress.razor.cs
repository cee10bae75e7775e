/*
 * Takes the completed percentage as a parameter; remaining returns 100 minus it.
 */
using Microsoft.AspNetCore.Components;

namespace RealStrengths.Client.Pages.Questionnaire
{
		public partial class QuestionnaireProgress : ComponentBase
		{
				[Parameter] public double now { get; set; }

				public double remaining(double nowValue) => 100 - now;
		}
}
