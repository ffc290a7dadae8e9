namespace ShoploClient.ShoploRESTClient.Types
{
    /// <summary>
    /// Shop category; parent is 0 for a top-level one.
    /// </summary>
    public class Category
    {
        public int id { get; set; }
        public int parent { get; set; }
        public string name { get; set; }
        public int pos { get; set; }
    }
}
