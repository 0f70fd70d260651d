/*
 * Two key names for the user card, kept as string constants.
 */
namespace LansaVan.Core.External.Modules.UserCard
{
    internal static class UserCardKeys
    {
        public const string CHEATER = "cheater";
        public const string TESTER = "tester";
    }
}
