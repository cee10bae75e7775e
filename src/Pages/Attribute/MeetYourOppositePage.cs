/*
 * Renders the page that sets one attribute beside its opposite. The route supplies the attribute's
 * name, and the optional id and profileTypeId query values come along with it. Each time
 * parameters are set, the attribute's data is fetched from AttributeService into the opposite
 * name, the category and a MeetYourOppositeData object, and every render method reads only these
 * fields. BuildRenderTree wraps the page in AttrPage and passes RenderMain as its child content.
 * RenderMain then lays out seven AttrSection blocks, each filled by one private render method.
 * RenderSection, RenderList and RenderScenario each take a starting sequence number and use a
 * fixed run of numbers after it, which the caller must leave free.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using RealStrengths.Client.Pages.Attribute.Shared;
using RealStrengths.Client.Services;
using RealStrengths.Shared;

namespace RealStrengths.Client.Pages.Attribute
{
	/// <summary>
	/// The route segment fills AttributeName. The two query values are not read here and are only
	/// forwarded to AttrPage as they are.
	/// </summary>
	[Route("/attribute/{AttributeName}/your-opposite")]
	public class MeetYourOppositePage : ComponentBase
	{
		[Inject] private AttributeService AttributeService { get; set; }

		[Parameter]
		public string AttributeName { get; set; }

		/// <summary>
		/// Holds the id query value, which is null when the URL has none.
		/// </summary>
		[Parameter]
		[SupplyParameterFromQuery(Name = "id")]
		public string UrlParamUserProfileGuid { get; set; }

		[Parameter]
		[SupplyParameterFromQuery(Name = "profileTypeId")]
		public string UrlParamUserProfileTypeId { get; set; }

		/// <summary>
		/// Starts false and is set true once the first load completes. Nothing sets it back, so
		/// later parameter changes don't report loading to AttrPage again.
		/// </summary>
		bool DataLoaded;
		/// <summary>
		/// Starts as an empty object so the render Blazor runs while OnParametersSetAsync is still
		/// awaiting can read its properties.
		/// </summary>
		MeetYourOppositeData PageData = new();
		string AttributeCategory { get; set; }
		string AttributeOpposite { get; set; }

		/// <summary>
		/// Runs on the first render and again whenever route or query parameters change, such as
		/// moving from one attribute to another on this page, so the fields always follow
		/// AttributeName.
		/// </summary>
		protected override async Task OnParametersSetAsync()
		{
			var attributeData = await AttributeService.GetAttributeData(AttributeName);
			// When no data comes back, all three fields are cleared rather than left alone, so the
			// page doesn't keep showing the previous attribute's opposite.
			if (attributeData != null)
			{
				AttributeOpposite = attributeData.AttributeOpposite;
				AttributeCategory = attributeData.AttributeCategory;
				PageData = attributeData.MeetYourOppositeData;
			}
			else
			{
				AttributeOpposite = null;
				AttributeCategory = null;
				PageData = new();
			}
			DataLoaded = true;
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Sets --primary-color on the rs-attr-your-opposite-page class, which RenderMain puts
			// on its main element, so colors inside the page follow the current attribute.
			builder.OpenElement(0, "style");
			builder.AddMarkupContent(1, "\r\n\t.rs-attr-your-opposite-page {\r\n\t\t--primary-color: ");
			builder.AddContent(2, Utils.GetAttributeColor(AttributeName));
			builder.AddMarkupContent(3, ";\r\n\t}\r\n");
			builder.CloseElement();
			builder.AddMarkupContent(4, "\r\n\r\n");

			// RenderMain is handed to AttrPage as ChildContent rather than rendered here, so the
			// body appears inside whatever AttrPage builds around it.
			builder.OpenComponent<AttrPage>(5);
			builder.AddAttribute(6, "Attribute", AttributeName);
			builder.AddAttribute(7, "DataLoaded", DataLoaded);
			builder.AddAttribute(8, "UrlParamUserProfileGuid", UrlParamUserProfileGuid);
			builder.AddAttribute(9, "UrlParamUserProfileTypeId", UrlParamUserProfileTypeId);
			builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderMain);
			builder.CloseComponent();
		}

		private void RenderMain(RenderTreeBuilder builder)
		{
			// Sequence numbers continue from BuildRenderTree and rise in jumps that leave room for
			// each helper's run. RenderSection at 17 uses 17 to 19, and the next markup takes 22.
			builder.OpenElement(11, "main");
			builder.AddAttribute(12, "class", "rs-attr-your-opposite-page");

			builder.OpenComponent<AttrPageTitle>(13);
			builder.AddAttribute(14, "ChildContent", (RenderFragment)(title => title.AddContent(15, "Who's your opposite? Take a look!")));
			builder.CloseComponent();
			builder.AddMarkupContent(16, "\r\n\r\n\t\t");

			RenderSection(builder, 17, null, RenderOppositeVideo);
			builder.AddMarkupContent(22, "\r\n\r\n\t\t");

			RenderSection(builder, 23, null, RenderKeyTheme);
			builder.AddMarkupContent(45, "\r\n\r\n\t\t");

			RenderSection(builder, 46, null, RenderOppositeOverview);
			builder.AddMarkupContent(60, "\r\n\r\n\t\t");

			RenderSection(builder, 61, null, RenderTipsWorkingWithOpposite);
			builder.AddMarkupContent(69, "\r\n\r\n\t\t");

			// Only this section and the next get a Class. For the others a null class makes
			// RenderSection leave out the attribute and its number.
			RenderSection(builder, 70, "rs-attr-section-meet-opposite-tips-traps", RenderTipsAndTraps);
			builder.AddMarkupContent(134, "\r\n\r\n\t\t");

			RenderSection(builder, 135, "rs-attr-section-meet-opposite-see-it-in-action", RenderSeeItInAction);
			builder.AddMarkupContent(156, "\r\n\r\n\t\t");

			RenderSection(builder, 157, null, RenderClosing);

			builder.CloseElement();
		}

		/// <summary>
		/// Uses sequence for the component, sequence + 1 for Class and sequence + 2 for
		/// ChildContent. For 70 that is 70, 71 and 72. When cssClass is null, 71 goes unused, and
		/// gaps in sequence numbers are allowed.
		/// </summary>
		private static void RenderSection(RenderTreeBuilder builder, int sequence, string cssClass, RenderFragment content)
		{
			builder.OpenComponent<AttrSection>(sequence);
			if (cssClass != null)
			{
				builder.AddAttribute(sequence + 1, "Class", cssClass);
			}
			builder.AddAttribute(sequence + 2, "ChildContent", content);
			builder.CloseComponent();
		}

		/// <summary>
		/// Uses three numbers: the ul at sequence, each li at sequence + 1 and its text at sequence
		/// + 2. Every item reuses the same two numbers, as repeated output in a loop does. Items
		/// must not be null, and an empty sequence renders an empty ul.
		/// </summary>
		private static void RenderList(RenderTreeBuilder builder, int sequence, IEnumerable<string> items)
		{
			builder.OpenElement(sequence, "ul");
			foreach (var item in items)
			{
				builder.OpenElement(sequence + 1, "li");
				builder.AddContent(sequence + 2, item);
				builder.CloseElement();
			}
			builder.CloseElement();
		}

		/// <summary>
		/// Numbering restarts at 0 in each section fragment, because a fragment's frames are diffed
		/// inside the component that renders it, not next to RenderMain's.
		/// </summary>
		private void RenderOppositeVideo(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Jalbetia.UI.Components.Video>(0);
			builder.AddAttribute(1, "Src", PageData.OppositeVideoUrl);
			builder.AddAttribute(2, "Class", "rs-media-rounded");
			builder.CloseComponent();
		}

		/// <summary>
		/// Builds a Row of two Columns: the key-theme heading at Sm 9 and the opposite's icon at Sm
		/// 3. The nested lambdas read PageData when they run, so they show the data current at
		/// render time.
		/// </summary>
		private void RenderKeyTheme(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Jalbetia.UI.Components.Row>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(row =>
			{
				row.OpenComponent<Jalbetia.UI.Components.Column>(2);
				row.AddAttribute(3, "Sm", "9");
				row.AddAttribute(4, "Class", "flex align-items-center");
				row.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
				{
					column.OpenElement(6, "h2");
					column.AddContent(7, "The key theme of this strength is ");
					column.OpenElement(8, "strong");
					column.AddContent(9, PageData.OppositeKeyTheme);
					column.CloseElement();
					column.AddContent(10, ".");
					column.CloseElement();
				}));
				row.CloseComponent();
				row.AddMarkupContent(11, "\r\n\t\t\t\t");

				row.OpenComponent<Jalbetia.UI.Components.Column>(12);
				row.AddAttribute(13, "Hide", "sm");
				row.AddAttribute(14, "Sm", "3");
				row.AddAttribute(15, "ChildContent", (RenderFragment)(column =>
				{
					column.OpenElement(16, "img");
					column.AddAttribute(17, "src", PageData.OppositeIconUrl);
					column.AddAttribute(18, "width", "140");
					column.AddAttribute(19, "alt", "Opposite icon");
					column.CloseElement();
				}));
				row.CloseComponent();
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// Both the heading and the check list take AttributeOpposite, which is null when no
		/// attribute data was found.
		/// </summary>
		private void RenderOppositeOverview(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "h2");
			builder.AddAttribute(1, "class", "mb-4");
			builder.AddContent(2, Utils.RenderWordWithAOrAn(AttributeOpposite, true));
			builder.AddContent(3, " is:");
			builder.CloseElement();
			builder.AddMarkupContent(4, "\r\n\t\t\t");

			builder.OpenComponent<AttrCheckList>(5);
			builder.AddAttribute(6, "Attribute", AttributeOpposite);
			builder.AddAttribute(7, "MultiColumn", false);
			builder.AddAttribute(8, "ChildContent", (RenderFragment)(list =>
			{
				// Every item gets an AttrCheckListItem at sequence 9. Each lambda captures its own
				// item, since a foreach variable is fresh on each iteration.
				foreach (var item in PageData.OppositeOverviewList)
				{
					list.OpenComponent<AttrCheckListItem>(9);
					list.AddAttribute(10, "ChildContent", (RenderFragment)(entry => entry.AddContent(11, item)));
					list.CloseComponent();
				}
			}));
			builder.CloseComponent();
		}

		private void RenderTipsWorkingWithOpposite(RenderTreeBuilder builder)
		{
			builder.OpenComponent<AttrSectionTitle>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Tips for working with your opposite")));
			builder.CloseComponent();
			builder.AddMarkupContent(3, "\r\n\t\t\t");

			builder.OpenElement(4, "p");
			builder.AddContent(5, PageData.TipsWorkingWithOpposite);
			builder.CloseElement();
		}

		/// <summary>
		/// Builds two sibling div groups. The first holds the icon, heading and three lists and
		/// closes after the third list. The second holds the traps icon, fixed intro text and two
		/// scenarios.
		/// </summary>
		private void RenderTipsAndTraps(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "rs-attr-section-meet-opposite-tips-traps-group");

			builder.OpenComponent<Icons.IconHowDoIWorkWith>(2);
			builder.AddAttribute(3, "Color", Utils.GetAttributeColor(AttributeName));
			builder.CloseComponent();
			builder.AddMarkupContent(4, "\r\n\t\t\t\t");

			builder.OpenElement(5, "h2");
			builder.AddContent(6, "I'm ");
			builder.AddContent(7, Utils.RenderWordWithAOrAn(AttributeName, false));
			builder.AddContent(8, ". How do I work with ");
			builder.AddContent(9, Utils.RenderWordWithAOrAn(AttributeOpposite, false));
			// The character after the question mark is a narrow no-break space, added as markup.
			builder.AddMarkupContent(10, "?\u202F");
			builder.CloseElement();
			builder.AddMarkupContent(11, "\r\n\t\t\t\t");

			builder.OpenElement(12, "h5");
			builder.OpenElement(13, "strong");
			builder.AddAttribute(14, "class", "rs-attr-text-primary");
			builder.AddContent(15, "Know yourself \u2013 ");
			// The null check keeps ToTitleCase from receiving a null name. The opposite below is
			// shown as stored, without title casing.
			builder.AddContent(16, AttributeName == null ? null : Utils.ToTitleCase(AttributeName));
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(17, "\r\n\t\t\t\t");

			// RenderList takes 18 to 20 here, and later 28 to 30 and 33 to 35, which is why the
			// following numbers are 21, 31 and 36.
			RenderList(builder, 18, PageData.KnowYourselfList);
			builder.AddMarkupContent(21, "\r\n\t\t\t\t<br>\r\n\t\t\t\t");

			builder.OpenElement(22, "h5");
			builder.OpenElement(23, "strong");
			builder.AddAttribute(24, "class", "rs-attr-text-primary");
			builder.AddContent(25, "Know your opposite \u2013 ");
			builder.AddContent(26, AttributeOpposite);
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(27, "\r\n\t\t\t\t");

			RenderList(builder, 28, PageData.KnowOppositeList);
			builder.AddMarkupContent(31, "\r\n\t\t\t\t<br>\r\n\t\t\t\t");

			builder.AddMarkupContent(32, "<h5><strong class=\"rs-attr-text-primary\">Tips for working well together</strong></h5>\r\n\t\t\t\t");
			RenderList(builder, 33, PageData.TipsWorkingWellTogether);
			builder.CloseElement();
			builder.AddMarkupContent(36, "\r\n\t\t\t");

			builder.OpenElement(37, "div");
			builder.AddAttribute(38, "class", "rs-attr-section-meet-opposite-tips-traps-group");

			builder.OpenComponent<Icons.IconTrapsToAvoid>(39);
			builder.AddAttribute(40, "Color", Utils.GetAttributeColor(AttributeName));
			builder.CloseComponent();
			builder.AddMarkupContent(41, "\r\n\t\t\t\t");

			builder.AddMarkupContent(42, "<h2>Traps to avoid</h2>\r\n\t\t\t\t");
			builder.AddMarkupContent(43, "<p>Here are a few scenarios that could come up and tips on how to handle them:</p>\r\n\t\t\t\t<br>\r\n\t\t\t\t");

			// Each RenderScenario call takes eight numbers: 44 to 51 here and 53 to 60 for the
			// second, leaving 52 for the break between them.
			RenderScenario(builder, 44, "Scenario #1", PageData.TrapScenario1, PageData.TrapScenario1Tip);
			builder.AddMarkupContent(52, "\r\n\t\t\t\t<br>\r\n\t\t\t\t");
			RenderScenario(builder, 53, "Scenario #2", PageData.TrapScenario2, PageData.TrapScenario2Tip);

			builder.CloseElement();
		}

		/// <summary>
		/// The title is concatenated into raw markup, so callers must pass markup-safe text.
		/// Scenario and tip go through AddContent and are encoded as plain text. Uses sequence
		/// through sequence + 7.
		/// </summary>
		private static void RenderScenario(RenderTreeBuilder builder, int sequence, string title, string scenario, string tip)
		{
			builder.AddMarkupContent(sequence, "<strong class=\"rs-attr-text-primary\">" + title + "</strong>\r\n\t\t\t\t");
			builder.OpenElement(sequence + 1, "p");
			builder.AddContent(sequence + 2, scenario);
			builder.CloseElement();
			builder.AddMarkupContent(sequence + 3, "\r\n\t\t\t\t");
			builder.OpenElement(sequence + 4, "p");
			builder.OpenElement(sequence + 5, "strong");
			builder.AddMarkupContent(sequence + 6, "<span class=\"rs-attr-text-primary\">TIP:</span> ");
			builder.AddContent(sequence + 7, tip);
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// Places two Md 6 columns side by side: the section title with the explanatory text, then
		/// the video.
		/// </summary>
		private void RenderSeeItInAction(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Jalbetia.UI.Components.Row>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(row =>
			{
				row.OpenComponent<Jalbetia.UI.Components.Column>(2);
				row.AddAttribute(3, "Md", "6");
				row.AddAttribute(4, "ChildContent", (RenderFragment)(column =>
				{
					column.OpenComponent<AttrSectionTitle>(5);
					column.AddAttribute(6, "ChildContent", (RenderFragment)(title => title.AddContent(7, "Let's see it in action!")));
					column.CloseComponent();
					column.AddMarkupContent(8, "\r\n\t\t\t\t\t");
					column.OpenElement(9, "p");
					column.AddContent(10, PageData.SeeItInActionText);
					column.CloseElement();
				}));
				row.CloseComponent();
				row.AddMarkupContent(11, "\r\n\t\t\t\t");

				row.OpenComponent<Jalbetia.UI.Components.Column>(12);
				row.AddAttribute(13, "Md", "6");
				row.AddAttribute(14, "ChildContent", (RenderFragment)(column =>
				{
					column.OpenComponent<Jalbetia.UI.Components.Video>(15);
					column.AddAttribute(16, "Src", PageData.SeeItInActionVideoUrl);
					column.AddAttribute(17, "class", "rs-media-rounded");
					column.CloseComponent();
				}));
				row.CloseComponent();
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// Closes the page by showing ClosingText in bold inside a paragraph.
		/// </summary>
		private void RenderClosing(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "p");
			builder.OpenElement(1, "strong");
			builder.AddContent(2, PageData.ClosingText);
			builder.CloseElement();
			builder.CloseElement();
		}
	}
}
