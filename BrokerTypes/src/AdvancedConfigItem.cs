namespace Broker.BrokerTypes
{
    /// <summary>
    /// An advanced setting a platform offers: key is the settings key the context reads, label
    /// the text shown to the user.
    /// </summary>
    public class AdvancedConfigItem
    {
        /// <summary>Names that platforms use for one kind of value share its value.</summary>
        public enum ValueType
        {
            String = 1,
            STRING = String,
            Text = String,

            Bool = 2,
            BOOL = Bool,
            BOOLEAN = Bool,
            Boolean = Bool,
            Logical = Bool,

            LIST = 4,

            IdNamePair = 8,

            Integer = 16,
            INTEGER = Integer,
            INT = Integer,
            Int = Integer,
            Number = Integer,
        }

        public string key { get; set; }
        public string label { get; set; }
        public ValueType type { get; set; }

        public AdvancedConfigItem(string key, string label, ValueType type = ValueType.String)
        {
            this.key = key;
            this.label = label;
            this.type = type;
        }
    }
}
