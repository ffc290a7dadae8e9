namespace ShoperREST.Shoper.Types
{
    public class AdditionalFields
    {
        /// <summary>
        /// Where the field is shown; sent as its Shoper number.
        /// </summary>
        public enum Locate { order_details = 112 }

        /// <summary>
        /// Field type; sent as its Shoper number.
        /// </summary>
        public enum Type { hidden = 5 }

        public class List : Translatable<Translation>
        {
            public int field_id { get; set; }
            public int active { get; set; }
            public Locate locate { get; set; }
            public Type type { get; set; }
            public int req { get; set; }

            public string GetName(string lang)
            {
                return GetTranslation(lang)?.name;
            }
        }

        public class Translation
        {
            public string name { get; set; }
            public string description { get; set; }
        }

        public class AdditionalFieldsList : PagedList<List> { }
    }
}
