namespace ElmeRio.pl.valrilix {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ValriLixAPISoap", Namespace="http://valrilix.pl/soapapi")]
    public partial class ValriLixAPI : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public ValriLixAPI() {
            this.Url = global::ElmeRio.Properties.Settings.Default.Valrilix_pl_valrilix_ValriLixAPI;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://valrilix.pl/soapapi/OrdersStatesList", RequestNamespace="http://valrilix.pl/soapapi", ResponseNamespace="http://valrilix.pl/soapapi", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OrderState[] OrdersStatesList() {
            object[] results = this.Invoke("OrdersStatesList", new object[0]);
            return ((OrderState[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://valrilix.pl/soapapi/OrdersList", RequestNamespace="http://valrilix.pl/soapapi", ResponseNamespace="http://valrilix.pl/soapapi", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Order[] OrdersList(OrderQuery query) {
            object[] results = this.Invoke("OrdersList", new object[] {
                        query});
            return ((Order[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://valrilix.pl/soapapi/ProductsList", RequestNamespace="http://valrilix.pl/soapapi", ResponseNamespace="http://valrilix.pl/soapapi", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Product[] ProductsList(ProductQuery query) {
            object[] results = this.Invoke("ProductsList", new object[] {
                        query});
            return ((Product[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://valrilix.pl/soapapi/ProductAdd", RequestNamespace="http://valrilix.pl/soapapi", ResponseNamespace="http://valrilix.pl/soapapi", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ProductAdd(ProductAddStruct product) {
            object[] results = this.Invoke("ProductAdd", new object[] {
                        product});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://valrilix.pl/soapapi/AddBasicOption", RequestNamespace="http://valrilix.pl/soapapi", ResponseNamespace="http://valrilix.pl/soapapi", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ProductOption AddBasicOption(OptionAddRequest request) {
            object[] results = this.Invoke("AddBasicOption", new object[] {
                        request});
            return ((ProductOption)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://valrilix.pl/soapapi/OptionsStockAndPriceUpdate", RequestNamespace="http://valrilix.pl/soapapi", ResponseNamespace="http://valrilix.pl/soapapi", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OptionUpdateResponse[] OptionsStockAndPriceUpdate(OptionUpdateRequest[] requests) {
            object[] results = this.Invoke("OptionsStockAndPriceUpdate", new object[] {
                        requests});
            return ((OptionUpdateResponse[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://valrilix.pl/soapapi/ProductUpdate", RequestNamespace="http://valrilix.pl/soapapi", ResponseNamespace="http://valrilix.pl/soapapi", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ProductUpdateResponse[] ProductUpdate(ProductUpdateStruct[] products) {
            object[] results = this.Invoke("ProductUpdate", new object[] {
                        products});
            return ((ProductUpdateResponse[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://valrilix.pl/soapapi/OrderUpdate", RequestNamespace="http://valrilix.pl/soapapi", ResponseNamespace="http://valrilix.pl/soapapi", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void OrderUpdate(OrderUpdateQuery query) {
            this.Invoke("OrderUpdate", new object[] {
                        query});
        }
    }
}
