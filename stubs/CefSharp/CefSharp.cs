// Stand-in for CefSharp, the Chromium browser for .NET: the real one needs Windows' native CEF and no registry here serves it.
// It holds only the types and members that the two programs name; ChromiumWebBrowser.cs shows pages as lists of links.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace CefSharp
{
    /// <summary>
    /// Empty in this stub; the real CefSharp IWebBrowser, IBrowser, IFrame and the other interfaces
    /// here carry many members, so nothing can be called through these.
    /// </summary>
    public interface IWebBrowser { }
    public interface IBrowser { }
    public interface IFrame { }
    public interface ISslInfo { }
    public interface IResponse { }
    public interface IResponseFilter { }
    public interface IContextMenuParams { }
    public interface IRunContextMenuCallback { }
    public interface IAuthCallback : IDisposable { }
    public interface IRequestCallback : IDisposable { }
    public interface ISelectClientCertificateCallback : IDisposable { }

    /// <summary>
    /// Real CefSharp also has ContinueAsync; this stub offers only Cancel and Continue.
    /// </summary>
    public enum CefReturnValue { Cancel, Continue }
    public enum CefMenuCommand { Reload = 102 }
    public enum CefEventFlags { None }
    public enum CefErrorCode { }
    public enum CefTerminationStatus { }
    public enum UrlRequestStatus { }
    public enum WindowOpenDisposition { }

    public interface IRequest
    {
        string Url { get; }
        void SetHeaderByName(string name, string value, bool overwrite);
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
            bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);
    }

    public interface IResourceRequestHandler
    {
        CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
    }

    public interface IMenuModel
    {
        int Count { get; }
        bool Clear();
        bool AddItem(CefMenuCommand commandId, string label);
        string GetLabelAt(int index);
        CefMenuCommand GetCommandIdAt(int index);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    // A request on its way: its address and the headers that go with it.
    public class Request : IRequest
    {
        public Request(string url) { Url = url; }
        public string Url { get; private set; }
        public readonly NameValueCollection Headers = new NameValueCollection();
        public void SetHeaderByName(string name, string value, bool overwrite)
        {
            if (overwrite) Headers.Set(name, value); else Headers.Add(name, value);
        }
    }

    // The entries of a context menu, in order.
    public class MenuModel : IMenuModel
    {
        private readonly List<KeyValuePair<CefMenuCommand, string>> items = new List<KeyValuePair<CefMenuCommand, string>>();
        public int Count { get { return items.Count; } }
        public bool Clear() { items.Clear(); return true; }
        public bool AddItem(CefMenuCommand commandId, string label) { items.Add(new KeyValuePair<CefMenuCommand, string>(commandId, label)); return true; }
        public string GetLabelAt(int index) { return items[index].Value; }
        public CefMenuCommand GetCommandIdAt(int index) { return items[index].Key; }
    }
}

namespace CefSharp.Handler
{
    public class RequestHandler : IRequestHandler
    {
        protected virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }

        protected virtual IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
            bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return null;
        }

        bool IRequestHandler.OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return OnBeforeBrowse(chromiumWebBrowser, browser, frame, request, userGesture, isRedirect);
        }

        IResourceRequestHandler IRequestHandler.GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
            bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return GetResourceRequestHandler(chromiumWebBrowser, browser, frame, request, isNavigation, isDownload, requestInitiator, ref disableDefaultHandling);
        }
    }

    public class ResourceRequestHandler : IResourceRequestHandler
    {
        protected virtual CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return CefReturnValue.Continue;
        }

        CefReturnValue IResourceRequestHandler.OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return OnBeforeResourceLoad(chromiumWebBrowser, browser, frame, request, callback);
        }
    }
}
