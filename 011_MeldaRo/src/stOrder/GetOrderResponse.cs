namespace MeldaRo.stOrder {
    using System.Xml.Serialization;

    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetOrderResponse {
        private string idField;
        
        private string numberField;
        
        private System.DateTime created_atField;
        
        private string order_status_idField;
        
        private string sf_guard_user_idField;
        
        private string client_emailField;
        
        private string order_currency_shortcutField;
        
        private double total_amountField;
        
        private string descriptionField;
        
        private string merchant_notesField;
        
        private bool client_request_invoiceField;
        
        private string order_delivery_nameField;
        
        private double order_delivery_costField;
        
        private double order_delivery_taxField;
        
        private string order_delivery_inpostField;
        
        private string order_user_data_billing_nameField;
        
        private string order_user_data_billing_surnameField;
        
        private string order_user_data_billing_companyField;
        
        private string order_user_data_billing_vat_numberField;
        
        private string order_user_data_billing_addressField;
        
        private string order_user_data_billing_address_moreField;
        
        private string order_user_data_billing_townField;
        
        private string order_user_data_billing_codeField;
        
        private string order_user_data_billing_countryField;
        
        private string order_user_data_billing_phoneField;
        
        private string order_user_data_delivery_nameField;
        
        private string order_user_data_delivery_surnameField;
        
        private string order_user_data_delivery_companyField;
        
        private string order_user_data_delivery_addressField;
        
        private string order_user_data_delivery_address_moreField;
        
        private string order_user_data_delivery_townField;
        
        private string order_user_data_delivery_codeField;
        
        private string order_user_data_delivery_countryField;
        
        private string order_user_data_delivery_phoneField;
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public System.DateTime created_at {
            get {
                return this.created_atField;
            }
            set {
                this.created_atField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string order_status_id {
            get {
                return this.order_status_idField;
            }
            set {
                this.order_status_idField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string sf_guard_user_id {
            get {
                return this.sf_guard_user_idField;
            }
            set {
                this.sf_guard_user_idField = value;
            }
        }
        
        public string client_email {
            get {
                return this.client_emailField;
            }
            set {
                this.client_emailField = value;
            }
        }
        
        public string order_currency_shortcut {
            get {
                return this.order_currency_shortcutField;
            }
            set {
                this.order_currency_shortcutField = value;
            }
        }
        
        public double total_amount {
            get {
                return this.total_amountField;
            }
            set {
                this.total_amountField = value;
            }
        }
        
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public string merchant_notes {
            get {
                return this.merchant_notesField;
            }
            set {
                this.merchant_notesField = value;
            }
        }
        
        public bool client_request_invoice {
            get {
                return this.client_request_invoiceField;
            }
            set {
                this.client_request_invoiceField = value;
            }
        }
        
        public string order_delivery_name {
            get {
                return this.order_delivery_nameField;
            }
            set {
                this.order_delivery_nameField = value;
            }
        }
        
        public double order_delivery_cost {
            get {
                return this.order_delivery_costField;
            }
            set {
                this.order_delivery_costField = value;
            }
        }
        
        public double order_delivery_tax {
            get {
                return this.order_delivery_taxField;
            }
            set {
                this.order_delivery_taxField = value;
            }
        }
        
        public string order_delivery_inpost {
            get {
                return this.order_delivery_inpostField;
            }
            set {
                this.order_delivery_inpostField = value;
            }
        }
        
        public string order_user_data_billing_name {
            get {
                return this.order_user_data_billing_nameField;
            }
            set {
                this.order_user_data_billing_nameField = value;
            }
        }
        
        public string order_user_data_billing_surname {
            get {
                return this.order_user_data_billing_surnameField;
            }
            set {
                this.order_user_data_billing_surnameField = value;
            }
        }
        
        public string order_user_data_billing_company {
            get {
                return this.order_user_data_billing_companyField;
            }
            set {
                this.order_user_data_billing_companyField = value;
            }
        }
        
        public string order_user_data_billing_vat_number {
            get {
                return this.order_user_data_billing_vat_numberField;
            }
            set {
                this.order_user_data_billing_vat_numberField = value;
            }
        }
        
        public string order_user_data_billing_address {
            get {
                return this.order_user_data_billing_addressField;
            }
            set {
                this.order_user_data_billing_addressField = value;
            }
        }
        
        public string order_user_data_billing_address_more {
            get {
                return this.order_user_data_billing_address_moreField;
            }
            set {
                this.order_user_data_billing_address_moreField = value;
            }
        }
        
        public string order_user_data_billing_town {
            get {
                return this.order_user_data_billing_townField;
            }
            set {
                this.order_user_data_billing_townField = value;
            }
        }
        
        public string order_user_data_billing_code {
            get {
                return this.order_user_data_billing_codeField;
            }
            set {
                this.order_user_data_billing_codeField = value;
            }
        }
        
        public string order_user_data_billing_country {
            get {
                return this.order_user_data_billing_countryField;
            }
            set {
                this.order_user_data_billing_countryField = value;
            }
        }
        
        public string order_user_data_billing_phone {
            get {
                return this.order_user_data_billing_phoneField;
            }
            set {
                this.order_user_data_billing_phoneField = value;
            }
        }
        
        public string order_user_data_delivery_name {
            get {
                return this.order_user_data_delivery_nameField;
            }
            set {
                this.order_user_data_delivery_nameField = value;
            }
        }
        
        public string order_user_data_delivery_surname {
            get {
                return this.order_user_data_delivery_surnameField;
            }
            set {
                this.order_user_data_delivery_surnameField = value;
            }
        }
        
        public string order_user_data_delivery_company {
            get {
                return this.order_user_data_delivery_companyField;
            }
            set {
                this.order_user_data_delivery_companyField = value;
            }
        }
        
        public string order_user_data_delivery_address {
            get {
                return this.order_user_data_delivery_addressField;
            }
            set {
                this.order_user_data_delivery_addressField = value;
            }
        }
        
        public string order_user_data_delivery_address_more {
            get {
                return this.order_user_data_delivery_address_moreField;
            }
            set {
                this.order_user_data_delivery_address_moreField = value;
            }
        }
        
        public string order_user_data_delivery_town {
            get {
                return this.order_user_data_delivery_townField;
            }
            set {
                this.order_user_data_delivery_townField = value;
            }
        }
        
        public string order_user_data_delivery_code {
            get {
                return this.order_user_data_delivery_codeField;
            }
            set {
                this.order_user_data_delivery_codeField = value;
            }
        }
        
        public string order_user_data_delivery_country {
            get {
                return this.order_user_data_delivery_countryField;
            }
            set {
                this.order_user_data_delivery_countryField = value;
            }
        }
        
        public string order_user_data_delivery_phone {
            get {
                return this.order_user_data_delivery_phoneField;
            }
            set {
                this.order_user_data_delivery_phoneField = value;
            }
        }
    }
}
