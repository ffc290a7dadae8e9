namespace ShoperREST.Shoper.Types
{
    /// <summary>
    /// The texts of one locale that the client reads from statuses, payments, shippings, products
    /// and categories.
    /// </summary>
    public class Translation
    {
        public string name { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string short_description { get; set; }
    }
}
