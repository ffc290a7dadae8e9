namespace MeldaRo.stProducer {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="StWebApiBinding", Namespace="urn:StWebApi")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(GetProducerListResponse))]
    public partial class StWebApiSoapServer : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public StWebApiSoapServer() {
            this.Url = "http://integrations.webshop.example/backend.php/producer/soap";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetProducerListResponse")]
        public GetProducerListResponse[] GetProducerList(
                    [System.Xml.Serialization.SoapElementAttribute("GetProducerList")] GetProducerList GetProducerList1) {
            object[] results = this.Invoke("GetProducerList", new object[] {
                        GetProducerList1});
            return ((GetProducerListResponse[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("AddProducerResponse")]
        public AddProducerResponse AddProducer(
                    [System.Xml.Serialization.SoapElementAttribute("AddProducer")] AddProducer AddProducer1) {
            object[] results = this.Invoke("AddProducer", new object[] {
                        AddProducer1});
            return ((AddProducerResponse)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    public partial class GetProducerList {
        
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
    public partial class GetProducerListResponse {
        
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    public partial class AddProducer {
        
        private string _session_hashField;
        
        private string nameField;
        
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
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    public partial class AddProducerResponse {
        
        private string idField;
        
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
    }
}
