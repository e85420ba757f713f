// Stand-in for CefSharp's WinForms browser control: instead of rendering a page it shows the page's text and its links.
// Like Chromium it asks the RequestHandler before each navigation, lets a resource handler set the request's headers,
// and asks the MenuHandler what a right click's context menu holds.
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : FlowLayoutPanel, IWebBrowser
    {
        public string Address { get; private set; }
        public IRequestHandler RequestHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }

        public ChromiumWebBrowser(string address)
        {
            Address = address;
            AutoScroll = true;
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Load(Address);
        }

        // Navigates off the UI thread, as Chromium does; the page is shown on the UI thread.
        public void Load(string url)
        {
            ThreadPool.QueueUserWorkItem(delegate { Navigate(url); });
        }

        private void Navigate(string url)
        {
            var request = new Request(url);
            if (RequestHandler != null)
            {
                if (RequestHandler.OnBeforeBrowse(this, null, null, request, true, false))
                    return;
                bool disableDefaultHandling = false;
                // The frame, browser and callback arguments are always null here, where CefSharp
                // passes live objects, and disableDefaultHandling is never read afterwards.
                var resourceHandler = RequestHandler.GetResourceRequestHandler(this, null, null, request, true, false, null, ref disableDefaultHandling);
                if (resourceHandler != null && resourceHandler.OnBeforeResourceLoad(this, null, null, request, null) == CefReturnValue.Cancel)
                    return;
            }
            string html;
            try
            {
                using (var web = new WebClient { Encoding = Encoding.UTF8 })
                {
                    web.Headers.Add(request.Headers);
                    html = web.DownloadString(url);
                }
            }
            catch (Exception e)
            {
                html = e.Message;
            }
            BeginInvoke((MethodInvoker)delegate { Show(url, html); });
        }

        private void Show(string url, string html)
        {
            Address = url;
            Controls.Clear();
            Controls.Add(new Label { AutoSize = true, Text = PlainText(Regex.Replace(html, "<a\\s[\\s\\S]*?</a>", " ")) });
            foreach (Match a in Regex.Matches(html, "<a\\s[^>]*href=\"([^\"]*)\"[^>]*>([\\s\\S]*?)</a>"))
            {
                var link = new LinkLabel { AutoSize = true, Text = PlainText(a.Groups[2].Value) };
                string href = WebUtility.HtmlDecode(a.Groups[1].Value);
                Uri absolute;
                link.Tag = Uri.TryCreate(href, UriKind.Absolute, out absolute) ? href : new Uri(new Uri(url), href).AbsoluteUri;
                link.LinkClicked += (sender, e) => { if (e.Button == MouseButtons.Left) Load((string)link.Tag); };
                link.MouseUp += (sender, e) => OnMouseUp(e);
                Controls.Add(link);
            }
        }

        private static string PlainText(string html)
        {
            return WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<[^>]*>", " "), "\\s+", " ")).Trim();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Right)
                return;
            var model = new MenuModel();
            // The menu starts with Reload alone, whereas Chromium's default context menu also
            // holds items such as Back and Forward.
            model.AddItem(CefMenuCommand.Reload, "Reload");
            if (MenuHandler != null)
                MenuHandler.OnBeforeContextMenu(this, null, null, null, model);
            if (model.Count == 0)
                return;
            var menu = new ContextMenuStrip();
            for (int i = 0; i < model.Count; i++)
            {
                var command = model.GetCommandIdAt(i);
                menu.Items.Add(model.GetLabelAt(i), null, delegate
                {
                    // Whatever command was picked, an unhandled one reloads the current address in
                    // this stub, whereas CefSharp runs the picked command.
                    if (MenuHandler == null || !MenuHandler.OnContextMenuCommand(this, null, null, null, command, CefEventFlags.None))
                        Load(Address);
                });
            }
            menu.Show(Cursor.Position);
        }
    }
}
