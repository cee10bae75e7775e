/*
 * Holds the text, images and video addresses for one strength's four pages: overview, tell me
 * more, meet your opposite and awareness points. Each page section starts as an empty object, so a
 * page can read it before any content arrives without a null check. The plain strings start null,
 * and the pages must cope with that.
 */
namespace RealStrengths.Shared
{
	/// <summary>
	/// One strength's content for the four strength pages, as read from data/attributes.json.
	/// Lists start empty because the pages enumerate them before the data has loaded.
	/// </summary>
	public class AttributeData
	{
		public string AttributeCategory { get; set; }
		public string AttributeOpposite { get; set; }
		/// <summary>
		/// An explicit null for a section in the JSON replaces this empty default with null when
		/// deserialized.
		/// </summary>
		public StrengthOverviewData StrengthOverviewData { get; set; } = new();
		public TellMeMoreData TellMeMoreData { get; set; } = new();
		public MeetYourOppositeData MeetYourOppositeData { get; set; } = new();
		public AwarenessPointsData AwarenessPointsData { get; set; } = new();
	}

	public class StrengthOverviewData
	{
		public string VideoUrl { get; set; }
		public string IntroTextCallout { get; set; }
		public string IntroText { get; set; }
		public string IntroTextSecondary { get; set; }
		public string CategoryFunctionHeading { get; set; }
		public List<string> CategoryFunctionList { get; set; } = new();
		public string CategoryFunctionImageUrl { get; set; }
		public string CategoryFunctionImageAlt { get; set; }
		public string StrengthIsStatement { get; set; }
		public string CategoryStylesText { get; set; }
		public List<string> CategoryStylesIconUrls { get; set; } = new();
		/// <summary>
		/// ClosingText is a list here but a single string in MeetYourOppositeData, so the JSON must
		/// give each in its own form.
		/// </summary>
		public List<string> ClosingText { get; set; } = new();
	}

	public class TellMeMoreData
	{
		public string IntroTextCallout { get; set; }
		public string IntroText { get; set; }
		public string IntroImageUrl { get; set; }
		public string IntroImageAlt { get; set; }
		public List<string> IntroTextSecondary { get; set; } = new();
		/// <summary>
		/// The feel, think and do lists come in strength and defense pairs; nothing here keeps the
		/// two lists of a pair the same length.
		/// </summary>
		public List<string> WhatYouFeelStrengthList { get; set; } = new();
		public List<string> WhatYouFeelDefenseList { get; set; } = new();
		public List<string> WhatYouThinkStrengthList { get; set; } = new();
		public List<string> WhatYouThinkDefenseList { get; set; } = new();
		public List<string> WhatYouDoStrengthList { get; set; } = new();
		public List<string> WhatYouDoDefenseList { get; set; } = new();
	}

	public class MeetYourOppositeData
	{
		public string OppositeVideoUrl { get; set; }
		public string OppositeKeyTheme { get; set; }
		public string OppositeIconUrl { get; set; }
		public List<string> OppositeOverviewList { get; set; } = new();
		public string TipsWorkingWithOpposite { get; set; }
		public List<string> KnowYourselfList { get; set; } = new();
		public List<string> KnowOppositeList { get; set; } = new();
		public List<string> TipsWorkingWellTogether { get; set; } = new();
		/// <summary>
		/// The two trap scenarios are fixed named pairs, each with its own tip, rather than a list,
		/// so a third one needs new properties.
		/// </summary>
		public string TrapScenario1 { get; set; }
		public string TrapScenario1Tip { get; set; }
		public string TrapScenario2 { get; set; }
		public string TrapScenario2Tip { get; set; }
		public string SeeItInActionText { get; set; }
		public string SeeItInActionVideoUrl { get; set; }
		public string ClosingText { get; set; }
	}

	public class AwarenessPointsData
	{
		public string IntroTextCallout { get; set; }
		public string IntroImage { get; set; }
		public string IntroImageAlt { get; set; }
		public string IntroText { get; set; }
		public List<string> BeAwareList { get; set; } = new();
		public List<string> BewareList { get; set; } = new();
		public List<string> TipsList { get; set; } = new();
		public string UnderstandingStrengthText { get; set; }
	}
}
