// Stand-in for the eBay SDK for .NET (eBay.Service.Util): opens the eBay sign-in page.
using System.Diagnostics;
using System.Web;
using eBay.Service.Core.Sdk;

namespace eBay.Service.Util
{
    public static class SdkUtility
    {
        /// <summary>Opens the sign-in page for the session in the default browser.</summary>
        public static void LaunchSignInPage(ApiContext context, string sessionId)
        {
            Process.Start(context.SignInUrl + "&RuName=" + HttpUtility.UrlEncode(context.RuName) + "&SessID=" + HttpUtility.UrlEncode(sessionId));
        }
    }
}
