/*
 * Compile-time string constants shared by the client: a user-facing error text and a page address.
 */
namespace RealStrengths.Client
{
    public static class Constants
    {
        /// <summary>
        /// Being const, the value is embedded in calling assemblies at compile time, so rebuild
        /// them after edits.
        /// </summary>
        public const string ErrorMessage = "Oops! Something went wrong. Please try again or call 1-800-555-0100 x1 for help.";
        public const string MarketingPageUrl = "https://www.vendor.example/solutions/realstrengths-assessment/";
    }
}
