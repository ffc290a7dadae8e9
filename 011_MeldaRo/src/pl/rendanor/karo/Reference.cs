namespace MeldaRo.pl.rendanor.karo {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="StWebApiBinding", Namespace="urn:StWebApi")]
    public partial class StWebApiSoapServer : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public StWebApiSoapServer() {
            this.Url = "http://integrations.webshop.example/backend.php/aaWarehouses/soap";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("UpdateWarehouseProductStockResponse")]
        public UpdateWarehouseProductStockResponse UpdateWarehouseProductStock(
                    [System.Xml.Serialization.SoapElementAttribute("UpdateWarehouseProductStock")] UpdateWarehouseProductStock UpdateWarehouseProductStock1) {
            object[] results = this.Invoke("UpdateWarehouseProductStock", new object[] {
                        UpdateWarehouseProductStock1});
            return ((UpdateWarehouseProductStockResponse)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    public partial class UpdateWarehouseProductStock {
        
        private string _session_hashField;
        
        private string product_idField;
        
        private string warehouse_idField;
        
        private double stockField;
        
        private bool stockFieldSpecified;
        
        /// <remarks/>
        public string _session_hash {
            get {
                return this._session_hashField;
            }
            set {
                this._session_hashField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string product_id {
            get {
                return this.product_idField;
            }
            set {
                this.product_idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string warehouse_id {
            get {
                return this.warehouse_idField;
            }
            set {
                this.warehouse_idField = value;
            }
        }
        
        /// <remarks/>
        public double stock {
            get {
                return this.stockField;
            }
            set {
                this.stockField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool stockSpecified {
            get {
                return this.stockFieldSpecified;
            }
            set {
                this.stockFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    public partial class UpdateWarehouseProductStockResponse {
        
    }
}
