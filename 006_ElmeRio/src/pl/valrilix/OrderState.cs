namespace ElmeRio.pl.valrilix {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class OrderState {
        
        private string stateNameField;
        
        private int stateIdField;
        
        private int stockActionTypeField;
        
        private int stateTypeField;
        
        /// <remarks/>
        public string StateName {
            get {
                return this.stateNameField;
            }
            set {
                this.stateNameField = value;
            }
        }
        
        /// <remarks/>
        public int StateId {
            get {
                return this.stateIdField;
            }
            set {
                this.stateIdField = value;
            }
        }
        
        /// <remarks/>
        public int StockActionType {
            get {
                return this.stockActionTypeField;
            }
            set {
                this.stockActionTypeField = value;
            }
        }
        
        /// <remarks/>
        public int StateType {
            get {
                return this.stateTypeField;
            }
            set {
                this.stateTypeField = value;
            }
        }
    }
}
