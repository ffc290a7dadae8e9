namespace ElmeRio.pl.valrilix {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class OrderUpdateQuery {
        
        private int orderIdField;
        
        private int? newStateIdField;
        
        private string newShippingNumberField;
        
        private string newOuterSystemIDField;
        
        private string newOuterSystemContentField;
        
        /// <remarks/>
        public int OrderId {
            get {
                return this.orderIdField;
            }
            set {
                this.orderIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public int? NewStateId {
            get {
                return this.newStateIdField;
            }
            set {
                this.newStateIdField = value;
            }
        }
        
        /// <remarks/>
        public string NewShippingNumber {
            get {
                return this.newShippingNumberField;
            }
            set {
                this.newShippingNumberField = value;
            }
        }
        
        /// <remarks/>
        public string NewOuterSystemID {
            get {
                return this.newOuterSystemIDField;
            }
            set {
                this.newOuterSystemIDField = value;
            }
        }
        
        /// <remarks/>
        public string NewOuterSystemContent {
            get {
                return this.newOuterSystemContentField;
            }
            set {
                this.newOuterSystemContentField = value;
            }
        }
    }
}
