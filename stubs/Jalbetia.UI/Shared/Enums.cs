// Stand-in for the maker's UI library: the variant and size names the client uses, both spellings where both appear.
namespace Jalbetia.UI.Shared;

public enum Variants { Primary, Secondary, Success, Danger, Warning, Info, Light, White, Link, danger = Danger }

public enum Sizes { Default, Xs, Small, Large, Sm = Small, Lg = Large, lg = Large }

public enum IconSizes { Md, Lg, ExtraLarge, Huge, MD = Md, Large = Lg, Xxl = Huge }
