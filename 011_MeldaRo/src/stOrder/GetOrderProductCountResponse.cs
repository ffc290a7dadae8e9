namespace MeldaRo.stOrder {
    using System.Xml.Serialization;

    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetOrderProductCountResponse {
        private string _countField;
        
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string _count {
            get {
                return this._countField;
            }
            set {
                this._countField = value;
            }
        }
    }
}
