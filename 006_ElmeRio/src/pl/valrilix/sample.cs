namespace ElmeRio.pl.valrilix {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class OrderQuery {
        
        private System.Nullable<bool> haveShippingNumberField;
        
        private System.Nullable<bool> haveOuterSystemIdField;
        
        private System.Nullable<System.DateTime> createdLaterThanField;
        
        private System.Nullable<System.DateTime> createdSoonerThanField;
        
        private int[] inStateIdField;
        
        private string withOuterSystemIdField;
        
        private int pageSizeField;
        
        private int pageField;
        
        private int[] ordersIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> HaveShippingNumber {
            get {
                return this.haveShippingNumberField;
            }
            set {
                this.haveShippingNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> HaveOuterSystemId {
            get {
                return this.haveOuterSystemIdField;
            }
            set {
                this.haveOuterSystemIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> CreatedLaterThan {
            get {
                return this.createdLaterThanField;
            }
            set {
                this.createdLaterThanField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> CreatedSoonerThan {
            get {
                return this.createdSoonerThanField;
            }
            set {
                this.createdSoonerThanField = value;
            }
        }
        
        public int[] InStateId {
            get {
                return this.inStateIdField;
            }
            set {
                this.inStateIdField = value;
            }
        }
        
        public string WithOuterSystemId {
            get {
                return this.withOuterSystemIdField;
            }
            set {
                this.withOuterSystemIdField = value;
            }
        }
        
        public int PageSize {
            get {
                return this.pageSizeField;
            }
            set {
                this.pageSizeField = value;
            }
        }
        
        public int Page {
            get {
                return this.pageField;
            }
            set {
                this.pageField = value;
            }
        }
        
        public int[] OrdersId {
            get {
                return this.ordersIdField;
            }
            set {
                this.ordersIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class ProductUpdateResponse {
        
        private bool fieldsChangedField;
        
        private bool htmlDescriptionChangedField;
        
        private bool itemWasFoundField;
        
        private System.Nullable<int> productIdField;
        
        private string messageField;
        
        private string baseEANField;
        
        private string baseSKUField;
        
        public bool FieldsChanged {
            get {
                return this.fieldsChangedField;
            }
            set {
                this.fieldsChangedField = value;
            }
        }
        
        public bool HtmlDescriptionChanged {
            get {
                return this.htmlDescriptionChangedField;
            }
            set {
                this.htmlDescriptionChangedField = value;
            }
        }
        
        public bool ItemWasFound {
            get {
                return this.itemWasFoundField;
            }
            set {
                this.itemWasFoundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> ProductId {
            get {
                return this.productIdField;
            }
            set {
                this.productIdField = value;
            }
        }
        
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        public string BaseEAN {
            get {
                return this.baseEANField;
            }
            set {
                this.baseEANField = value;
            }
        }
        
        public string BaseSKU {
            get {
                return this.baseSKUField;
            }
            set {
                this.baseSKUField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class ProductUpdateStruct {
        
        private int productIdField;
        
        private System.Nullable<int> taxRateField;
        
        private System.Nullable<bool> activeField;
        
        private string nameField;
        
        private string producerNameField;
        
        private string fullHtmlDescriptionField;
        
        private string shortDescriptionField;
        
        private int[] categoryIdField;
        
        private int[] removeCategoryIdField;
        
        private System.Nullable<decimal> weightField;
        
        public int ProductId {
            get {
                return this.productIdField;
            }
            set {
                this.productIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> TaxRate {
            get {
                return this.taxRateField;
            }
            set {
                this.taxRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> Active {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string ProducerName {
            get {
                return this.producerNameField;
            }
            set {
                this.producerNameField = value;
            }
        }
        
        public string FullHtmlDescription {
            get {
                return this.fullHtmlDescriptionField;
            }
            set {
                this.fullHtmlDescriptionField = value;
            }
        }
        
        public string ShortDescription {
            get {
                return this.shortDescriptionField;
            }
            set {
                this.shortDescriptionField = value;
            }
        }
        
        public int[] CategoryId {
            get {
                return this.categoryIdField;
            }
            set {
                this.categoryIdField = value;
            }
        }
        
        public int[] RemoveCategoryId {
            get {
                return this.removeCategoryIdField;
            }
            set {
                this.removeCategoryIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<decimal> Weight {
            get {
                return this.weightField;
            }
            set {
                this.weightField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class ProductAddStruct {
        
        private bool activeField;
        
        private string nameField;
        
        private string baseSKUField;
        
        private string baseEANField;
        
        private decimal weightField;
        
        private string producerNameField;
        
        private int taxRateField;
        
        private string fullHtmlDescriptionField;
        
        private string shortDescriptionField;
        
        private int[] categoryIdField;
        
        public bool Active {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string BaseSKU {
            get {
                return this.baseSKUField;
            }
            set {
                this.baseSKUField = value;
            }
        }
        
        public string BaseEAN {
            get {
                return this.baseEANField;
            }
            set {
                this.baseEANField = value;
            }
        }
        
        public decimal Weight {
            get {
                return this.weightField;
            }
            set {
                this.weightField = value;
            }
        }
        
        public string ProducerName {
            get {
                return this.producerNameField;
            }
            set {
                this.producerNameField = value;
            }
        }
        
        public int TaxRate {
            get {
                return this.taxRateField;
            }
            set {
                this.taxRateField = value;
            }
        }
        
        public string FullHtmlDescription {
            get {
                return this.fullHtmlDescriptionField;
            }
            set {
                this.fullHtmlDescriptionField = value;
            }
        }
        
        public string ShortDescription {
            get {
                return this.shortDescriptionField;
            }
            set {
                this.shortDescriptionField = value;
            }
        }
        
        public int[] CategoryId {
            get {
                return this.categoryIdField;
            }
            set {
                this.categoryIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class ProductProducer {
        
        private int producerIdField;
        
        private string producerNameField;
        
        public int ProducerId {
            get {
                return this.producerIdField;
            }
            set {
                this.producerIdField = value;
            }
        }
        
        public string ProducerName {
            get {
                return this.producerNameField;
            }
            set {
                this.producerNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class Product {
        
        private int productIdField;
        
        private System.Nullable<int> producerIdField;
        
        private ProductProducer producerField;
        
        private ProductImage[] imagesListField;
        
        private ProductOption[] optionsListField;
        
        private decimal weightField;
        
        private decimal taxRateField;
        
        private string baseSKUField;
        
        private string baseEANField;
        
        private string nameField;
        
        private bool activeField;
        
        private string shortDescriptionField;
        
        private System.Nullable<int> availabilityStateField;
        
        public int ProductId {
            get {
                return this.productIdField;
            }
            set {
                this.productIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> ProducerId {
            get {
                return this.producerIdField;
            }
            set {
                this.producerIdField = value;
            }
        }
        
        public ProductProducer Producer {
            get {
                return this.producerField;
            }
            set {
                this.producerField = value;
            }
        }
        
        public ProductImage[] ImagesList {
            get {
                return this.imagesListField;
            }
            set {
                this.imagesListField = value;
            }
        }
        
        public ProductOption[] OptionsList {
            get {
                return this.optionsListField;
            }
            set {
                this.optionsListField = value;
            }
        }
        
        public decimal Weight {
            get {
                return this.weightField;
            }
            set {
                this.weightField = value;
            }
        }
        
        public decimal TaxRate {
            get {
                return this.taxRateField;
            }
            set {
                this.taxRateField = value;
            }
        }
        
        public string BaseSKU {
            get {
                return this.baseSKUField;
            }
            set {
                this.baseSKUField = value;
            }
        }
        
        public string BaseEAN {
            get {
                return this.baseEANField;
            }
            set {
                this.baseEANField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public bool Active {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
            }
        }
        
        public string ShortDescription {
            get {
                return this.shortDescriptionField;
            }
            set {
                this.shortDescriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> AvailabilityState {
            get {
                return this.availabilityStateField;
            }
            set {
                this.availabilityStateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class ProductImage {
        
        private int pictureIdField;
        
        private int productIdField;
        
        private string fileNameField;
        
        private string imageUrlField;
        
        private string sourceImageHashField;
        
        private int sortField;
        
        public int PictureId {
            get {
                return this.pictureIdField;
            }
            set {
                this.pictureIdField = value;
            }
        }
        
        public int ProductId {
            get {
                return this.productIdField;
            }
            set {
                this.productIdField = value;
            }
        }
        
        public string FileName {
            get {
                return this.fileNameField;
            }
            set {
                this.fileNameField = value;
            }
        }
        
        public string ImageUrl {
            get {
                return this.imageUrlField;
            }
            set {
                this.imageUrlField = value;
            }
        }
        
        public string SourceImageHash {
            get {
                return this.sourceImageHashField;
            }
            set {
                this.sourceImageHashField = value;
            }
        }
        
        public int Sort {
            get {
                return this.sortField;
            }
            set {
                this.sortField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class ProductOption {
        
        private ProductFeatureDictionary[] dictionariesField;
        
        private int productIdField;
        
        private int optionIdField;
        
        private string eANField;
        
        private string sKUField;
        
        private System.Nullable<decimal> catalogPriceGrossField;
        
        private int stockField;
        
        private decimal priceGrossField;
        
        public ProductFeatureDictionary[] Dictionaries {
            get {
                return this.dictionariesField;
            }
            set {
                this.dictionariesField = value;
            }
        }
        
        public int ProductId {
            get {
                return this.productIdField;
            }
            set {
                this.productIdField = value;
            }
        }
        
        public int OptionId {
            get {
                return this.optionIdField;
            }
            set {
                this.optionIdField = value;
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
        
        public string SKU {
            get {
                return this.sKUField;
            }
            set {
                this.sKUField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<decimal> CatalogPriceGross {
            get {
                return this.catalogPriceGrossField;
            }
            set {
                this.catalogPriceGrossField = value;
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
        
        public decimal PriceGross {
            get {
                return this.priceGrossField;
            }
            set {
                this.priceGrossField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class ProductQuery {
        
        private System.Nullable<int> categoryIdField;
        
        private System.Nullable<int> producerIdField;
        
        private string baseEANField;
        
        private string baseSKUField;
        
        private System.Nullable<bool> includeProductImagesField;
        
        private System.Nullable<bool> includeProductOptionsField;
        
        private System.Nullable<bool> activeField;
        
        private int pageSizeField;
        
        private int pageField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> CategoryId {
            get {
                return this.categoryIdField;
            }
            set {
                this.categoryIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> ProducerId {
            get {
                return this.producerIdField;
            }
            set {
                this.producerIdField = value;
            }
        }
        
        public string BaseEAN {
            get {
                return this.baseEANField;
            }
            set {
                this.baseEANField = value;
            }
        }
        
        public string BaseSKU {
            get {
                return this.baseSKUField;
            }
            set {
                this.baseSKUField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> IncludeProductImages {
            get {
                return this.includeProductImagesField;
            }
            set {
                this.includeProductImagesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> IncludeProductOptions {
            get {
                return this.includeProductOptionsField;
            }
            set {
                this.includeProductOptionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<bool> Active {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
            }
        }
        
        public int PageSize {
            get {
                return this.pageSizeField;
            }
            set {
                this.pageSizeField = value;
            }
        }
        
        public int Page {
            get {
                return this.pageField;
            }
            set {
                this.pageField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class OptionUpdateResponse {
        
        private bool stockChangedField;
        
        private bool fieldsChangedField;
        
        private bool itemWasFoundField;
        
        private System.Nullable<int> optionIdField;
        
        private System.Nullable<int> productIdField;
        
        private string sKUField;
        
        private string eANField;
        
        private string messageField;
        
        public bool StockChanged {
            get {
                return this.stockChangedField;
            }
            set {
                this.stockChangedField = value;
            }
        }
        
        public bool FieldsChanged {
            get {
                return this.fieldsChangedField;
            }
            set {
                this.fieldsChangedField = value;
            }
        }
        
        public bool ItemWasFound {
            get {
                return this.itemWasFoundField;
            }
            set {
                this.itemWasFoundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> OptionId {
            get {
                return this.optionIdField;
            }
            set {
                this.optionIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> ProductId {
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
        
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
    }
}
