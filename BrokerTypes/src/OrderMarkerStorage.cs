namespace Broker.BrokerTypes
{
    /// <summary>
    /// Where a platform keeps the markers of imported orders. Names that connectors use for one
    /// place share its value.
    /// </summary>
    public enum OrderMarkerStorage
    {
        None,
        Null = None,
        NotSupported = None,
        Off = None,
        DoNotUse = None,
        Skipped = None,

        Internal,
        INTERNAL = Internal,

        Default,
        DEFAULT = Default,

        External,
        remote = External,

        Memo,
        OrderNotes = Memo,
        NOTE1 = Memo,

        APIlo,
        Client,
        StoreSettings,
        Urls,
        PostPackage_field1,
        EXTENDED_PROPERTIES,
    }
}
