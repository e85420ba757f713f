/*
 * Adds userid and deviceid headers to every resource request it handles, replacing any existing
 * values, and then lets the load continue; BrowserRequestHandler assigns it only to
 * do_login_windows URLs.
 */
using CefSharp;
using CefSharp.Handler;

namespace CyroNix
{
    class CustomResourceRequestHandler : ResourceRequestHandler
    {
        protected override CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            request.SetHeaderByName("userid", Config.userinf.user_id, true);
            request.SetHeaderByName("deviceid", FingerPrint.Value(), true);
            return CefReturnValue.Continue;
        }
    }
}
