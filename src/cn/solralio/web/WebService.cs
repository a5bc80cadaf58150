/*
 * A SOAP client proxy for a lookup service. Each public method sends one document-style call: the
 * operation name, plus the caller's single argument or none. It then casts the first element of
 * the returned array to a string. The only state the methods share is the inherited Url, which the
 * constructor sets from application settings.
 */
namespace QQRobotInterface.cn.solralio.web
{
    using System.Configuration;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Client proxy of the SOAP lookup service at the address in the WebService setting.
    /// </summary>
    [WebServiceBinding(Name = "WebServiceSoap", Namespace = "http://tempuri.org/")]
    public class WebService : SoapHttpClientProtocol
    {
        /// <summary>
        /// The endpoint is read once, when the instance is built, and is not re-read on each call.
        /// </summary>
        public WebService()
        {
            this.Url = ConfigurationManager.AppSettings["WebService"];
        }

        /// <summary>
        /// The action string must match the operation the service publishes. The name passed to
        /// Invoke must also equal the C# method name, because the base class finds the method's
        /// SOAP metadata by that name, so renaming one without the other breaks the call.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetIP")]
        public string GetIP(string ip)
        {
            // Invoke returns the return value first, followed by any out parameters, so element 0
            // is the reply text.
            return (string) this.Invoke("GetIP", new object[] { ip })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetUserID")]
        public string GetUserID(string id)
        {
            return (string) this.Invoke("GetUserID", new object[] { id })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/History")]
        public string History()
        {
            // This operation takes no arguments, so an empty array is sent.
            return (string) this.Invoke("History", new object[0])[0];
        }

        [SoapDocumentMethod("http://tempuri.org/Mobile")]
        public string Mobile(string mobile)
        {
            return (string) this.Invoke("Mobile", new object[] { mobile })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/Weather")]
        public string Weather(string city)
        {
            return (string) this.Invoke("Weather", new object[] { city })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/Zicode")]
        public string Zicode(string code)
        {
            return (string) this.Invoke("Zicode", new object[] { code })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/alexa")]
        public string alexa(string url)
        {
            return (string) this.Invoke("alexa", new object[] { url })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/baidu")]
        public string baidu(string url)
        {
            return (string) this.Invoke("baidu", new object[] { url })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/pr")]
        public string pr(string url)
        {
            return (string) this.Invoke("pr", new object[] { url })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/joke")]
        public string joke()
        {
            return (string) this.Invoke("joke", new object[0])[0];
        }

        [SoapDocumentMethod("http://tempuri.org/wubi")]
        public string wubi(string word)
        {
            return (string) this.Invoke("wubi", new object[] { word })[0];
        }

        /// <summary>
        /// The two conversion calls differ only in operation name and send the string unchanged.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/StrConvSimplified")]
        public string StrConvSimplified(string str)
        {
            return (string) this.Invoke("StrConvSimplified", new object[] { str })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/StrConvTraditional")]
        public string StrConvTraditional(string str)
        {
            return (string) this.Invoke("StrConvTraditional", new object[] { str })[0];
        }
    }
}
