namespace ElmeRio.pl.valrilix {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class OptionUpdateRequest {
        
        private string updateBySKUField;
        
        private string updateByEANField;
        
        private System.Nullable<decimal> priceGrossField;
        
        private System.Nullable<int> stockField;
        
        public string UpdateBySKU {
            get {
                return this.updateBySKUField;
            }
            set {
                this.updateBySKUField = value;
            }
        }
        
        public string UpdateByEAN {
            get {
                return this.updateByEANField;
            }
            set {
                this.updateByEANField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<decimal> PriceGross {
            get {
                return this.priceGrossField;
            }
            set {
                this.priceGrossField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> Stock {
            get {
                return this.stockField;
            }
            set {
                this.stockField = value;
            }
        }
    }
}
