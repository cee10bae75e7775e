/*
 * Draws section icons as inline SVG. Each subclass supplies only a path string, and the base class
 * wraps it in a fixed 48-unit viewBox shown at 64 pixels, stroked in Color with no fill. The svg
 * is aria-hidden, so screen readers skip it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RealStrengths.Client.Pages.Attribute.Icons
{
	/// <summary>
	/// The strength pages' section icons, drawn in the strength's colour.
	/// </summary>
	public abstract class AttributeIcon : ComponentBase
	{
		/// <summary>
		/// Used as the stroke value, so any CSS colour string works; when it is null, Blazor leaves
		/// the stroke attribute out of the markup.
		/// </summary>
		[Parameter] public string Color { get; set; }

		protected abstract string Path { get; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// The sequence numbers are fixed literals, which Blazor's diffing relies on; keep each
			// one the same on every render.
			builder.OpenElement(0, "svg");
			builder.AddAttribute(1, "class", "rs-attr-icon");
			builder.AddAttribute(2, "viewBox", "0 0 48 48");
			builder.AddAttribute(3, "width", "64");
			builder.AddAttribute(4, "height", "64");
			builder.AddAttribute(5, "aria-hidden", "true");
			builder.OpenElement(6, "path");
			builder.AddAttribute(7, "d", Path);
			builder.AddAttribute(8, "fill", "none");
			builder.AddAttribute(9, "stroke", Color);
			builder.AddAttribute(10, "stroke-width", "3");
			builder.CloseElement();
			builder.CloseElement();
		}
	}

	public class IconBeAware : AttributeIcon { protected override string Path => "M4 24s8-12 20-12 20 12 20 12-8 12-20 12S4 24 4 24z M24 18a6 6 0 1 0 .01 0z"; }
	public class IconBeware : AttributeIcon { protected override string Path => "M24 4l20 38H4z M24 18v12 M24 35v2"; }
	public class IconTips : AttributeIcon { protected override string Path => "M18 36h12 M20 42h8 M24 4a12 12 0 0 0-7 22v6h14v-6a12 12 0 0 0-7-22z"; }
	public class IconHowDoIWorkWith : AttributeIcon { protected override string Path => "M16 14a6 6 0 1 0 .01 0z M32 14a6 6 0 1 0 .01 0z M4 40a12 12 0 0 1 24 0 M20 40a12 12 0 0 1 24 0"; }
	public class IconTrapsToAvoid : AttributeIcon { protected override string Path => "M24 4a20 20 0 1 0 .01 0z M10 10l28 28"; }
}
