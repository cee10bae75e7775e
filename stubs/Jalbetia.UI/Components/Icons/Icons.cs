// Stand-in for the maker's UI library: line icons drawn as inline SVG, coloured by Variant and sized by Size.
using Jalbetia.UI.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Jalbetia.UI.Components.Icons;

public abstract class Icon : ComponentBase
{
	[Parameter] public Variants Variant { get; set; }
	[Parameter] public IconSizes Size { get; set; }
	[Parameter] public string Class { get; set; }

	protected abstract string Path { get; }

	private int Pixels => Size switch { IconSizes.Lg => 32, IconSizes.ExtraLarge => 40, IconSizes.Huge => 64, _ => 24 };

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "svg");
		builder.AddAttribute(1, "class", $"b-icon {GetType().Name} {Variant.ToString().ToLower()} {Size.ToString().ToLower()} {Class}");
		builder.AddAttribute(2, "viewBox", "0 0 24 24");
		builder.AddAttribute(3, "aria-hidden", "true");
		builder.AddAttribute(9, "width", Pixels);
		builder.AddAttribute(10, "height", Pixels);
		builder.OpenElement(4, "path");
		builder.AddAttribute(5, "d", Path);
		builder.AddAttribute(6, "fill", "none");
		builder.AddAttribute(7, "stroke", "currentColor");
		builder.AddAttribute(8, "stroke-width", "2");
		builder.CloseElement();
		builder.CloseElement();
	}
}

public class IconCheck : Icon { protected override string Path => "M4 12l5 5L20 6"; }
public class IconChevronRight : Icon { protected override string Path => "M9 5l7 7-7 7"; }
public class IconDocument : Icon { protected override string Path => "M6 2h9l5 5v15H6z M14 2v6h6"; }
public class IconDownload : Icon { protected override string Path => "M12 3v12 M7 10l5 5 5-5 M4 20h16"; }
public class IconEmail : Icon { protected override string Path => "M3 5h18v14H3z M3 5l9 8 9-8"; }
public class IconFacebook : Icon { protected override string Path => "M14 21v-8h3l1-3h-4V8c0-1 .5-2 2-2h2V3h-3c-3 0-4 2-4 4v3H8v3h3v8"; }
public class IconHelp : Icon { protected override string Path => "M12 2a10 10 0 1 0 .01 0z M9 9a3 3 0 1 1 4 2.8c-.7.4-1 1-1 1.7V15 M12 18v.5"; }
public class IconLink : Icon { protected override string Path => "M10 14a4 4 0 0 0 6 0l3-3a4 4 0 0 0-6-6l-1 1 M14 10a4 4 0 0 0-6 0l-3 3a4 4 0 0 0 6 6l1-1"; }
public class IconLinkedIn : Icon { protected override string Path => "M4 9h4v11H4z M6 4v1 M10 20V9h4v2a4 4 0 0 1 6 3v6h-4v-6a2 2 0 0 0-4 0v6"; }
public class IconMicrophone : Icon { protected override string Path => "M9 5a3 3 0 0 1 6 0v6a3 3 0 0 1-6 0z M5 11a7 7 0 0 0 14 0 M12 18v4"; }
public class IconNews : Icon { protected override string Path => "M4 4h13v16H4z M17 8h3v10a2 2 0 0 1-2 2 M7 8h7 M7 12h7 M7 16h4"; }
public class IconPlayCircle : Icon { protected override string Path => "M12 2a10 10 0 1 0 .01 0z M10 8l6 4-6 4z"; }
public class IconTwitter : Icon { protected override string Path => "M4 4l16 16 M20 4L4 20"; }
