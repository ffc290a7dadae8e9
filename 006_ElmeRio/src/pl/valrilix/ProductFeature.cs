namespace ElmeRio.pl.valrilix {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://valrilix.pl/soapapi")]
    public class ProductFeature {
        
        private ProductFeatureDictionary[] dictionariesField;
        
        private string featureNameField;
        
        private int featureIdField;
        
        /// <remarks/>
        public ProductFeatureDictionary[] Dictionaries {
            get {
                return this.dictionariesField;
            }
            set {
                this.dictionariesField = value;
            }
        }
        
        /// <remarks/>
        public string FeatureName {
            get {
                return this.featureNameField;
            }
            set {
                this.featureNameField = value;
            }
        }
        
        /// <remarks/>
        public int FeatureId {
            get {
                return this.featureIdField;
            }
            set {
                this.featureIdField = value;
            }
        }
    }
}
