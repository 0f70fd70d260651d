/*
 * Builds the texts of error messages about keys and about the custom event parameter limit.
 */
namespace LansaVan.Core.External.Resources
{
    internal static class ErrorLogs
    {
        public static string KeyCannotBeNull()
        {
            return "The key cannot be null.";
        }

        public static string KeyCannotBeEmpty()
        {
            return "The key cannot be empty.";
        }

        public static string CustomEventParametersLimitIsReached(int maxCount)
        {
            // Given 20, this reads: The limit of 20 custom event parameters is reached.
            return string.Format("The limit of {0} custom event parameters is reached.", maxCount);
        }
    }
}
