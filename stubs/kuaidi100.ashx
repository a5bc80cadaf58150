<%@ WebHandler Language="C#" Class="Kuaidi100Stub" %>
// Stand-in for the outside courier tracking API that the page calls for "<courier code> <number>".
// It answers with the courier code and the number it received; it tracks nothing.
using System.Web;

public class Kuaidi100Stub : IHttpHandler
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        context.Response.Write("快递公司：" + context.Request.QueryString["com"] + "，单号：" + context.Request.QueryString["nu"]);
    }
}
