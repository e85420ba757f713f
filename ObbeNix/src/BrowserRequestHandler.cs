/*
 * Decides what the embedded browser does with each navigation, replacing app-specific links with
 * desktop actions. OnBeforeBrowse checks URL patterns in a fixed order. Play links become the
 * player chooser or a login or upgrade prompt, and download links pass login, subscription and
 * daily-limit checks before the shell opens them. Other patterns open native dialogs, external
 * handlers, a logout call or a local file from the configured app list, with modal dialogs run on
 * the main form's thread through Form1.main.Invoke, while the three SendLinkTo methods start
 * external programs and are called from the SelectPlayer buttons.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;
using CefSharp;
using CefSharp.Handler;

namespace ObbeNix
{
    /// <summary>
    /// Has no fields, so instances are interchangeable; SelectPlayer constructs one only to reach
    /// the launch methods.
    /// </summary>
    class BrowserRequestHandler : RequestHandler
    {
        /// <summary>
        /// Only requests whose URL contains do_login_windows get CustomResourceRequestHandler,
        /// which stamps the user and device headers; returning null leaves all others to the
        /// default handling.
        /// </summary>
        protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
            bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            if (request.Url.Contains("do_login_windows"))
            {
                return new CustomResourceRequestHandler();
            }
            return null;
        }

        /// <summary>
        /// Launches the player found in the application folder with the media URL and title, and
        /// does not wait for it.
        /// </summary>
        public void SendLinkToVLC(string url,string title)
        {
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.Verb = "runas";
                process.StartInfo.CreateNoWindow = true;
                // The VLCwin32 subfolder is preferred, otherwise vlc.exe must sit directly in the
                // vlc folder; the executable path is then built from whichever working directory
                // was chosen.
                if (Directory.Exists(FileUtils.currentlocation + @"\vlc\App\VLCwin32"))
                {
                    process.StartInfo.WorkingDirectory = FileUtils.currentlocation + @"\vlc\App\VLCwin32";
                }
                else
                {
                    process.StartInfo.WorkingDirectory = FileUtils.currentlocation + @"\vlc";
                }
                process.StartInfo.FileName = Path.Combine(process.StartInfo.WorkingDirectory, "vlc.exe");
                // Null becomes empty and double quotes are deleted so each value stays one quoted
                // argument; for url U and title T the line reads -vvv "U" --meta-title "T"
                // --video-on-top.
                process.StartInfo.Arguments = "-vvv " + '"' + (url ?? "").Replace("\"", "") + '"' + " --meta-title " + '"' + (title ?? "").Replace("\"", "") + '"' + " --video-on-top";
                
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                // Dispose frees only the handle; the player process keeps running.
                process.Dispose();
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Passes the URL with /d to the download manager under Program Files, trying the 64-bit
        /// folder first; nothing is started if neither install folder exists.
        /// </summary>
        public void SendLinkToIdm(string url)
        {
            try
            {
                var defaultidm = Directory.Exists(@"C:\Program Files\Internet Download Manager");
                var defaultidm32 = Directory.Exists(@"C:\Program Files (x86)\Internet Download Manager");
                if (defaultidm || defaultidm32)
                {
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.Verb = "runas";
                    process.StartInfo.CreateNoWindow = true;
                    // With both folders present, the 64-bit one is used.
                    if (defaultidm)
                    process.StartInfo.WorkingDirectory = @"C:\Program Files\Internet Download Manager";
                    else
                    process.StartInfo.WorkingDirectory = @"C:\Program Files (x86)\Internet Download Manager";
                    process.StartInfo.FileName = Path.Combine(process.StartInfo.WorkingDirectory, "IDMan.exe");
                    process.StartInfo.Arguments = "/d " + '"' + (url ?? "").Replace("\"", "") + '"';

                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.Start();
                    // Waits for the process to exit, which holds the calling button handler until
                    // then.
                    process.WaitForExit();
                    process.Dispose();
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Sends the quoted URL as the only argument to eg.exe in the EagleGet folder of the
        /// application directory and waits for it to exit; if the folder is absent, nothing
        /// happens.
        /// </summary>
        public void SendLinkToEagle(string url)
        {
            try
            {
                if (Directory.Exists(FileUtils.currentlocation + "\\EagleGet"))
                {
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.Verb = "runas";
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WorkingDirectory = FileUtils.currentlocation + "\\EagleGet";
                    process.StartInfo.FileName = Path.Combine(process.StartInfo.WorkingDirectory, "eg.exe");
                    process.StartInfo.Arguments = '"' + (url ?? "").Replace("\"", "") + '"';

                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.Start();
                    process.WaitForExit();
                    process.Dispose();
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Returning true cancels the navigation after the branch has acted, and false lets it
        /// load. Patterns are matched in order and the first hit normally wins. The purchase-plans
        /// branch falls through when the payment flag is set, and the logout branch always falls
        /// through, to the payment, social and app-list checks below.
        /// </summary>
        protected override bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, CefSharp.IFrame frame, IRequest request, bool userGesture,
            bool isRedirect)
        {
                
            // The play-link query carries pid (base64 UTF-8 of the media URL), l (the episode
            // label), t (the URL-encoded title), vt (m or s) and, for series, s (the season text).
            if (request.Url.Contains("type=vlc"))
            {
                var uri = new Uri(request.Url);
                var pid = HttpUtility.ParseQueryString(uri.Query).Get("pid");
                var movieurl = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(pid));
                string currentlink = HttpUtility.ParseQueryString(uri.Query).Get("l");
                var title = HttpUtility.ParseQueryString(uri.Query).Get("t");
                var vidtype = HttpUtility.ParseQueryString(uri.Query).Get("vt");
                // Decodes again after ParseQueryString's own decoding, which also turns any plus
                // sign into a space.
                title = HttpUtility.UrlDecode(title);
                try
                {
                    // vt=m yields prefix | title | l. If vt is absent, the Equals call throws and
                    // the catch leaves just the prefix.
                    if (vidtype.Equals("m"))
                    {
                        title = "ObbeNix | "+ title + " | " + currentlink;
                    }
                    else if (vidtype.Equals("s"))
                    {
                        // Quality comes from the season text. Inside each marker branch the checks
                        // run 720, 480, then 1080 and the last hit wins; text with neither marker
                        // literal leaves quality empty.
                        var season = HttpUtility.ParseQueryString(uri.Query).Get("s");
                        var quality = "";
                        if (season.Contains("زیرنویس"))
                        {
                            if (season.Contains("720"))
                            {
                                quality = "زیرنویس 720";
                            }
                            if (season.Contains("480"))
                            {
                                quality = "زیرنویس 480";
                            }
                            if (season.Contains("1080"))
                            {
                                quality = "زیرنویس 1080";
                            }
                        }
                        else if (season.Contains("دوبله"))
                        {
                            if (season.Contains("720"))
                            {
                                quality = "دوبله 720";
                            }
                            if (season.Contains("480"))
                            {
                                quality = "دوبله 480";
                            }
                            if (season.Contains("1080"))
                            {
                                quality = "دوبله 1080";
                            }
                        }
                        // Removes both marker literals and the lower-case resolution and codec
                        // tokens here, and the upper-case tokens on the next line, keeping the
                        // spaces that surrounded them. For s = "1 1080P X264", this line changes
                        // nothing and the next leaves "1  ".
                        season = season.Replace("زیرنویس","").Replace("دوبله","").Replace("480p", "").Replace("720p", "").Replace("1080p", "").Replace("x265", "").Replace("x264", "");
                        season = season.Replace("480P", "").Replace("720P", "").Replace("1080P", "").Replace("X265", "").Replace("X264", "");
                        // Final form: prefix | title | fixed literal, season, fixed literal, l |
                        // quality.
                        title = "ObbeNix | "+ title + " | فصل " + season + " قسمت " + currentlink + " | "+ quality;
                    }
                }
                catch (Exception)
                {
                    // Any exception while building the title reduces it to the bare prefix; the
                    // gating below still runs.
                    title = "ObbeNix";
                }

                // && binds tighter than ||, so this reads as (l lacks the marker literal and
                // everything is paid) or l contains an asterisk. Example: with winapp_all_paid
                // "1", l "5" is gated, an l with the marker plays freely, and any l containing *
                // is gated whatever the config says.
                if (!currentlink.Contains("تیزر") && Config.appconfig.winapp_all_paid.Equals("1")
                    || currentlink.Contains("*"))
                {
                    // On the gated path, status 1 means logged in; then only substatus active
                    // reaches the chooser, and everyone else gets the upgrade message followed by
                    // the subscription dialog.
                    if (FileUtils.GetStatus() == 1)
                    {
                        if (!Config.userinf.substatus.Equals("active"))
                        {
                            customMessage cum = new customMessage("ارتقا به نسخه ویژه", "برای دیدن این ویدیو باید به نسخه ویژه ارتقا دهید", "ارتقا");
                            // Invoke blocks until each modal dialog closes, so the second dialog
                            // appears only after the first is dismissed.
                            Form1.main.Invoke((MethodInvoker)(() =>
                            {
                                cum.ShowDialog();
                            }));

                            subscribtion subscribtionpage = new subscribtion();
                            Form1.main.Invoke((MethodInvoker)(() =>
                            {
                                subscribtionpage.ShowDialog();
                            }));

                        }
                        else
                        {
                            SelectPlayer playerpage = new SelectPlayer(movieurl,title);
                            Form1.main.Invoke((MethodInvoker)(() =>
                            {
                                playerpage.ShowDialog();
                            }));
                        }
                    }
                    else
                    {
                        // Not logged in: the upgrade message, then the login dialog.
                        customMessage cum = new customMessage("ارتقا به نسخه ویژه", "برای دیدن این ویدیو باید به نسخه ویژه ارتقا دهید", "ارتقا");
                        Form1.main.Invoke((MethodInvoker)(() =>
                        {
                            cum.ShowDialog();
                        }));
                        Login loginpage = new Login();
                        Form1.main.Invoke((MethodInvoker)(() =>
                        {
                            loginpage.ShowDialog();
                        }));
                    }
                }
                else
                {
                    SelectPlayer playerpage = new SelectPlayer(movieurl, title);
                    Form1.main.Invoke((MethodInvoker)(() =>
                    {
                        playerpage.ShowDialog();
                    }));
                }
                // Every play link is cancelled, whatever dialog was shown.
                return true;
            }
            else if (request.Url.Contains("type=idm"))
            {
                // Download link: a decoded value that is not an absolute http or https URL is
                // ignored, and the navigation is still cancelled.
                var uri = new Uri(request.Url);
                var pid = HttpUtility.ParseQueryString(uri.Query).Get("pid");
                var movieurl = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(pid));
                if (!IsWebUrl(movieurl))
                {
                    return true;
                }
                // A value of 0 restricts downloads to logged-in users with an active subscription;
                // any other value lets anyone download, subject only to the daily limit.
                if (Config.appconfig.winapp_download_enabled.Equals("0"))
                {
                    if (FileUtils.GetStatus() == 1)
                    {
                        if (!Config.userinf.substatus.Equals("active"))
                        {
                            customMessage cum = new customMessage("ارتقا به نسخه ویژه", "برای دیدن این ویدیو باید به نسخه ویژه ارتقا دهید", "ارتقا");
                            Form1.main.Invoke((MethodInvoker)(() =>
                            {
                                cum.ShowDialog();
                            }));

                            subscribtion subscribtionpage = new subscribtion();
                            Form1.main.Invoke((MethodInvoker)(() =>
                            {
                                subscribtionpage.ShowDialog();
                            }));

                        }
                        else
                        {
                            // Strict greater-than: with a limit of 2, counts 0, 1 and 2 still
                            // proceed, so a day allows three downloads before the message appears.
                            if (FileUtils.GetDownloadcount() > Convert.ToInt32(Config.appconfig.winapp_download_limit))
                            {
                                customMessage cum = new customMessage("محدودیت تعداد دانلود روزانه", "ظرفیت تعداد دانلود امروز برای شما به پایان رسید", "خواندم");
                                Form1.main.Invoke((MethodInvoker)(() =>
                                {
                                    cum.ShowDialog();
                                }));
                            }
                            else
                            {
                                // The count is raised only after the shell call returns, so an
                                // exception from OpenUrl leaves it unchanged.
                                FileUtils.OpenUrl(movieurl);
                                FileUtils.AddDownloadcount();
                            }
                        }
                    }
                    else
                    {
                        customMessage cum = new customMessage("ارتقا به نسخه ویژه", "برای دانلود این ویدیو باید به نسخه ویژه ارتقا دهید", "ارتقا");
                        Form1.main.Invoke((MethodInvoker)(() =>
                        {
                            cum.ShowDialog();
                        }));
                        Login loginpage = new Login();
                        Form1.main.Invoke((MethodInvoker)(() =>
                        {
                            loginpage.ShowDialog();
                        }));
                    }
                }
                else
                {
                    // Downloads are open to every user here; only the daily limit applies.
                    if (FileUtils.GetDownloadcount() > Convert.ToInt32(Config.appconfig.winapp_download_limit))
                    {
                        customMessage cum = new customMessage("محدودیت تعداد دانلود روزانه", "ظرفیت تعداد دانلود امروز برای شما به پایان رسید", "خواندم");
                        Form1.main.Invoke((MethodInvoker)(() =>
                        {
                            cum.ShowDialog();
                        }));
                    }
                    else
                    {
                        FileUtils.OpenUrl(movieurl);
                        FileUtils.AddDownloadcount();
                    }
                }

                // Every download link ends here with the navigation cancelled.
                return true;
            }
            else if (request.Url.ToLower().Contains("user/login"))
            {
               
                // Login URLs in any letter case show the native login dialog instead of loading.
                Login loginpage = new Login();
                Form1.main.Invoke((MethodInvoker)(() =>
                {
                    loginpage.ShowDialog();
                }));
                return true;
            }
            else if (request.Url.ToLower().Contains("subscription/purchase_plans"))
            {
                // The buy button in the subscription dialog sets gopayment before loading the
                // purchase page, so that navigation is let through once and the flag is reset.
                // Without the flag, the dialog is shown and the navigation is cancelled.
                if (Config.gopayment)
                {
                    Config.gopayment = false;
                }
                else
                {
                    subscribtion subscribtionpage = new subscribtion();
                    Form1.main.Invoke((MethodInvoker)(() =>
                    {
                        subscribtionpage.ShowDialog();
                    }));
                    return true;
                }
            }
            // A separate chain, which purchase-plans URLs let through above also reach.
            if (request.Url.ToLower().Contains("createtransaction.php"))
            {
                // Rebuilds the payment URL on the configured PaymentLink base from period and
                // msisdn only, and opens it outside the app.
                var uri = new Uri(request.Url);
                var period = HttpUtility.ParseQueryString(uri.Query).Get("period");
                var msisdn= HttpUtility.ParseQueryString(uri.Query).Get("msisdn");
                var newurl = Config.appconfig.PaymentLink+ "createtransaction.php?msisdn="+msisdn+"&period="+ period;
                FileUtils.OpenUrl(newurl);
                return true;
            }
            else if (request.Url.ToLower().Contains("whatsapp:") || request.Url.ToLower().Contains("instagram.com") || request.Url.ToLower().Contains("t.me"))
            {
                // URLs matching the social patterns are handed to the shell unchanged, and the
                // embedded browser never loads them.
                FileUtils.OpenUrl(request.Url);
                return true;
            }
            else if (request.Url.ToLower().Contains("login/logout"))
            {
                // Logout sets the status file to 0 and calls the device logout endpoint
                // synchronously with the stored user id and the fingerprint, then falls through so
                // the page's own logout can load.
                FileUtils.UpdateStatus(0);
                FileUtils.GetGit(Config.Getdevicelogout()+"&userid="+Config.userinf.user_id+"&deviceid="+FingerPrint.Value());
            }

            try{
            // The config's app list maps URL fragments to files relative to the application
            // folder; if reading it throws, the catch below swallows the error and the URL loads
            // normally.
            var appdictionary = FileUtils.GetAppList();
            foreach (string key in appdictionary.Keys)
            {
                string value = "";
                appdictionary.TryGetValue(key, out value);
                // Only the URL is lower-cased, so a key must be lower case to match. The first key
                // whose file exists is opened through the shell and the navigation is cancelled.
                if (request.Url.ToLower().Contains(key))
                {
                    if (File.Exists(FileUtils.currentlocation +"\\"+ value))
                    {
                        FileUtils.OpenUrl(FileUtils.currentlocation + "\\" + value);
                        return true;
                    }
                }
            }
            }
            catch (Exception)
            {
            }
            // No branch claimed the URL, so it loads as usual.
            return false;
        }

        /// <summary>
        /// Accepts only absolute URIs with the http or https scheme; anything else, including
        /// relative text, gives false.
        /// </summary>
        private static bool IsWebUrl(string url)
        {
            Uri parsed;
            return Uri.TryCreate(url, UriKind.Absolute, out parsed)
                && (parsed.Scheme == Uri.UriSchemeHttp || parsed.Scheme == Uri.UriSchemeHttps);
        }

        public void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {

        }


        public bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            return false;
        }

        public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;
        }

        /// <summary>
        /// Called on the CEF UI thread to handle requests for URLs with an invalid SSL certificate. 
        /// Return true and call ISslErrorCallback.Continue() either in this method or at a later point 
        /// to allow the error to be ignored and continue navigation. Otherwise, return false and navigation 
        /// will be canceled. If you call ISslErrorCallback.Continue() in this method the native callback 
        /// MUST complete without calling IDisposable.Dispose() on the callback object first or you will 
        /// leak objects.
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control</param>
        /// <param name="browser">the browser object</param>
        /// <param name="errorCode">Code of the error that occurred.</param>
        /// <param name="requestUrl">Requested URL</param>
        /// <param name="sslInfo">SSL certificate info</param>
        /// <param name="callback">Allows you to Continue or Cancel the request</param>
        /// <returns>To allow the certificate, return True and execute ISslErrorCallback.Continue() 
        /// either during this method or at some later point. To cancel the request return False</returns>
        public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            callback.Dispose();

            return false;
        }

        public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
        {
            throw new Exception("Plugin crashed!");
        }

        /// <summary>
        /// Lets every resource load continue unchanged.
        /// </summary>
        public CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, CefSharp.IFrame frame, IRequest request, IRequestCallback callback)
        {
            return CefReturnValue.Continue;
        }

        /// <summary>
        /// Disposes the callback and reports false.
        /// </summary>
        public bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, CefSharp.IFrame frame, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            callback.Dispose();

            return false;
        }

        public bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, System.Security.Cryptography.X509Certificates.X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            callback.Dispose();

            return false;
        }

        public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {
            throw new Exception("Browser render process is terminated!");
        }

        public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            callback.Dispose();

            return false;
        }

        public void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
        }

        /// <summary>
        /// True only when the URL starts with mailto, compared case-sensitively.
        /// </summary>
        public bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url)
        {
            return url.StartsWith("mailto");
        }

        public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser) { }


        public bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return false;
        }

        public IResponseFilter GetResourceResponseFilter(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return null;
        }

        public void OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
        }
    }
}
