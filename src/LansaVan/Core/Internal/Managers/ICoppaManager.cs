/*
 * Contract with one member, the call that enables Coppa control.
 */
namespace LansaVan.Core.Internal.Managers
{
    internal interface ICoppaManager
    {
        void CoppaControlEnable();
    }
}
