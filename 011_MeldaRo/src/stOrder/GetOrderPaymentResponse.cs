namespace MeldaRo.stOrder {
    using System.Xml.Serialization;

    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetOrderPaymentResponse {
        private System.DateTime created_atField;
        
        private bool created_atFieldSpecified;
        
        private System.DateTime updated_atField;
        
        private bool updated_atFieldSpecified;
        
        private string idField;
        
        private double amountField;
        
        private bool amountFieldSpecified;
        
        private string statusField;
        
        private string cancelField;
        
        private System.DateTime payed_atField;
        
        private bool payed_atFieldSpecified;
        
        private string payment_opt_nameField;
        
        private string transaction_idField;
        
        private string allegro_payment_typeField;
        
        public System.DateTime created_at {
            get {
                return this.created_atField;
            }
            set {
                this.created_atField = value;
            }
        }
        
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool created_atSpecified {
            get {
                return this.created_atFieldSpecified;
            }
            set {
                this.created_atFieldSpecified = value;
            }
        }
        
        public System.DateTime updated_at {
            get {
                return this.updated_atField;
            }
            set {
                this.updated_atField = value;
            }
        }
        
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool updated_atSpecified {
            get {
                return this.updated_atFieldSpecified;
            }
            set {
                this.updated_atFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public double amount {
            get {
                return this.amountField;
            }
            set {
                this.amountField = value;
            }
        }
        
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool amountSpecified {
            get {
                return this.amountFieldSpecified;
            }
            set {
                this.amountFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string cancel {
            get {
                return this.cancelField;
            }
            set {
                this.cancelField = value;
            }
        }
        
        public System.DateTime payed_at {
            get {
                return this.payed_atField;
            }
            set {
                this.payed_atField = value;
            }
        }
        
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool payed_atSpecified {
            get {
                return this.payed_atFieldSpecified;
            }
            set {
                this.payed_atFieldSpecified = value;
            }
        }
        
        public string payment_opt_name {
            get {
                return this.payment_opt_nameField;
            }
            set {
                this.payment_opt_nameField = value;
            }
        }
        
        public string transaction_id {
            get {
                return this.transaction_idField;
            }
            set {
                this.transaction_idField = value;
            }
        }
        
        public string allegro_payment_type {
            get {
                return this.allegro_payment_typeField;
            }
            set {
                this.allegro_payment_typeField = value;
            }
        }
    }
}
