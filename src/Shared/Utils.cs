using System.Globalization;

namespace RealStrengths.Shared
{
	public static class Utils
	{
		/// <summary>
		/// Each strength has its own colour; any other name, null included, gets the neutral one.
		/// </summary>
		public static string GetAttributeColor(string attributeName) => attributeName?.ToLower() switch
		{
			"motivator" => "#e4572e",
			"facilitator" => "#f3a712",
			"aesthetic" => "#7b2cbf",
			"pragmatic" => "#1d70a2",
			"create" => "#2a9d8f",
			"finalize" => "#386641",
			_ => "#6c757d"
		};

		public static string ToTitleCase(string text) => CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.ToLower());

		/// <summary>
		/// "motivator" gives "a Motivator"; with capitalize, "aesthetic" gives "An Aesthetic".
		/// </summary>
		public static string RenderWordWithAOrAn(string word, bool capitalize)
		{
			if (string.IsNullOrEmpty(word))
			{
				return word;
			}

			var article = "aeiou".Contains(char.ToLower(word[0])) ? "an" : "a";
			return (capitalize ? char.ToUpper(article[0]) + article[1..] : article) + " " + ToTitleCase(word);
		}
	}
}
