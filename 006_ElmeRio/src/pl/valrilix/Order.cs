namespace ElmeRio.pl.valrilix {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class Order {
        
        private OrderItem[] itemsField;
        
        private decimal shipmentTaxRateField;
        
        private PaymentDetail paymentField;
        
        private DeliveryDetail deliveryField;
        
        private string outerSystemIdField;
        
        private string billingDocumentTypeField;
        
        private int stateIdField;
        
        private int orderIdField;
        
        private string emailField;
        
        private string billingTaxIdentifierField;
        
        private string billingCompanyField;
        
        private string billingSecondNameField;
        
        private string billingFirstNameField;
        
        private string billingAddresField;
        
        private string billingAddres2Field;
        
        private string billingAddres3Field;
        
        private decimal orderWeightField;
        
        private string billingCityField;
        
        private string billingPostalField;
        
        private string billingPhoneField;
        
        private string deliveryFirstNameField;
        
        private string deliveryLastNameField;
        
        private string deliveryAddressField;
        
        private string deliveryAddress2Field;
        
        private string deliveryAddress3Field;
        
        private string deliveryCityField;
        
        private string deliveryPostalCodeField;
        
        private string deliveryPhoneField;
        
        private string shippingNumberField;
        
        private string pickupPointJSONField;
        
        private System.DateTime createdOnField;
        
        private string customerNotesField;
        
        private decimal orderPaymentBalanceField;
        
        private decimal shipmentPriceGrossField;
        
        /// <remarks/>
        public OrderItem[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        public decimal ShipmentTaxRate {
            get {
                return this.shipmentTaxRateField;
            }
            set {
                this.shipmentTaxRateField = value;
            }
        }
        
        /// <remarks/>
        public PaymentDetail Payment {
            get {
                return this.paymentField;
            }
            set {
                this.paymentField = value;
            }
        }
        
        /// <remarks/>
        public DeliveryDetail Delivery {
            get {
                return this.deliveryField;
            }
            set {
                this.deliveryField = value;
            }
        }
        
        /// <remarks/>
        public string OuterSystemId {
            get {
                return this.outerSystemIdField;
            }
            set {
                this.outerSystemIdField = value;
            }
        }
        
        /// <remarks/>
        public string BillingDocumentType {
            get {
                return this.billingDocumentTypeField;
            }
            set {
                this.billingDocumentTypeField = value;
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
        public int OrderId {
            get {
                return this.orderIdField;
            }
            set {
                this.orderIdField = value;
            }
        }
        
        /// <remarks/>
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        /// <remarks/>
        public string BillingTaxIdentifier {
            get {
                return this.billingTaxIdentifierField;
            }
            set {
                this.billingTaxIdentifierField = value;
            }
        }
        
        /// <remarks/>
        public string BillingCompany {
            get {
                return this.billingCompanyField;
            }
            set {
                this.billingCompanyField = value;
            }
        }
        
        /// <remarks/>
        public string BillingSecondName {
            get {
                return this.billingSecondNameField;
            }
            set {
                this.billingSecondNameField = value;
            }
        }
        
        /// <remarks/>
        public string BillingFirstName {
            get {
                return this.billingFirstNameField;
            }
            set {
                this.billingFirstNameField = value;
            }
        }
        
        /// <remarks/>
        public string BillingAddres {
            get {
                return this.billingAddresField;
            }
            set {
                this.billingAddresField = value;
            }
        }
        
        /// <remarks/>
        public string BillingAddres2 {
            get {
                return this.billingAddres2Field;
            }
            set {
                this.billingAddres2Field = value;
            }
        }
        
        /// <remarks/>
        public string BillingAddres3 {
            get {
                return this.billingAddres3Field;
            }
            set {
                this.billingAddres3Field = value;
            }
        }
        
        /// <remarks/>
        public decimal OrderWeight {
            get {
                return this.orderWeightField;
            }
            set {
                this.orderWeightField = value;
            }
        }
        
        /// <remarks/>
        public string BillingCity {
            get {
                return this.billingCityField;
            }
            set {
                this.billingCityField = value;
            }
        }
        
        /// <remarks/>
        public string BillingPostal {
            get {
                return this.billingPostalField;
            }
            set {
                this.billingPostalField = value;
            }
        }
        
        /// <remarks/>
        public string BillingPhone {
            get {
                return this.billingPhoneField;
            }
            set {
                this.billingPhoneField = value;
            }
        }
        
        /// <remarks/>
        public string DeliveryFirstName {
            get {
                return this.deliveryFirstNameField;
            }
            set {
                this.deliveryFirstNameField = value;
            }
        }
        
        /// <remarks/>
        public string DeliveryLastName {
            get {
                return this.deliveryLastNameField;
            }
            set {
                this.deliveryLastNameField = value;
            }
        }
        
        /// <remarks/>
        public string DeliveryAddress {
            get {
                return this.deliveryAddressField;
            }
            set {
                this.deliveryAddressField = value;
            }
        }
        
        /// <remarks/>
        public string DeliveryAddress2 {
            get {
                return this.deliveryAddress2Field;
            }
            set {
                this.deliveryAddress2Field = value;
            }
        }
        
        /// <remarks/>
        public string DeliveryAddress3 {
            get {
                return this.deliveryAddress3Field;
            }
            set {
                this.deliveryAddress3Field = value;
            }
        }
        
        /// <remarks/>
        public string DeliveryCity {
            get {
                return this.deliveryCityField;
            }
            set {
                this.deliveryCityField = value;
            }
        }
        
        /// <remarks/>
        public string DeliveryPostalCode {
            get {
                return this.deliveryPostalCodeField;
            }
            set {
                this.deliveryPostalCodeField = value;
            }
        }
        
        /// <remarks/>
        public string DeliveryPhone {
            get {
                return this.deliveryPhoneField;
            }
            set {
                this.deliveryPhoneField = value;
            }
        }
        
        /// <remarks/>
        public string ShippingNumber {
            get {
                return this.shippingNumberField;
            }
            set {
                this.shippingNumberField = value;
            }
        }
        
        /// <remarks/>
        public string PickupPointJSON {
            get {
                return this.pickupPointJSONField;
            }
            set {
                this.pickupPointJSONField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime CreatedOn {
            get {
                return this.createdOnField;
            }
            set {
                this.createdOnField = value;
            }
        }
        
        /// <remarks/>
        public string CustomerNotes {
            get {
                return this.customerNotesField;
            }
            set {
                this.customerNotesField = value;
            }
        }
        
        /// <remarks/>
        public decimal OrderPaymentBalance {
            get {
                return this.orderPaymentBalanceField;
            }
            set {
                this.orderPaymentBalanceField = value;
            }
        }
        
        /// <remarks/>
        public decimal ShipmentPriceGross {
            get {
                return this.shipmentPriceGrossField;
            }
            set {
                this.shipmentPriceGrossField = value;
            }
        }
    }
}
