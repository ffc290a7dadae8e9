namespace MeldaRo.stOrder {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    public class AddOrder {
        
        private string _session_hashField;
        
        private string _cultureField;
        
        private string currencyField;
        
        private OrderUserType userField;
        
        private OrderProductType[] productsField;
        
        private OrderDeliveryType deliveryField;
        
        private OrderPaymentType[] paymentsField;
        
        private string is_confirmedField;
        
        private string status_idField;
        
        private bool client_request_invoiceField;
        
        private bool client_request_invoiceFieldSpecified;
        
        private string merchant_notesField;
        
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
        public string _culture {
            get {
                return this._cultureField;
            }
            set {
                this._cultureField = value;
            }
        }
        
        /// <remarks/>
        public string currency {
            get {
                return this.currencyField;
            }
            set {
                this.currencyField = value;
            }
        }
        
        /// <remarks/>
        public OrderUserType user {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        /// <remarks/>
        public OrderProductType[] products {
            get {
                return this.productsField;
            }
            set {
                this.productsField = value;
            }
        }
        
        /// <remarks/>
        public OrderDeliveryType delivery {
            get {
                return this.deliveryField;
            }
            set {
                this.deliveryField = value;
            }
        }
        
        /// <remarks/>
        public OrderPaymentType[] payments {
            get {
                return this.paymentsField;
            }
            set {
                this.paymentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string is_confirmed {
            get {
                return this.is_confirmedField;
            }
            set {
                this.is_confirmedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElementAttribute(DataType="integer")]
        public string status_id {
            get {
                return this.status_idField;
            }
            set {
                this.status_idField = value;
            }
        }
        
        /// <remarks/>
        public bool client_request_invoice {
            get {
                return this.client_request_invoiceField;
            }
            set {
                this.client_request_invoiceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        public bool client_request_invoiceSpecified {
            get {
                return this.client_request_invoiceFieldSpecified;
            }
            set {
                this.client_request_invoiceFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public string merchant_notes {
            get {
                return this.merchant_notesField;
            }
            set {
                this.merchant_notesField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:StWebApi")]
    public class OrderUserType {
        
        private string emailField;
        
        private OrderUserDataType billingField;
        
        private OrderUserDataType deliveryField;
        
        /// <remarks/>
        public string email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        /// <remarks/>
        public OrderUserDataType billing {
            get {
                return this.billingField;
            }
            set {
                this.billingField = value;
            }
        }
        
        /// <remarks/>
        public OrderUserDataType delivery {
            get {
                return this.deliveryField;
            }
            set {
                this.deliveryField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="StWebApiBinding", Namespace="urn:StWebApi")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(GetOrderStatusListResponse))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(OrderProductSetType))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(GetOrderProductListResponse))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(GetOrderPaymentResponse))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(GetOrderListByUserResponse))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(GetOrderListResponse))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(OrderPaymentType))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(OrderProductType))]
    public class StWebApiSoapServer : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback AddOrderOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOrderListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOrderListByUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOrderOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOrderByNumberOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOrderCountOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOrderPaymentOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOrderProductCountOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOrderProductListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOrderStatusListOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetOrderPaymentStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateOrderOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateOrderStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateOrderDeliveryNumberOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public StWebApiSoapServer() {
            this.Url = "http://integrations.webshop.example/backend.php/order/soap";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event AddOrderCompletedEventHandler AddOrderCompleted;
        
        /// <remarks/>
        public event GetOrderListCompletedEventHandler GetOrderListCompleted;
        
        /// <remarks/>
        public event GetOrderListByUserCompletedEventHandler GetOrderListByUserCompleted;
        
        /// <remarks/>
        public event GetOrderCompletedEventHandler GetOrderCompleted;
        
        /// <remarks/>
        public event GetOrderByNumberCompletedEventHandler GetOrderByNumberCompleted;
        
        /// <remarks/>
        public event GetOrderCountCompletedEventHandler GetOrderCountCompleted;
        
        /// <remarks/>
        public event GetOrderPaymentCompletedEventHandler GetOrderPaymentCompleted;
        
        /// <remarks/>
        public event GetOrderProductCountCompletedEventHandler GetOrderProductCountCompleted;
        
        /// <remarks/>
        public event GetOrderProductListCompletedEventHandler GetOrderProductListCompleted;
        
        /// <remarks/>
        public event GetOrderStatusListCompletedEventHandler GetOrderStatusListCompleted;
        
        /// <remarks/>
        public event SetOrderPaymentStatusCompletedEventHandler SetOrderPaymentStatusCompleted;
        
        /// <remarks/>
        public event UpdateOrderCompletedEventHandler UpdateOrderCompleted;
        
        /// <remarks/>
        public event UpdateOrderStatusCompletedEventHandler UpdateOrderStatusCompleted;
        
        /// <remarks/>
        public event UpdateOrderDeliveryNumberCompletedEventHandler UpdateOrderDeliveryNumberCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("AddOrderResponse")]
        public AddOrderResponse AddOrder(
                    [System.Xml.Serialization.SoapElementAttribute("AddOrder")] AddOrder AddOrder1) {
            object[] results = this.Invoke("AddOrder", new object[] {
                        AddOrder1});
            return ((AddOrderResponse)(results[0]));
        }
        
        /// <remarks/>
        public void AddOrderAsync(AddOrder AddOrder1) {
            this.AddOrderAsync(AddOrder1, null);
        }
        
        /// <remarks/>
        public void AddOrderAsync(AddOrder AddOrder1, object userState) {
            if ((this.AddOrderOperationCompleted == null)) {
                this.AddOrderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddOrderOperationCompleted);
            }
            this.InvokeAsync("AddOrder", new object[] {
                        AddOrder1}, this.AddOrderOperationCompleted, userState);
        }
        
        private void OnAddOrderOperationCompleted(object arg) {
            if ((this.AddOrderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddOrderCompleted(this, new AddOrderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetOrderListResponse")]
        public GetOrderListResponse[] GetOrderList(
                    [System.Xml.Serialization.SoapElementAttribute("GetOrderList")] GetOrderList GetOrderList1) {
            object[] results = this.Invoke("GetOrderList", new object[] {
                        GetOrderList1});
            return ((GetOrderListResponse[])(results[0]));
        }
        
        /// <remarks/>
        public void GetOrderListAsync(GetOrderList GetOrderList1) {
            this.GetOrderListAsync(GetOrderList1, null);
        }
        
        /// <remarks/>
        public void GetOrderListAsync(GetOrderList GetOrderList1, object userState) {
            if ((this.GetOrderListOperationCompleted == null)) {
                this.GetOrderListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOrderListOperationCompleted);
            }
            this.InvokeAsync("GetOrderList", new object[] {
                        GetOrderList1}, this.GetOrderListOperationCompleted, userState);
        }
        
        private void OnGetOrderListOperationCompleted(object arg) {
            if ((this.GetOrderListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOrderListCompleted(this, new GetOrderListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetOrderListByUserResponse")]
        public GetOrderListByUserResponse[] GetOrderListByUser(
                    [System.Xml.Serialization.SoapElementAttribute("GetOrderListByUser")] GetOrderListByUser GetOrderListByUser1) {
            object[] results = this.Invoke("GetOrderListByUser", new object[] {
                        GetOrderListByUser1});
            return ((GetOrderListByUserResponse[])(results[0]));
        }
        
        /// <remarks/>
        public void GetOrderListByUserAsync(GetOrderListByUser GetOrderListByUser1) {
            this.GetOrderListByUserAsync(GetOrderListByUser1, null);
        }
        
        /// <remarks/>
        public void GetOrderListByUserAsync(GetOrderListByUser GetOrderListByUser1, object userState) {
            if ((this.GetOrderListByUserOperationCompleted == null)) {
                this.GetOrderListByUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOrderListByUserOperationCompleted);
            }
            this.InvokeAsync("GetOrderListByUser", new object[] {
                        GetOrderListByUser1}, this.GetOrderListByUserOperationCompleted, userState);
        }
        
        private void OnGetOrderListByUserOperationCompleted(object arg) {
            if ((this.GetOrderListByUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOrderListByUserCompleted(this, new GetOrderListByUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetOrderResponse")]
        public GetOrderResponse GetOrder(
                    [System.Xml.Serialization.SoapElementAttribute("GetOrder")] GetOrder GetOrder1) {
            object[] results = this.Invoke("GetOrder", new object[] {
                        GetOrder1});
            return ((GetOrderResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetOrderAsync(GetOrder GetOrder1) {
            this.GetOrderAsync(GetOrder1, null);
        }
        
        /// <remarks/>
        public void GetOrderAsync(GetOrder GetOrder1, object userState) {
            if ((this.GetOrderOperationCompleted == null)) {
                this.GetOrderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOrderOperationCompleted);
            }
            this.InvokeAsync("GetOrder", new object[] {
                        GetOrder1}, this.GetOrderOperationCompleted, userState);
        }
        
        private void OnGetOrderOperationCompleted(object arg) {
            if ((this.GetOrderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOrderCompleted(this, new GetOrderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetOrderByNumberResponse")]
        public GetOrderByNumberResponse GetOrderByNumber(
                    [System.Xml.Serialization.SoapElementAttribute("GetOrderByNumber")] GetOrderByNumber GetOrderByNumber1) {
            object[] results = this.Invoke("GetOrderByNumber", new object[] {
                        GetOrderByNumber1});
            return ((GetOrderByNumberResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetOrderByNumberAsync(GetOrderByNumber GetOrderByNumber1) {
            this.GetOrderByNumberAsync(GetOrderByNumber1, null);
        }
        
        /// <remarks/>
        public void GetOrderByNumberAsync(GetOrderByNumber GetOrderByNumber1, object userState) {
            if ((this.GetOrderByNumberOperationCompleted == null)) {
                this.GetOrderByNumberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOrderByNumberOperationCompleted);
            }
            this.InvokeAsync("GetOrderByNumber", new object[] {
                        GetOrderByNumber1}, this.GetOrderByNumberOperationCompleted, userState);
        }
        
        private void OnGetOrderByNumberOperationCompleted(object arg) {
            if ((this.GetOrderByNumberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOrderByNumberCompleted(this, new GetOrderByNumberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetOrderCountResponse")]
        public GetOrderCountResponse GetOrderCount(
                    [System.Xml.Serialization.SoapElementAttribute("GetOrderCount")] GetOrderCount GetOrderCount1) {
            object[] results = this.Invoke("GetOrderCount", new object[] {
                        GetOrderCount1});
            return ((GetOrderCountResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetOrderCountAsync(GetOrderCount GetOrderCount1) {
            this.GetOrderCountAsync(GetOrderCount1, null);
        }
        
        /// <remarks/>
        public void GetOrderCountAsync(GetOrderCount GetOrderCount1, object userState) {
            if ((this.GetOrderCountOperationCompleted == null)) {
                this.GetOrderCountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOrderCountOperationCompleted);
            }
            this.InvokeAsync("GetOrderCount", new object[] {
                        GetOrderCount1}, this.GetOrderCountOperationCompleted, userState);
        }
        
        private void OnGetOrderCountOperationCompleted(object arg) {
            if ((this.GetOrderCountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOrderCountCompleted(this, new GetOrderCountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetOrderPaymentResponse")]
        public GetOrderPaymentResponse[] GetOrderPayment(
                    [System.Xml.Serialization.SoapElementAttribute("GetOrderPayment")] GetOrderPayment GetOrderPayment1) {
            object[] results = this.Invoke("GetOrderPayment", new object[] {
                        GetOrderPayment1});
            return ((GetOrderPaymentResponse[])(results[0]));
        }
        
        /// <remarks/>
        public void GetOrderPaymentAsync(GetOrderPayment GetOrderPayment1) {
            this.GetOrderPaymentAsync(GetOrderPayment1, null);
        }
        
        /// <remarks/>
        public void GetOrderPaymentAsync(GetOrderPayment GetOrderPayment1, object userState) {
            if ((this.GetOrderPaymentOperationCompleted == null)) {
                this.GetOrderPaymentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOrderPaymentOperationCompleted);
            }
            this.InvokeAsync("GetOrderPayment", new object[] {
                        GetOrderPayment1}, this.GetOrderPaymentOperationCompleted, userState);
        }
        
        private void OnGetOrderPaymentOperationCompleted(object arg) {
            if ((this.GetOrderPaymentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOrderPaymentCompleted(this, new GetOrderPaymentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetOrderProductCountResponse")]
        public GetOrderProductCountResponse GetOrderProductCount(
                    [System.Xml.Serialization.SoapElementAttribute("GetOrderProductCount")] GetOrderProductCount GetOrderProductCount1) {
            object[] results = this.Invoke("GetOrderProductCount", new object[] {
                        GetOrderProductCount1});
            return ((GetOrderProductCountResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetOrderProductCountAsync(GetOrderProductCount GetOrderProductCount1) {
            this.GetOrderProductCountAsync(GetOrderProductCount1, null);
        }
        
        /// <remarks/>
        public void GetOrderProductCountAsync(GetOrderProductCount GetOrderProductCount1, object userState) {
            if ((this.GetOrderProductCountOperationCompleted == null)) {
                this.GetOrderProductCountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOrderProductCountOperationCompleted);
            }
            this.InvokeAsync("GetOrderProductCount", new object[] {
                        GetOrderProductCount1}, this.GetOrderProductCountOperationCompleted, userState);
        }
        
        private void OnGetOrderProductCountOperationCompleted(object arg) {
            if ((this.GetOrderProductCountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOrderProductCountCompleted(this, new GetOrderProductCountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetOrderProductListResponse")]
        public GetOrderProductListResponse[] GetOrderProductList(
                    [System.Xml.Serialization.SoapElementAttribute("GetOrderProductList")] GetOrderProductList GetOrderProductList1) {
            object[] results = this.Invoke("GetOrderProductList", new object[] {
                        GetOrderProductList1});
            return ((GetOrderProductListResponse[])(results[0]));
        }
        
        /// <remarks/>
        public void GetOrderProductListAsync(GetOrderProductList GetOrderProductList1) {
            this.GetOrderProductListAsync(GetOrderProductList1, null);
        }
        
        /// <remarks/>
        public void GetOrderProductListAsync(GetOrderProductList GetOrderProductList1, object userState) {
            if ((this.GetOrderProductListOperationCompleted == null)) {
                this.GetOrderProductListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOrderProductListOperationCompleted);
            }
            this.InvokeAsync("GetOrderProductList", new object[] {
                        GetOrderProductList1}, this.GetOrderProductListOperationCompleted, userState);
        }
        
        private void OnGetOrderProductListOperationCompleted(object arg) {
            if ((this.GetOrderProductListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOrderProductListCompleted(this, new GetOrderProductListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("GetOrderStatusListResponse")]
        public GetOrderStatusListResponse[] GetOrderStatusList(
                    [System.Xml.Serialization.SoapElementAttribute("GetOrderStatusList")] GetOrderStatusList GetOrderStatusList1) {
            object[] results = this.Invoke("GetOrderStatusList", new object[] {
                        GetOrderStatusList1});
            return ((GetOrderStatusListResponse[])(results[0]));
        }
        
        /// <remarks/>
        public void GetOrderStatusListAsync(GetOrderStatusList GetOrderStatusList1) {
            this.GetOrderStatusListAsync(GetOrderStatusList1, null);
        }
        
        /// <remarks/>
        public void GetOrderStatusListAsync(GetOrderStatusList GetOrderStatusList1, object userState) {
            if ((this.GetOrderStatusListOperationCompleted == null)) {
                this.GetOrderStatusListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOrderStatusListOperationCompleted);
            }
            this.InvokeAsync("GetOrderStatusList", new object[] {
                        GetOrderStatusList1}, this.GetOrderStatusListOperationCompleted, userState);
        }
        
        private void OnGetOrderStatusListOperationCompleted(object arg) {
            if ((this.GetOrderStatusListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOrderStatusListCompleted(this, new GetOrderStatusListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("SetOrderPaymentStatusResponse")]
        public SetOrderPaymentStatusResponse SetOrderPaymentStatus(
                    [System.Xml.Serialization.SoapElementAttribute("SetOrderPaymentStatus")] SetOrderPaymentStatus SetOrderPaymentStatus1) {
            object[] results = this.Invoke("SetOrderPaymentStatus", new object[] {
                        SetOrderPaymentStatus1});
            return ((SetOrderPaymentStatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void SetOrderPaymentStatusAsync(SetOrderPaymentStatus SetOrderPaymentStatus1) {
            this.SetOrderPaymentStatusAsync(SetOrderPaymentStatus1, null);
        }
        
        /// <remarks/>
        public void SetOrderPaymentStatusAsync(SetOrderPaymentStatus SetOrderPaymentStatus1, object userState) {
            if ((this.SetOrderPaymentStatusOperationCompleted == null)) {
                this.SetOrderPaymentStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetOrderPaymentStatusOperationCompleted);
            }
            this.InvokeAsync("SetOrderPaymentStatus", new object[] {
                        SetOrderPaymentStatus1}, this.SetOrderPaymentStatusOperationCompleted, userState);
        }
        
        private void OnSetOrderPaymentStatusOperationCompleted(object arg) {
            if ((this.SetOrderPaymentStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetOrderPaymentStatusCompleted(this, new SetOrderPaymentStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("UpdateOrderResponse")]
        public UpdateOrderResponse UpdateOrder(
                    [System.Xml.Serialization.SoapElementAttribute("UpdateOrder")] UpdateOrder UpdateOrder1) {
            object[] results = this.Invoke("UpdateOrder", new object[] {
                        UpdateOrder1});
            return ((UpdateOrderResponse)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateOrderAsync(UpdateOrder UpdateOrder1) {
            this.UpdateOrderAsync(UpdateOrder1, null);
        }
        
        /// <remarks/>
        public void UpdateOrderAsync(UpdateOrder UpdateOrder1, object userState) {
            if ((this.UpdateOrderOperationCompleted == null)) {
                this.UpdateOrderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateOrderOperationCompleted);
            }
            this.InvokeAsync("UpdateOrder", new object[] {
                        UpdateOrder1}, this.UpdateOrderOperationCompleted, userState);
        }
        
        private void OnUpdateOrderOperationCompleted(object arg) {
            if ((this.UpdateOrderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateOrderCompleted(this, new UpdateOrderCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("UpdateOrderStatusResponse")]
        public UpdateOrderStatusResponse UpdateOrderStatus(
                    [System.Xml.Serialization.SoapElementAttribute("UpdateOrderStatus")] UpdateOrderStatus UpdateOrderStatus1) {
            object[] results = this.Invoke("UpdateOrderStatus", new object[] {
                        UpdateOrderStatus1});
            return ((UpdateOrderStatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateOrderStatusAsync(UpdateOrderStatus UpdateOrderStatus1) {
            this.UpdateOrderStatusAsync(UpdateOrderStatus1, null);
        }
        
        /// <remarks/>
        public void UpdateOrderStatusAsync(UpdateOrderStatus UpdateOrderStatus1, object userState) {
            if ((this.UpdateOrderStatusOperationCompleted == null)) {
                this.UpdateOrderStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateOrderStatusOperationCompleted);
            }
            this.InvokeAsync("UpdateOrderStatus", new object[] {
                        UpdateOrderStatus1}, this.UpdateOrderStatusOperationCompleted, userState);
        }
        
        private void OnUpdateOrderStatusOperationCompleted(object arg) {
            if ((this.UpdateOrderStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateOrderStatusCompleted(this, new UpdateOrderStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("urn:StWebApiSoapServer", RequestNamespace="urn:StWebApi", ResponseNamespace="urn:StWebApi")]
        [return: System.Xml.Serialization.SoapElementAttribute("UpdateOrderDeliveryNumberResponse")]
        public UpdateOrderDeliveryNumberResponse UpdateOrderDeliveryNumber(
                    [System.Xml.Serialization.SoapElementAttribute("UpdateOrderDeliveryNumber")] UpdateOrderDeliveryNumber UpdateOrderDeliveryNumber1) {
            object[] results = this.Invoke("UpdateOrderDeliveryNumber", new object[] {
                        UpdateOrderDeliveryNumber1});
            return ((UpdateOrderDeliveryNumberResponse)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateOrderDeliveryNumberAsync(UpdateOrderDeliveryNumber UpdateOrderDeliveryNumber1) {
            this.UpdateOrderDeliveryNumberAsync(UpdateOrderDeliveryNumber1, null);
        }
        
        /// <remarks/>
        public void UpdateOrderDeliveryNumberAsync(UpdateOrderDeliveryNumber UpdateOrderDeliveryNumber1, object userState) {
            if ((this.UpdateOrderDeliveryNumberOperationCompleted == null)) {
                this.UpdateOrderDeliveryNumberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateOrderDeliveryNumberOperationCompleted);
            }
            this.InvokeAsync("UpdateOrderDeliveryNumber", new object[] {
                        UpdateOrderDeliveryNumber1}, this.UpdateOrderDeliveryNumberOperationCompleted, userState);
        }
        
        private void OnUpdateOrderDeliveryNumberOperationCompleted(object arg) {
            if ((this.UpdateOrderDeliveryNumberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateOrderDeliveryNumberCompleted(this, new UpdateOrderDeliveryNumberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void AddOrderCompletedEventHandler(object sender, AddOrderCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AddOrderCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AddOrderCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public AddOrderResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((AddOrderResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetOrderListCompletedEventHandler(object sender, GetOrderListCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetOrderListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetOrderListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public GetOrderListResponse[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetOrderListResponse[])(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetOrderListByUserCompletedEventHandler(object sender, GetOrderListByUserCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetOrderListByUserCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetOrderListByUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public GetOrderListByUserResponse[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetOrderListByUserResponse[])(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetOrderCompletedEventHandler(object sender, GetOrderCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetOrderCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetOrderCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public GetOrderResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetOrderResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetOrderByNumberCompletedEventHandler(object sender, GetOrderByNumberCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetOrderByNumberCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetOrderByNumberCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public GetOrderByNumberResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetOrderByNumberResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetOrderCountCompletedEventHandler(object sender, GetOrderCountCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetOrderCountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetOrderCountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public GetOrderCountResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetOrderCountResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetOrderPaymentCompletedEventHandler(object sender, GetOrderPaymentCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetOrderPaymentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetOrderPaymentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public GetOrderPaymentResponse[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetOrderPaymentResponse[])(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetOrderProductCountCompletedEventHandler(object sender, GetOrderProductCountCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetOrderProductCountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetOrderProductCountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public GetOrderProductCountResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetOrderProductCountResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetOrderProductListCompletedEventHandler(object sender, GetOrderProductListCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetOrderProductListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetOrderProductListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public GetOrderProductListResponse[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetOrderProductListResponse[])(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetOrderStatusListCompletedEventHandler(object sender, GetOrderStatusListCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetOrderStatusListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetOrderStatusListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public GetOrderStatusListResponse[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetOrderStatusListResponse[])(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void SetOrderPaymentStatusCompletedEventHandler(object sender, SetOrderPaymentStatusCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SetOrderPaymentStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SetOrderPaymentStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public SetOrderPaymentStatusResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SetOrderPaymentStatusResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void UpdateOrderCompletedEventHandler(object sender, UpdateOrderCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UpdateOrderCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal UpdateOrderCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public UpdateOrderResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UpdateOrderResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void UpdateOrderStatusCompletedEventHandler(object sender, UpdateOrderStatusCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UpdateOrderStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal UpdateOrderStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public UpdateOrderStatusResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UpdateOrderStatusResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void UpdateOrderDeliveryNumberCompletedEventHandler(object sender, UpdateOrderDeliveryNumberCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UpdateOrderDeliveryNumberCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal UpdateOrderDeliveryNumberCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public UpdateOrderDeliveryNumberResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UpdateOrderDeliveryNumberResponse)(this.results[0]));
            }
        }
    }
}
