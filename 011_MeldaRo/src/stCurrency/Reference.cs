namespace MeldaRo.stCurrency {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="StWebApiBinding", Namespace="urn:StWebApi")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(GetCurrencyListResponse))]
    public partial class StWebApiSoapServer : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public StWebApiSoapServer() {
            this.Url = "http://integrations.webshop.example/backend.php/currency/soap";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetCurrencyListResponse")]
        public GetCurrencyListResponse[] GetCurrencyList(
                    [System.Xml.Serialization.SoapElementAttribute("GetCurrencyList")] GetCurrencyList GetCurrencyList1) {
            object[] results = this.Invoke("GetCurrencyList", new object[] {
                        GetCurrencyList1});
            return ((GetCurrencyListResponse[])(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    public partial class GetCurrencyList {
        
        private string _session_hashField;
        
        private string _offsetField;
        
        private string _limitField;
        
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
        public string _offset {
            get {
                return this._offsetField;
            }
            set {
                this._offsetField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string _limit {
            get {
                return this._limitField;
            }
            set {
                this._limitField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    public partial class GetCurrencyListResponse {
        
        private string idField;
        
        private string nameField;
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
}
