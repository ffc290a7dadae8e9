/*
 * Maps a Codarius product: its id, code, name, Polish translations, image paths and attributes,
 * and each attribute holds a list of string values.
 */
using System.Collections.Generic;

namespace Codarius.Client.Types
{
    /// <summary>
    /// GET /api/v1/products/{code}.
    /// </summary>
    public class GetProductResult
    {
        public long id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public Translations translations { get; set; }
        public List<Image> images { get; set; }
        public List<Attribute> attributes { get; set; }

        public class Image
        {
            public string path { get; set; }
        }

        public class Attribute
        {
            public string name { get; set; }
            public List<string> value { get; set; }
        }
    }
}
