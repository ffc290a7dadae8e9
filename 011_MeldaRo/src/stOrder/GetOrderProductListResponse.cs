namespace MeldaRo.stOrder {
    using System.Xml.Serialization;

    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetOrderProductListResponse {
        private System.DateTime created_atField;
        
        private bool created_atFieldSpecified;
        
        private System.DateTime updated_atField;
        
        private bool updated_atFieldSpecified;
        
        private string idField;
        
        private string product_idField;
        
        private string codeField;
        
        private string nameField;
        
        private double priceField;
        
        private bool priceFieldSpecified;
        
        private double price_bruttoField;
        
        private bool price_bruttoFieldSpecified;
        
        private double vatField;
        
        private bool vatFieldSpecified;
        
        private double quantityField;
        
        private bool quantityFieldSpecified;
        
        private double discount_in_percentField;
        
        private bool discount_in_percentFieldSpecified;
        
        private double discount_amountField;
        
        private bool discount_amountFieldSpecified;
        
        private string discount_typeField;
        
        private string optionsField;
        
        private string points_valueField;
        
        private string points_earnField;
        
        private string product_for_pointsField;
        
        private string allegro_offer_idField;
        
        private OrderProductSetType[] setField;
        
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
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string product_id {
            get {
                return this.product_idField;
            }
            set {
                this.product_idField = value;
            }
        }
        
        public string code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public double price {
            get {
                return this.priceField;
            }
            set {
                this.priceField = value;
            }
        }
        
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool priceSpecified {
            get {
                return this.priceFieldSpecified;
            }
            set {
                this.priceFieldSpecified = value;
            }
        }
        
        public double price_brutto {
            get {
                return this.price_bruttoField;
            }
            set {
                this.price_bruttoField = value;
            }
        }
        
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool price_bruttoSpecified {
            get {
                return this.price_bruttoFieldSpecified;
            }
            set {
                this.price_bruttoFieldSpecified = value;
            }
        }
        
        public double vat {
            get {
                return this.vatField;
            }
            set {
                this.vatField = value;
            }
        }
        
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool vatSpecified {
            get {
                return this.vatFieldSpecified;
            }
            set {
                this.vatFieldSpecified = value;
            }
        }
        
        public double quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool quantitySpecified {
            get {
                return this.quantityFieldSpecified;
            }
            set {
                this.quantityFieldSpecified = value;
            }
        }
        
        public double discount_in_percent {
            get {
                return this.discount_in_percentField;
            }
            set {
                this.discount_in_percentField = value;
            }
        }
        
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool discount_in_percentSpecified {
            get {
                return this.discount_in_percentFieldSpecified;
            }
            set {
                this.discount_in_percentFieldSpecified = value;
            }
        }
        
        public double discount_amount {
            get {
                return this.discount_amountField;
            }
            set {
                this.discount_amountField = value;
            }
        }
        
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool discount_amountSpecified {
            get {
                return this.discount_amountFieldSpecified;
            }
            set {
                this.discount_amountFieldSpecified = value;
            }
        }
        
        public string discount_type {
            get {
                return this.discount_typeField;
            }
            set {
                this.discount_typeField = value;
            }
        }
        
        public string options {
            get {
                return this.optionsField;
            }
            set {
                this.optionsField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string points_value {
            get {
                return this.points_valueField;
            }
            set {
                this.points_valueField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string points_earn {
            get {
                return this.points_earnField;
            }
            set {
                this.points_earnField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string product_for_points {
            get {
                return this.product_for_pointsField;
            }
            set {
                this.product_for_pointsField = value;
            }
        }
        
        public string allegro_offer_id {
            get {
                return this.allegro_offer_idField;
            }
            set {
                this.allegro_offer_idField = value;
            }
        }
        
        public OrderProductSetType[] set {
            get {
                return this.setField;
            }
            set {
                this.setField = value;
            }
        }
    }
}
