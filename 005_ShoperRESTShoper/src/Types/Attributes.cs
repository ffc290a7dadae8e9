using System.Collections.Generic;

namespace ShoperREST.Shoper.Types
{
    public class Attributes
    {
        public class List
        {
            public int attribute_id { get; set; }
            public int attribute_group_id { get; set; }
            public string name { get; set; }
            /// <summary>
            /// 0 = text, 2 = list of available values.
            /// </summary>
            public int type { get; set; }
            public int active { get; set; }
            public List<Option> options { get; set; }
        }

        /// <summary>
        /// The insert request sends the available values as plain strings.
        /// </summary>
        public class List_Insert : List
        {
            public new string[] options { get; set; }
        }

        public class Option
        {
            public string value { get; set; }
        }

        public class AttributesList : PagedList<List> { }
    }
}
