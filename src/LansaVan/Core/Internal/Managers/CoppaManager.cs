/*
 * One-way flag: CoppaControlEnable sets it, and no member here clears it.
 */
namespace LansaVan.Core.Internal.Managers
{
    internal class CoppaManager : ICoppaManager
    {
        public bool IsCoppaControlEnabled { get; private set; }

        public void CoppaControlEnable()
        {
            IsCoppaControlEnabled = true;
        }
    }
}
