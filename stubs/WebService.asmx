<%@ WebService Language="C#" Class="WebService" %>
// Stand-in for the outside SOAP lookup service that the page's WebService proxy calls. It has the
// same XML namespace and operations, and each answers with the operation's name and the argument
// as it arrived; it does none of the real lookups.
using System.Web.Services;

[WebService(Namespace = "http://tempuri.org/")]
public class WebService : System.Web.Services.WebService
{
    [WebMethod] public string GetIP(string ip) { return "GetIP: " + ip; }
    [WebMethod] public string GetUserID(string id) { return "GetUserID: " + id; }
    [WebMethod] public string History() { return "History"; }
    [WebMethod] public string Mobile(string mobile) { return "Mobile: " + mobile; }
    [WebMethod] public string Weather(string city) { return "Weather: " + city; }
    [WebMethod] public string Zicode(string code) { return "Zicode: " + code; }
    [WebMethod] public string alexa(string url) { return "alexa: " + url; }
    [WebMethod] public string baidu(string url) { return "baidu: " + url; }
    [WebMethod] public string pr(string url) { return "pr: " + url; }
    [WebMethod] public string joke() { return "joke"; }
    [WebMethod] public string wubi(string word) { return "wubi: " + word; }
    [WebMethod] public string StrConvSimplified(string str) { return "StrConvSimplified: " + str; }
    [WebMethod] public string StrConvTraditional(string str) { return "StrConvTraditional: " + str; }
}
