namespace MeldaRo.Types
{
    /// <summary>
    /// A shop product or product option found by its code. An option carries the id of the
    /// product it belongs to in parent_id; a product has parent_id 0.
    /// </summary>
    public class ProductOrOption
    {
        public long id;
        public long parent_id;
        public string symbol;

        public bool is_option { get { return parent_id != 0; } }
    }
}
