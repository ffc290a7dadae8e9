namespace ElmeRio.pl.valrilix {
    
    /// <summary>
    /// The service has no login: the API key goes with every call as the "ApiKey" HTTP header.
    /// </summary>
    public partial class ValriLixAPI {
        
        public string ApiKey { get; set; }
        
        protected override System.Net.WebRequest GetWebRequest(System.Uri uri) {
            System.Net.WebRequest request = base.GetWebRequest(uri);
            if (this.ApiKey != null) {
                request.Headers["ApiKey"] = this.ApiKey;
            }
            return request;
        }
    }
}
