namespace ElmeRio.pl.valrilix {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class OrderItem {
        
        private decimal taxRateField;
        
        private decimal? appliedDiscountPercentField;
        
        private string nameField;
        
        private string sKUField;
        
        private string eANField;
        
        private decimal unitWeightField;
        
        private decimal totalWeightField;
        
        private int productIdField;
        
        private int optionIdField;
        
        private decimal unitPriceGrossField;
        
        private int quantityField;
        
        private decimal totalPriceGrossField;
        
        /// <remarks/>
        public decimal TaxRate {
            get {
                return this.taxRateField;
            }
            set {
                this.taxRateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public decimal? AppliedDiscountPercent {
            get {
                return this.appliedDiscountPercentField;
            }
            set {
                this.appliedDiscountPercentField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string SKU {
            get {
                return this.sKUField;
            }
            set {
                this.sKUField = value;
            }
        }
        
        /// <remarks/>
        public string EAN {
            get {
                return this.eANField;
            }
            set {
                this.eANField = value;
            }
        }
        
        /// <remarks/>
        public decimal UnitWeight {
            get {
                return this.unitWeightField;
            }
            set {
                this.unitWeightField = value;
            }
        }
        
        /// <remarks/>
        public decimal TotalWeight {
            get {
                return this.totalWeightField;
            }
            set {
                this.totalWeightField = value;
            }
        }
        
        /// <remarks/>
        public int ProductId {
            get {
                return this.productIdField;
            }
            set {
                this.productIdField = value;
            }
        }
        
        /// <remarks/>
        public int OptionId {
            get {
                return this.optionIdField;
            }
            set {
                this.optionIdField = value;
            }
        }
        
        /// <remarks/>
        public decimal UnitPriceGross {
            get {
                return this.unitPriceGrossField;
            }
            set {
                this.unitPriceGrossField = value;
            }
        }
        
        /// <remarks/>
        public int Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        /// <remarks/>
        public decimal TotalPriceGross {
            get {
                return this.totalPriceGrossField;
            }
            set {
                this.totalPriceGrossField = value;
            }
        }
    }
}
