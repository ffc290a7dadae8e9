namespace Codarius.Client.Types
{
    /// <summary>
    /// Texts per locale; only pl_PL is used.
    /// </summary>
    public class Translations
    {
        public Translation pl_PL { get; set; }

        public class Translation
        {
            public string name { get; set; }
            public string description { get; set; }
            public string shortDescription { get; set; }
        }
    }
}
