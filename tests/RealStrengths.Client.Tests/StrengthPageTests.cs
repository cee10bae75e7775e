/*
 * Renders the strength pages against attributes.json served through the data route, and
 * unit-checks the Utils helpers for articles and colours. RenderPage builds a render tree by hand,
 * so one theory can render any page type with the same AttributeName parameter. AttrPage is
 * rendered directly with its query parameters to check that tabs and the back link keep them.
 */
using Microsoft.AspNetCore.Components;
using RealStrengths.Client.Pages.Attribute;
using RealStrengths.Client.Pages.Attribute.Shared;
using RealStrengths.Shared;

namespace RealStrengths.Client.Tests;

public class StrengthPageTests : ClientTest
{
	/// <summary>
	/// The file is read from the test output directory and served as the raw string body of the
	/// data route.
	/// </summary>
	public StrengthPageTests() => Server.On("GET data/attributes.json", File.ReadAllText("attributes.json"));

	/// <summary>
	/// Frame sequence numbers 0 and 1 give each render tree frame its own position within this
	/// builder.
	/// </summary>
	private IRenderedComponent<IComponent> RenderPage(Type page, string attribute) => Render(builder =>
	{
		builder.OpenComponent(0, page);
		builder.AddAttribute(1, "AttributeName", attribute);
		builder.CloseComponent();
	});

	[Theory]
	[InlineData(typeof(StrengthOverviewPage), "What's a Selling Strength?", "You are a Motivator.")]
	[InlineData(typeof(TellMeMorePage), "Tell me more!", "Your strength as a Motivator shows up")]
	[InlineData(typeof(MeetYourOppositePage), "Who's your opposite? Take a look!", "How do I work with a Facilitator?")]
	[InlineData(typeof(AwarenessPoints), "Awareness points", "What a Motivator should know.")]
	public void Each_strength_page_shows_its_content_from_the_data_file(Type page, string title, string content)
	{
		var cut = RenderPage(page, "motivator");

		cut.WaitForAssertion(() => Assert.Equal(title, cut.Find(".rs-attr-page-title").TextContent));
		Assert.Contains(content, cut.Markup);
		Assert.NotEmpty(cut.FindAll(".rs-attr-check-list-item"));
	}

	[Fact]
	public void Unknown_strength_leaves_the_page_empty()
	{
		// An unknown name still renders the title, but no list items.
		var cut = RenderPage(typeof(MeetYourOppositePage), "nobody");

		cut.WaitForAssertion(() => cut.Find(".rs-attr-page-title"));
		Assert.Empty(cut.FindAll(".rs-attr-check-list-item"));
		Assert.Empty(cut.FindAll("li"));
	}

	[Theory]
	[InlineData("2", "/results/profile?id=abc&profileTypeId=2", "/attribute/motivator/your-opposite?id=abc&profileTypeId=2")]
	[InlineData(null, "/results/assessment?id=abc", "/attribute/motivator/your-opposite?id=abc")]
	public void Tabs_and_the_way_back_keep_the_query_values(string profileTypeId, string back, string opposite)
	{
		// profileTypeId picks the back target: a value leads to profile results and null to
		// assessment results, and both keep the id.
		var cut = Render<AttrPage>(p => p.Add(x => x.Attribute, "Motivator").Add(x => x.DataLoaded, true)
			.Add(x => x.UrlParamUserProfileGuid, "abc").Add(x => x.UrlParamUserProfileTypeId, profileTypeId));

		Assert.Equal(back, cut.Find(".rs-attr-back").GetAttribute("href"));
		Assert.Equal(4, cut.FindAll(".rs-attr-tab").Count);
		// The third tab leads to your-opposite.
		Assert.Equal(opposite, cut.FindAll(".rs-attr-tab")[2].GetAttribute("href"));
	}

	[Fact]
	public void Strength_page_waits_for_its_data()
	{
		var cut = Render<AttrPage>(p => p.Add(x => x.DataLoaded, false));

		// With DataLoaded false, only the loading indicator shows and no navigation renders.
		Assert.NotNull(cut.Find(".b-loading"));
		Assert.Empty(cut.FindAll(".rs-attr-nav"));
	}

	[Theory]
	[InlineData("motivator", false, "a Motivator")]
	[InlineData("aesthetic", true, "An Aesthetic")]
	[InlineData("Execute-finalize", false, "an Execute-Finalize")]
	[InlineData(null, true, null)]
	public void Article_goes_with_the_title_cased_strength(string word, bool capitalize, string expected)
	{
		// Each hyphenated part is title-cased, and the article follows the first letter:
		// "Execute-finalize" gives "an Execute-Finalize", and null gives null.
		Assert.Equal(expected, Utils.RenderWordWithAOrAn(word, capitalize));
	}

	[Fact]
	public void Each_strength_has_its_own_colour_and_others_share_one()
	{
		var strengths = new[] { "Motivator", "Facilitator", "Aesthetic", "Pragmatic", "Create", "Finalize" };

		// Names are matched without regard to case, and any name outside the six gets the same
		// fallback colour as null.
		Assert.Equal(6, strengths.Select(Utils.GetAttributeColor).Distinct().Count());
		Assert.Equal(Utils.GetAttributeColor("MOTIVATOR"), Utils.GetAttributeColor("motivator"));
		Assert.Equal(Utils.GetAttributeColor(null), Utils.GetAttributeColor("Strategist"));
		Assert.DoesNotContain(Utils.GetAttributeColor(null), strengths.Select(Utils.GetAttributeColor));
	}
}
