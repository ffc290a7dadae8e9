namespace ElmeRio.pl.valrilix {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class OptionAddRequest {
        
        private int productIdField;
        
        private string sKUField;
        
        private string eANField;
        
        private decimal priceGrossField;
        
        private int stockField;
        
        public int ProductId {
            get {
                return this.productIdField;
            }
            set {
                this.productIdField = value;
            }
        }
        
        public string SKU {
            get {
                return this.sKUField;
            }
            set {
                this.sKUField = value;
            }
        }
        
        public string EAN {
            get {
                return this.eANField;
            }
            set {
                this.eANField = value;
            }
        }
        
        public decimal PriceGross {
            get {
                return this.priceGrossField;
            }
            set {
                this.priceGrossField = value;
            }
        }
        
        public int Stock {
            get {
                return this.stockField;
            }
            set {
                this.stockField = value;
            }
        }
    }
}
