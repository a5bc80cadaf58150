<%@ WebHandler Language="C#" Class="XiaoiStub" %>
// Stand-in for the outside chat robot service that xiaoi.chatXiaoi calls. It quotes the message in
// two lines joined by a literal backslash-r, as the real service writes line breaks, and answers
// an empty message with an empty body.
using System.Web;

public class XiaoiStub : IHttpHandler
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        string message = context.Request.QueryString["message"];
        context.Response.ContentType = "text/plain";
        if (!string.IsNullOrEmpty(message)) context.Response.Write("你说：" + message + @"\r" + "我记住了。");
    }
}
