namespace MeldaRo.stPaymentType {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="StWebApiBinding", Namespace="urn:StWebApi")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(GetPaymentTypeListResponse))]
    public partial class StWebApiSoapServer : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public StWebApiSoapServer() {
            this.Url = "http://integrations.webshop.example/backend.php/payment-type/soap";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetPaymentTypeListResponse")]
        public GetPaymentTypeListResponse[] GetPaymentTypeList(
                    [System.Xml.Serialization.SoapElementAttribute("GetPaymentTypeList")] GetPaymentTypeList GetPaymentTypeList1) {
            object[] results = this.Invoke("GetPaymentTypeList", new object[] {
                        GetPaymentTypeList1});
            return ((GetPaymentTypeListResponse[])(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    public partial class GetPaymentTypeList {
        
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
    public partial class GetPaymentTypeListResponse {
        
        private string nameField;
        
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
