<%@ WebHandler Language="C#" Class="ApiHandler" %>
// The start of the back end: the app POSTs its signed request here; WebNotifyFactory picks the API class by apiTarget.
using System.Web;
using System.Web.SessionState;
using com.alrato.zalrilor.BusinessLayer;

public class ApiHandler : IHttpHandler, IRequiresSessionState
{
    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "application/json";
        WebNotifyAPIBase api = WebNotifyFactory.GetInstance();
        if (api != null)
        {
            context.Response.Write(api.Execute());
        }
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
