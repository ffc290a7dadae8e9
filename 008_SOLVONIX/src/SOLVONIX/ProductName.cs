namespace SOLVONIX
{
    // Names equal the product exe names ("{0:G}.exe"); IdentifyProduct takes the first one found, in this order.
    public enum ProductName
    {
        SubSync2,
        WfSync,
        SymSync,
        SymSyncPro,
        AllegroPriceWars,
        PriceWizard,
        OpSync
    }
}
