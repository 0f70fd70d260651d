/*
 * Holds a social network's name, which is set once in the constructor.
 */
namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal sealed class DTDSocialNetwork
    {
        public DTDSocialNetwork(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
