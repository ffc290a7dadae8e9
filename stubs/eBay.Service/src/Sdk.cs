// Stand-in for the eBay SDK for .NET (eBay.Service.Core.Sdk): call context and credentials.
using System;
using eBay.Service.Core.Soap;

namespace eBay.Service.Core.Sdk
{
    /// <summary>
    /// Where and as whom calls go. Calls are sent as Trading API XML requests to EPSServerUrl,
    /// the XML API address.
    /// </summary>
    public class ApiContext
    {
        public string SoapApiServerUrl { get; set; }
        public string EPSServerUrl { get; set; }
        public string SignInUrl { get; set; }
        public ApiCredential ApiCredential { get; set; } = new ApiCredential();
        public SiteCodeType Site { get; set; } = SiteCodeType.US;
        public string Version { get; set; } = "779";
        public string RuleName { get; set; }
        public string RuName { get; set; }
    }

    public class ApiCredential
    {
        public eBayAccount eBayAccount { get; set; }
        public string eBayToken { get; set; }
        public ApiAccount ApiAccount { get; set; }
    }

    public class eBayAccount
    {
        public string UserName { get; set; }
        public string Password { get; set; }

        public eBayAccount(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }
    }

    /// <summary>Application keys, sent in the X-EBAY-API-DEV-NAME/APP-NAME/CERT-NAME headers.</summary>
    public class ApiAccount
    {
        public string Developer { get; set; }
        public string Application { get; set; }
        public string Certificate { get; set; }
    }

    /// <summary>A call answered with Ack Failure; the message is the errors' long messages.</summary>
    public class ApiException : Exception
    {
        public ApiException(string message) : base(message)
        {
        }
    }
}
