namespace MeldaRo.stOrder {
    using System.Xml.Serialization;

    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OrderProductType {
    }
}
