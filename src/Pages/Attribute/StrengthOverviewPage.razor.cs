/*
 * Renders the overview page for the attribute named in the route, filling a fixed layout of title,
 * video, intro text, a checklist, an optional statement, a styles row and closing paragraphs from
 * one StrengthOverviewData record. OnParametersSetAsync fetches that record and its category
 * through AttributeService each time parameters are set, stores them in fields and sets
 * DataLoaded, after which BuildRenderTree reads those fields to rebuild the tree. Until the first
 * fetch finishes, the tree is built from an empty StrengthOverviewData with DataLoaded false, and
 * both are passed down to AttrPage along with the route and query values.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading.Tasks;
using RealStrengths.Client.Pages.Attribute.Shared;
using RealStrengths.Shared;
using System.Web;
using Jalbetia.UI.Components;
using RealStrengths.Client.Services;

namespace RealStrengths.Client.Pages.Attribute
{
    /// <summary>
    /// AttributeName comes from the route segment, while the id and profileTypeId query-string
    /// values bind to the two UrlParam properties below and are passed through untouched to
    /// AttrPage.
    /// </summary>
    [Route("/attribute/{AttributeName}/overview")]
    public class StrengthOverviewPage : ComponentBase
    {
        [Inject]
        private AttributeService AttributeService { get; set; } = null!;

        /// <summary>
        /// Replaced wholesale by OnParametersSetAsync rather than edited in place, so each render
        /// reads one consistent record; before the first load it is an empty instance.
        /// </summary>
        StrengthOverviewData PageData = new StrengthOverviewData();
        /// <summary>
        /// Becomes true after the first fetch and is never set back to false, so on a later change
        /// of attribute the previous record stays on screen, with DataLoaded still true, until the
        /// new fetch returns.
        /// </summary>
        bool DataLoaded = false;

        [Parameter]
        public string AttributeName { get; set; }
        [Parameter]
        [SupplyParameterFromQuery(Name = "id")]
        public string UrlParamUserProfileGuid { get; set; }
        [Parameter]
        [SupplyParameterFromQuery(Name = "profileTypeId")]
        public string UrlParamUserProfileTypeId { get; set; }

        /// <summary>
        /// Read only by the page title; when it is null, AddContent renders nothing and the title
        /// reads "What's a  Strength?" with two spaces.
        /// </summary>
        private string AttributeCategory { get; set; }

        /// <summary>
        /// The tree is built by hand, and each sequence number is a fixed constant tied to its call
        /// site. The diffing logic matches frames by these numbers, so they must stay unique within
        /// a builder and must not be computed from loop counters; items emitted inside a loop reuse
        /// the same number on every pass.
        /// </summary>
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
                    title.AddContent(8, "What's a ");
                    title.AddContent(9, AttributeCategory);
                    title.AddContent(10, " Strength?");
                }));
                page.CloseComponent();
                page.AddMarkupContent(11, "\r\n\t");

                page.OpenComponent<AttrSection>(12);
                page.AddAttribute(13, "ChildContent", (RenderFragment)(section =>
                {
                    section.OpenComponent<Video>(14);
                    section.AddAttribute(15, "Src", PageData.VideoUrl);
                    section.AddAttribute(16, "Class", "rs-media-rounded");
                    section.CloseComponent();
                }));
                page.CloseComponent();
                page.AddMarkupContent(17, "\r\n\r\n\t");

                page.OpenComponent<AttrSection>(18);
                page.AddAttribute(19, "ChildContent", (RenderFragment)(section =>
                {
                    section.OpenElement(20, "p");
                    section.OpenElement(21, "strong");
                    section.AddContent(22, PageData.IntroTextCallout);
                    section.CloseElement();
                    section.AddMarkupContent(23, "\r\n\t\t\t");
                    section.AddContent(24, PageData.IntroText);
                    section.CloseElement();
                    // Only null suppresses the second paragraph; an empty string still emits an
                    // empty p element, unlike the IsNullOrEmpty checks further down.
                    if (PageData.IntroTextSecondary != null)
                    {
                        section.OpenElement(25, "p");
                        section.AddContent(26, PageData.IntroTextSecondary);
                        section.CloseElement();
                    }
                }));
                page.CloseComponent();
                page.AddMarkupContent(27, "\r\n\r\n\t");

                page.OpenComponent<AttrSection>(28);
                page.AddAttribute(29, "ChildContent", (RenderFragment)(section =>
                {
                    if (!string.IsNullOrEmpty(PageData.CategoryFunctionHeading))
                    {
                        section.OpenElement(30, "p");
                        section.AddContent(31, PageData.CategoryFunctionHeading);
                        section.CloseElement();
                    }
                    section.OpenComponent<AttrCheckList>(32);
                    section.AddAttribute(33, "Attribute", AttributeName);
                    section.AddAttribute(34, "MultiColumn", false);
                    section.AddAttribute(35, "ChildContent", (RenderFragment)(list =>
                    {
                        // A null list makes this foreach throw during rendering, so the data must
                        // supply a list here; an empty list yields an AttrCheckList with no items.
                        foreach (var listItem in PageData.CategoryFunctionList)
                        {
                            list.OpenComponent<AttrCheckListItem>(36);
                            list.AddAttribute(37, "ChildContent", (RenderFragment)(item =>
                            {
                                item.AddContent(38, listItem);
                            }));
                            list.CloseComponent();
                        }
                    }));
                    section.CloseComponent();
                    section.AddMarkupContent(39, "\r\n\t\t");
                    section.OpenElement(40, "img");
                    section.AddAttribute(41, "src", PageData.CategoryFunctionImageUrl);
                    section.AddAttribute(42, "alt", PageData.CategoryFunctionImageAlt);
                    section.AddAttribute(43, "class", "mb-3 rs-media-rounded");
                    section.CloseElement();
                }));
                page.CloseComponent();

                // The whole section is left out when the statement is null or empty, so no empty
                // AttrSection is emitted.
                if (!string.IsNullOrEmpty(PageData.StrengthIsStatement))
                {
                    page.OpenComponent<AttrSection>(44);
                    page.AddAttribute(45, "ChildContent", (RenderFragment)(section =>
                    {
                        section.OpenElement(46, "p");
                        section.AddContent(47, PageData.StrengthIsStatement);
                        section.CloseElement();
                    }));
                    page.CloseComponent();
                }

                page.OpenComponent<AttrSection>(48);
                page.AddAttribute(49, "ChildContent", (RenderFragment)(section =>
                {
                    section.OpenComponent<Row>(50);
                    section.AddAttribute(51, "ChildContent", (RenderFragment)(row =>
                    {
                        row.OpenComponent<Column>(52);
                        row.AddAttribute(53, "Lg", "7");
                        row.AddAttribute(54, "ChildContent", (RenderFragment)(column =>
                        {
                            column.AddContent(55, PageData.CategoryStylesText);
                        }));
                        row.CloseComponent();
                        row.AddMarkupContent(56, "\r\n\t\t\t");
                        row.OpenComponent<Column>(57);
                        row.AddAttribute(58, "Hide", "lg");
                        row.AddAttribute(59, "Lg", "5");
                        row.AddAttribute(60, "Class", "align-items-center");
                        row.AddAttribute(61, "ChildContent", (RenderFragment)(column =>
                        {
                            // Each icon URL becomes a 150-pixel-wide image with the same alt text;
                            // as with the checklist, a null collection throws here.
                            foreach (var iconUrl in PageData.CategoryStylesIconUrls)
                            {
                                column.OpenElement(62, "img");
                                column.AddAttribute(63, "src", iconUrl);
                                column.AddAttribute(64, "width", "150");
                                column.AddAttribute(65, "alt", "Attribute icon");
                                column.AddAttribute(66, "class", "m-1");
                                column.CloseElement();
                            }
                        }));
                        row.CloseComponent();
                    }));
                    section.CloseComponent();
                }));
                page.CloseComponent();

                // Each closing string gets its own AttrSection, so three strings produce three
                // separate sections, all sharing sequence numbers 67 to 70.
                if (PageData.ClosingText != null)
                {
                    foreach (var closingItem in PageData.ClosingText)
                    {
                        page.OpenComponent<AttrSection>(67);
                        page.AddAttribute(68, "ChildContent", (RenderFragment)(section =>
                        {
                            section.OpenElement(69, "p");
                            section.AddContent(70, closingItem);
                            section.CloseElement();
                        }));
                        page.CloseComponent();
                    }
                }
            }));
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            // Runs on the first render and again whenever the route value or either query value
            // changes. An exception from the service propagates and leaves DataLoaded and the
            // earlier fields unchanged.
            var data = await AttributeService.GetAttributeData(AttributeName);
            if (data != null)
            {
                AttributeCategory = data.AttributeCategory;
                // Category and page data are taken from the same result. When no data comes back,
                // both are cleared.
                PageData = data.StrengthOverviewData;
            }
            else
            {
                AttributeCategory = null;
                PageData = new StrengthOverviewData();
            }

            // Set after either branch, so a missing attribute still counts as loaded and renders
            // the empty layout.
            DataLoaded = true;
        }
    }
}
