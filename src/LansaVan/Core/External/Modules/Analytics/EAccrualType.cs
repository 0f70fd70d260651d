/*
 * How currency was gained; CurrencyAccrual sends the member's name.
 */
namespace LansaVan.Core.External.Modules.Analytics
{
    internal enum EAccrualType
    {
        EARNED,
        BOUGHT
    }
}
