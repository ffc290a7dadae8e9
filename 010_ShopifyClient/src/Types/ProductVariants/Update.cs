namespace Shopify.Client.Types.ProductVariants
{
    /// <summary>
    /// Reply of PUT variants/{id}.json; nothing of it is read.
    /// </summary>
    public class Update
    {
    }
}
