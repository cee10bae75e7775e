/*
 * Renders the tell-me-more page for the attribute named in the route: fixed headings and checklist
 * text wrapped around content from a TellMeMoreData record, ending in three groups that each pair
 * a strength list with a defense list. OnParametersSetAsync loads the record through
 * AttributeService whenever parameters are set and sets DataLoaded, and BuildRenderTree then reads
 * the stored record. The static RenderList helper turns each string collection into a ul fragment
 * that is handed to AttrTellMeGroup. Route and query values, plus DataLoaded, are forwarded to
 * AttrPage, which wraps all the content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RealStrengths.Client.Pages.Attribute.Shared;
using RealStrengths.Shared;
using RealStrengths.Client.Services;

namespace RealStrengths.Client.Pages.Attribute
{
    [Route("/attribute/{AttributeName}/tell-me-more")]
    public class TellMeMorePage : ComponentBase
    {
        [Inject]
        private AttributeService AttributeService { get; set; } = null!;

        string AttributeCategory = "";
        /// <summary>
        /// Starts as an empty record so that the first render, before the fetch completes, has
        /// something to read; OnParametersSetAsync swaps in a new instance rather than editing this
        /// one.
        /// </summary>
        TellMeMoreData PageData = new TellMeMoreData();
        bool DataLoaded = false;

        [Parameter]
        public string AttributeName { get; set; }
        [Parameter]
        [SupplyParameterFromQuery(Name = "id")]
        public string UrlParamUserProfileGuid { get; set; }
        [Parameter]
        [SupplyParameterFromQuery(Name = "profileTypeId")]
        public string UrlParamUserProfileTypeId { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AttrPage>(0);
            builder.AddAttribute(1, "Attribute", AttributeName);
            builder.AddAttribute(2, "DataLoaded", DataLoaded);
            builder.AddAttribute(3, "UrlParamUserProfileGuid", UrlParamUserProfileGuid);
            builder.AddAttribute(4, "UrlParamUserProfileTypeId", UrlParamUserProfileTypeId);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<AttrPageTitle>(6);
                page.AddAttribute(7, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddContent(8, "Tell me more!");
                }));
                page.CloseComponent();
                page.AddMarkupContent(9, "\r\n\t");

                page.OpenComponent<AttrSection>(10);
                page.AddAttribute(11, "ChildContent", (RenderFragment)(section =>
                {
                    section.OpenElement(12, "p");
                    section.OpenElement(13, "strong");
                    section.AddContent(14, PageData.IntroTextCallout);
                    section.CloseElement();
                    // The literal space keeps the bold callout and the intro text from running
                    // together inside the same paragraph.
                    section.AddContent(15, " ");
                    section.AddContent(16, PageData.IntroText);
                    section.CloseElement();
                }));
                page.CloseComponent();
                page.AddMarkupContent(17, "\r\n\r\n\t");

                page.OpenComponent<AttrSection>(18);
                page.AddAttribute(19, "ChildContent", (RenderFragment)(section =>
                {
                    section.OpenElement(20, "img");
                    section.AddAttribute(21, "src", PageData.IntroImageUrl);
                    section.AddAttribute(22, "alt", PageData.IntroImageAlt);
                    section.AddAttribute(23, "class", "rs-media-rounded");
                    section.CloseElement();
                }));
                page.CloseComponent();

                // Both checks matter: null would throw in the foreach, and an empty collection
                // would otherwise leave an empty AttrSection. Count() enumerates through LINQ, so
                // a lazy sequence is walked once here and again in the loop.
                if (PageData.IntroTextSecondary != null && PageData.IntroTextSecondary.Count() > 0)
                {
                    page.OpenComponent<AttrSection>(24);
                    page.AddAttribute(25, "ChildContent", (RenderFragment)(section =>
                    {
                        foreach (var text in PageData.IntroTextSecondary)
                        {
                            section.OpenElement(26, "p");
                            section.AddContent(27, text);
                            section.CloseElement();
                        }
                    }));
                    page.CloseComponent();
                }

                page.OpenComponent<AttrSection>(28);
                page.AddAttribute(29, "ChildContent", (RenderFragment)(section =>
                {
                    section.OpenComponent<AttrSectionTitle>(30);
                    section.AddAttribute(31, "ChildContent", (RenderFragment)(sectionTitle =>
                    {
                        sectionTitle.AddContent(32, "Your strength in action");
                    }));
                    section.CloseComponent();
                    section.AddMarkupContent(33, "\r\n\r\n\t\t");

                    section.OpenComponent<AttrCheckList>(34);
                    section.AddAttribute(35, "Attribute", AttributeName);
                    section.AddAttribute(36, "MultiColumn", false);
                    section.AddAttribute(37, "ChildContent", (RenderFragment)(list =>
                    {
                        list.OpenComponent<AttrCheckListItem>(38);
                        list.AddAttribute(39, "ChildContent", (RenderFragment)(item =>
                        {
                            item.AddContent(40, "Your strength as ");
                            // The sentence is built from three content frames around the result of
                            // Utils.RenderWordWithAOrAn, called with AttributeName and false; the
                            // third checklist item is fixed text.
                            item.AddContent(41, Utils.RenderWordWithAOrAn(AttributeName, false));
                            item.AddContent(42, " shows up in how you intentionally respond with what you think, feel, and do.");
                        }));
                        list.CloseComponent();
                        list.AddMarkupContent(43, "\r\n\t\t\t");

                        list.OpenComponent<AttrCheckListItem>(44);
                        list.AddAttribute(45, "ChildContent", (RenderFragment)(item =>
                        {
                            item.AddContent(46, "The defense state of ");
                            item.AddContent(47, Utils.RenderWordWithAOrAn(AttributeName, false));
                            item.AddContent(48, " is a more subconscious, emotional reaction versus an intentional response.");
                        }));
                        list.CloseComponent();
                        list.AddMarkupContent(49, "\r\n\t\t\t");

                        list.OpenComponent<AttrCheckListItem>(50);
                        list.AddAttribute(51, "ChildContent", (RenderFragment)(item =>
                        {
                            // Passed as markup, so the string is inserted as raw HTML rather than
                            // encoded text; its curly apostrophe is a literal character, not an
                            // entity.
                            item.AddMarkupContent(52, "It’s important to be aware of how your strengths and defenses show up so that you can manage and leverage accordingly for optimal performance and results.");
                        }));
                        list.CloseComponent();
                    }));
                    section.CloseComponent();
                }));
                page.CloseComponent();
                page.AddMarkupContent(53, "\r\n\r\n\t");

                page.OpenComponent<AttrTellMeSection>(54);
                page.AddAttribute(55, "ChildContent", (RenderFragment)(tellMe =>
                {
                    tellMe.OpenComponent<AttrTellMeGroup>(56);
                    tellMe.AddAttribute(57, "Title", "What you feel");
                    // Each RenderList call uses three consecutive sequence numbers, for the ul,
                    // the li and the li text. RenderList(59, ...) therefore takes 59, 60 and 61,
                    // and the next attribute starts at 62; every call below leaves the same gap of
                    // three.
                    tellMe.AddAttribute(58, "AttrTellMeGroupStrength", RenderList(59, PageData.WhatYouFeelStrengthList));
                    tellMe.AddAttribute(62, "AttrTellMeGroupDefense", RenderList(63, PageData.WhatYouFeelDefenseList));
                    tellMe.CloseComponent();
                    tellMe.AddMarkupContent(66, "\r\n\t\t");

                    tellMe.OpenComponent<AttrTellMeGroup>(67);
                    tellMe.AddAttribute(68, "Title", "What you think");
                    tellMe.AddAttribute(69, "AttrTellMeGroupStrength", RenderList(70, PageData.WhatYouThinkStrengthList));
                    tellMe.AddAttribute(73, "AttrTellMeGroupDefense", RenderList(74, PageData.WhatYouThinkDefenseList));
                    tellMe.CloseComponent();
                    tellMe.AddMarkupContent(77, "\r\n\t\t");

                    tellMe.OpenComponent<AttrTellMeGroup>(78);
                    tellMe.AddAttribute(79, "Title", "What you do");
                    tellMe.AddAttribute(80, "AttrTellMeGroupStrength", RenderList(81, PageData.WhatYouDoStrengthList));
                    tellMe.AddAttribute(84, "AttrTellMeGroupDefense", RenderList(85, PageData.WhatYouDoDefenseList));
                    tellMe.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a deferred fragment: items is captured and only enumerated when the fragment is
        /// invoked, so a null collection throws then rather than here. Sequence numbers are offsets
        /// from the caller's base, so the caller must reserve sequence, sequence + 1 and sequence +
        /// 2. An empty collection still emits an empty ul.
        /// </summary>
        private static RenderFragment RenderList(int sequence, IEnumerable<string> items)
        {
            return list =>
            {
                list.OpenElement(sequence, "ul");
                foreach (var text in items)
                {
                    list.OpenElement(sequence + 1, "li");
                    list.AddContent(sequence + 2, text);
                    list.CloseElement();
                }
                list.CloseElement();
            };
        }

        protected override async Task OnParametersSetAsync()
        {
            // Runs on the first render and again whenever the route value or either query value
            // changes; if the service throws, DataLoaded and the earlier record stay as they were.
            var data = await AttributeService.GetAttributeData(AttributeName);
            if (data != null)
            {
                AttributeCategory = data.AttributeCategory;
                // With no data, the page data and category are cleared.
                PageData = data.TellMeMoreData;
            }
            else
            {
                AttributeCategory = null;
                PageData = new TellMeMoreData();
            }

            // Set on both branches, so an unknown attribute still counts as loaded and shows the
            // empty layout. It is never reset to false, so during a later fetch the previous
            // record stays visible until that fetch returns.
            DataLoaded = true;
        }
    }
}
