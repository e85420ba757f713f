/*
 * Intercepts navigations in the embedded Chromium browser and turns special links into desktop
 * actions instead of page loads. OnBeforeBrowse tests each URL against patterns in a fixed order.
 * Play links decode a base64 media address and then open either the player chooser or a chain of
 * upgrade, login or subscription dialogs. Download links pass the same kind of gates plus a daily
 * count kept by FileUtils. Other patterns open native dialogs, hand payment or social links to the
 * shell, record a logout, or launch a local file named in the configured app list, while dialogs
 * are run on the main form's thread through Invoke and the SendLinkTo methods, called from the
 * SelectPlayer buttons, start external programs.
 */
using CefSharp;
using CefSharp.Handler;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

namespace CyroNix
{
    /// <summary>
    /// Holds no fields, so any instance behaves the same; SelectPlayer creates its own instance
    /// only to reach the SendLinkTo methods.
    /// </summary>
    class BrowserRequestHandler : RequestHandler
    {
        /// <summary>
        /// Picks a per-request resource handler: URLs containing do_login_windows get
        /// CustomResourceRequestHandler, which adds the user and device headers, and returning null
        /// leaves every other request to CefSharp's default handling.
        /// </summary>
        protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {

            if (request.Url.Contains("do_login_windows"))
            {
                return new CustomResourceRequestHandler();

            }
            else
                return null;
        }
        /// <summary>
        /// Prepares a value for use inside a double-quoted command-line argument: null becomes
        /// empty, every double quote is removed and trailing backslashes are trimmed, because under
        /// the Windows argument rules a backslash just before the closing quote would escape it.
        /// For example the text a"b\ becomes ab, while backslashes inside a path are kept.
        /// </summary>
        private static string StripQuotes(string value)
        {
            return value == null ? "" : value.Replace("\"", "").TrimEnd('\\');
        }
        /// <summary>
        /// True only for an absolute URI whose scheme is http, https or one of extraSchemes;
        /// relative or unparsable text gives false. Uri reports the scheme in lower case, so extra
        /// schemes must be passed in lower case to match.
        /// </summary>
        private static bool IsWebUrl(string value, params string[] extraSchemes)
        {
            Uri uri;
            if (!Uri.TryCreate(value, UriKind.Absolute, out uri))
                return false;
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || Array.IndexOf(extraSchemes, uri.Scheme) >= 0;
        }
        /// <summary>
        /// Starts the player bundled in the application folder with the stream URL and a window
        /// title, and returns without waiting for it to exit.
        /// </summary>
        public void SendLinkToVLC(string url,string title)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.Verb = "runas";
                process.StartInfo.CreateNoWindow = true;
                
                // A VLCwin32 folder under vlc\App takes priority; otherwise vlc.exe is expected
                // directly in the vlc folder.
                if (Directory.Exists(FileUtils.currentlocation + "\\vlc\\App\\VLCwin32"))
                {
                    process.StartInfo.FileName = FileUtils.currentlocation + "\\vlc\\App\\VLCwin32\\vlc.exe";
                }
                else
                {
                    process.StartInfo.FileName = FileUtils.currentlocation + "\\vlc\\vlc.exe";
                }
                // Runs the program from its own folder rather than from the browser process's
                // current directory.
                process.StartInfo.WorkingDirectory = Path.GetDirectoryName(process.StartInfo.FileName);
                // Both values pass through StripQuotes so neither can end its quoted argument
                // early; for url U and title T the line reads -vvv "U" --meta-title "T"
                // --video-on-top.
                process.StartInfo.Arguments = "-vvv \"" + StripQuotes(url) + "\" --meta-title \"" + StripQuotes(title) + "\" --video-on-top";
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                // Dispose releases only the Process handle; the started player keeps running.
                process.Dispose();
            }
            catch(Exception e)
            {

            }
        }
        /// <summary>
        /// Hands a URL to the download manager installed under Program Files, checking the 64-bit
        /// folder and then the x86 one; if neither folder exists nothing is started.
        /// </summary>
        public void SendLinkToIdm(string url)
        {
            try
            {
                bool defaultidm = Directory.Exists(@"C:\Program Files\Internet Download Manager");
                bool defaultidm32 = Directory.Exists(@"C:\Program Files (x86)\Internet Download Manager");
                if (defaultidm || defaultidm32)
                {
                    Process process = new Process();
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.Verb = "runas";
                    process.StartInfo.CreateNoWindow = true;
                    // When both folders exist, the 64-bit location wins.
                    if (defaultidm)
                        process.StartInfo.FileName = "C:\\Program Files\\Internet Download Manager\\IDMan.exe";
                    else
                        process.StartInfo.FileName = "C:\\Program Files (x86)\\Internet Download Manager\\IDMan.exe";
                    process.StartInfo.WorkingDirectory = Path.GetDirectoryName(process.StartInfo.FileName);
                    process.StartInfo.Arguments = "/d \"" + StripQuotes(url) + "\"";
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.Start();
                    // Blocks until the launched process exits, so the calling button handler, and
                    // the dialog that owns it, wait as well.
                    process.WaitForExit();
                    process.Dispose();
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Same launch pattern for eg.exe in the EagleGet folder of the application directory: the
        /// quoted URL is the only argument, nothing happens if the folder is absent, and the call
        /// waits for the process to exit.
        /// </summary>
        public void SendLinkToEagle(string url)
        {
            try
            {
                if (Directory.Exists(FileUtils.currentlocation + "\\EagleGet"))
                {
                    Process process = new Process();
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.FileName = FileUtils.currentlocation + "\\EagleGet\\eg.exe";
                    process.StartInfo.WorkingDirectory = FileUtils.currentlocation + "\\EagleGet";
                    process.StartInfo.Verb = "runas";
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.Arguments = "\"" + StripQuotes(url) + "\"";
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.Start();
                    process.WaitForExit();
                    process.Dispose();
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Returns true to cancel a navigation after acting on it, false to let the page load. The
        /// first if/else-if chain covers play links, download links, the login page and purchase
        /// plans; a second chain then covers payment, social and logout URLs, and the app list is
        /// checked last. A purchase_plans URL let through by the payment flag, and any logout URL,
        /// fall through to the later checks.
        /// </summary>
        protected override bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            // A play link's query carries pid (base64 of the media URL), l (the episode or lesson
            // label), t (the URL-encoded title), vt (m or s) and, for vt=s, s (the season text).
            if (request.Url.Contains("type=vlc"))
            {
                Uri uri = new Uri(request.Url);
                // pid holds base64 of UTF-8 text; the decoded string is the address passed to the
                // player chooser.
                string pid = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("pid");
                string movieurl = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(pid));
                string lesson = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("l");
                string title = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("t");
                string vidtype = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("vt");

                // ParseQueryString has already decoded the value once, so this decodes it a second
                // time, which also turns any plus sign in the title into a space.
                title = System.Web.HttpUtility.UrlDecode(title);

                try
                {
                    // vt=m builds prefix | title | l. If vt is missing, the Equals call throws and
                    // the catch below leaves just the prefix.
                    if (vidtype.Equals("m"))
                    {
                        title = "CyroNix | " + title + " | " + lesson;
                    }
                    else if (vidtype.Equals("s"))
                    {
                        // For series the quality is read from the season text. Inside each marker
                        // branch the checks run 720, 480, then 1080, so the last match wins; text
                        // containing neither marker literal leaves quality empty.
                        string season = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("s");
                        string quality = "";

                        if (season.Contains("زیرنویس"))
                        {
                            if(season.Contains("720"))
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
                        else
                        {
                            if (season.Contains("دوبله"))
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
                        }
                        // Removes both marker literals and the resolution and codec tokens in
                        // lower and upper case, keeping the spaces that surrounded them. Example:
                        // s = "2 720p x265" with no marker gives season "2  " and an empty
                        // quality.
                        season = season.Replace("زیرنویس", "").Replace("دوبله", "").Replace("480p", "").Replace("720p", "").Replace("1080p", "").Replace("x265", "").Replace("x264", "").Replace("480P", "").Replace("720P", "").Replace("1080P", "").Replace("X265", "").Replace("X264", "");
                        // Assembled as prefix | title | fixed literal, season, fixed literal, l |
                        // quality; with no marker the title ends with a separator followed by
                        // nothing.
                        title = "CyroNix | " + title + " | فصل " + season + " قسمت " + lesson + " | "+quality;
                    }
                }
                catch(Exception e)
                {
                    // Any failure while building the title, such as a missing vt or s, reduces it
                    // to the bare prefix; the gating below still runs.
                    title = "CyroNix";
                }

                // Free playback needs either the marker literal in l or a config that does not
                // mark everything as paid, and additionally no asterisk in l, so an asterisk
                // forces the paid path even for a marked label. Example: winapp_all_paid "0" with
                // l "3" plays at once, while l "3*" goes through the checks below.
                if ((lesson.Contains("تیزر") || !Config.appconfig.winapp_all_paid.Equals("1")) && !lesson.Contains("*"))
                {
                    SelectPlayer playerpage = new SelectPlayer(movieurl, title);
                    // Invoke runs the modal dialog on the thread that owns the main form and
                    // blocks until it closes, so this method returns only after the user leaves
                    // the chooser.
                    Form1.main.Invoke(new MethodInvoker(delegate
                    {
                        playerpage.ShowDialog();
                    }));
                    // true cancels the navigation, so the page itself never loads the play link.
                    return true;
                }
                else
                {
                    // Paid path, checked in order: a status other than 1 (not logged in) shows the
                    // upgrade message and then the login dialog; a logged-in user without an
                    // active subscription gets the message and then the subscription dialog;
                    // otherwise the chooser opens.
                    if (FileUtils.GetStatus() != 1)
                    {
                        customMessage cum = new customMessage("ارتقا به نسخه ویژه", "برای دیدن این ویدیو باید به نسخه ویژه ارتقا دهید", "ارتقا");

                        Form1.main.Invoke(new MethodInvoker(delegate
                        {
                            cum.ShowDialog();
                        }));

                        // Each dialog has its own Invoke, so the login form appears only after the
                        // message box has been closed.
                        Login loginpage = new Login();
                        Form1.main.Invoke(new MethodInvoker(delegate
                        {
                            loginpage.ShowDialog();
                        }));
                        return true;

                    }
                    // substatus comes from the stored login reply, and only the exact string
                    // active counts as subscribed.
                    if (!Config.userinf.substatus.Equals("active"))
                    {
                        customMessage cum = new customMessage("ارتقا به نسخه ویژه", "برای دیدن این ویدیو باید به نسخه ویژه ارتقا دهید", "ارتقا");

                        Form1.main.Invoke(new MethodInvoker(delegate
                        {
                            cum.ShowDialog();
                        }));

                        subscribtion subscribtionpage = new subscribtion();
                        Form1.main.Invoke(new MethodInvoker(delegate
                        {
                            subscribtionpage.ShowDialog();
                        }));
                        return true;
                    }
                    else
                    {
                        SelectPlayer playerpage = new SelectPlayer(movieurl, title);
                        Form1.main.Invoke(new MethodInvoker(delegate
                        {
                            playerpage.ShowDialog();
                        }));
                        return true;
                    }
                }


            }
            else if (request.Url.Contains("type=idm"))
            {
                // Download link: pid is decoded the same way, and a decoded value that is not an
                // absolute http or https URL is dropped while the navigation is still cancelled.
                Uri uri = new Uri(request.Url);
                string pid = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("pid");
                string movieurl = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(pid));
                if (!IsWebUrl(movieurl))
                {
                    return true;
                }
                // When winapp_download_enabled is 0, downloads need a login and an active
                // subscription before the daily limit check; any other value sends every user
                // straight to the limit check.
                if (Config.appconfig.winapp_download_enabled.Equals("0"))
                {
                    if (FileUtils.GetStatus() == 1)
                    {
                        if (!Config.userinf.substatus.Equals("active"))
                        {
                            customMessage cum = new customMessage("ارتقا به نسخه ویژه", "برای دیدن این ویدیو باید به نسخه ویژه ارتقا دهید", "ارتقا");
                            Form1.main.Invoke(new MethodInvoker(delegate
                            {
                                cum.ShowDialog();
                            }));

                            subscribtion subscribtionpage = new subscribtion();
                            Form1.main.Invoke(new MethodInvoker(delegate
                            {
                                subscribtionpage.ShowDialog();
                            }));
                            return true;
                        }
                        else
                        {
                            // The comparison is strict: with a limit of 3, stored counts 0 through
                            // 3 still proceed, and only a count of 4 or more shows the limit
                            // message.
                            if (FileUtils.GetDownloadcount() > Convert.ToInt32(Config.appconfig.winapp_download_limit))
                            {
                                customMessage cum = new customMessage("محدودیت تعداد دانلود روزانه", "ظرفیت تعداد دانلود امروز برای شما به پایان رسید", "خواندم");
                                Form1.main.Invoke(new MethodInvoker(delegate
                                {
                                    cum.ShowDialog();
                                }));
                                return true;
                            }
                            // The count is raised only after OpenUrl returns, so a launch that
                            // throws does not use up a download.
                            FileUtils.OpenUrl(movieurl);
                            FileUtils.AddDownloadcount();
                            return true;
                        }
                    }
                    else
                    {
                        customMessage cum = new customMessage("ارتقا به نسخه ویژه", "برای دانلود این ویدیو باید به نسخه ویژه ارتقا دهید", "ارتقا");

                        Form1.main.Invoke(new MethodInvoker(delegate
                        {
                            cum.ShowDialog();
                        }));

                        Login loginpage = new Login();
                        Form1.main.Invoke(new MethodInvoker(delegate
                        {
                            loginpage.ShowDialog();
                        }));

                        return true;
                    }
                }
                else
                {
                    // Downloads are open to every user here; only the daily limit applies.
                    if (FileUtils.GetDownloadcount() > Convert.ToInt32(Config.appconfig.winapp_download_limit))
                    {
                        customMessage cum = new customMessage("محدودیت تعداد دانلود روزانه", "ظرفیت تعداد دانلود امروز برای شما به پایان رسید", "خواندم");
                        Form1.main.Invoke(new MethodInvoker(delegate
                        {
                            cum.ShowDialog();
                        }));
                        return true;
                    }
                    FileUtils.OpenUrl(movieurl);
                    FileUtils.AddDownloadcount();
                    return true;
                }
            }
            else if (request.Url.ToLower().Contains("user/login"))
            {

                // Any URL containing user/login, in any letter case, is replaced by the native
                // login dialog.
                Login loginpage = new Login();
                Form1.main.Invoke(new MethodInvoker(delegate
                {
                    loginpage.ShowDialog();
                }));
                return true;
            }
            else if (request.Url.ToLower().Contains("subscription/purchase_plans"))
            {
                
                    // gopayment is set by the subscription dialog's buy button just before it
                    // loads the purchase page. When the flag is set, this one navigation is let
                    // through and the flag is cleared; otherwise the subscription dialog opens and
                    // the navigation is cancelled.
                    if (Config.gopayment)
                    {
                        Config.gopayment = false;
                    }
                    else
                    {
                        subscribtion subscribtionpage = new subscribtion();
                        Form1.main.Invoke(new MethodInvoker(delegate
                        {
                            subscribtionpage.ShowDialog();
                        }));
                        return true;
                    }
                

                
            }
            // A new if rather than an else-if, so purchase_plans URLs let through above are still
            // tested against the patterns below.
            if (request.Url.ToLower().Contains("createtransaction.php"))
            {
                // Only period and msisdn are copied from the request, onto the configured
                // PaymentLink base, and the result opens in the system's default handler instead
                // of inside the app.
                Uri uri = new Uri(request.Url);
                string period = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("period");
                string msisdn = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("msisdn");
                string url = Config.appconfig.PaymentLink + "createtransaction.php?msisdn=" + msisdn + "&period=" + period;
                FileUtils.OpenUrl(url);
                return true;
            }
            else if ((request.Url.ToLower().Contains("whatsapp:") || request.Url.ToLower().Contains("instagram.com") || request.Url.ToLower().Contains("t.me")) && IsWebUrl(request.Url, "whatsapp"))
            {
                // Social links open externally only when the URL parses as absolute with an http,
                // https or whatsapp scheme; a matching URL with any other scheme falls through to
                // the logout and app-list checks.
                FileUtils.OpenUrl(request.Url);
                return true;
            }
            else if (request.Url.ToLower().Contains("login/logout"))
            {
                // Logout sets the status file to 0 and notifies the device logout endpoint, then
                // falls through so the page's own logout navigation loads unless the app list
                // matches.
                FileUtils.UpdateStatus(0);
                // The call is synchronous and sends the stored user id together with this
                // machine's fingerprint.
                FileUtils.GetGit(Config.Getdevicelogout()+ "&userid=" + Config.userinf.user_id + "&deviceid=" + FingerPrint.Value());
            }
            try
            {
                // winapp_applist maps URL fragments to file paths relative to the application
                // folder.
                Dictionary<string, string> appdictionary = FileUtils.GetAppList();
                foreach (string key in appdictionary.Keys)
                {
                    string value = "";
                    appdictionary.TryGetValue(key, out value);

                    // Only the URL is lower-cased, so only lower-case keys can match. The first
                    // key whose file exists wins, and that file is opened through the shell; the
                    // dictionary's enumeration order decides between several matches.
                    if (request.Url.ToLower().Contains(key) && File.Exists(FileUtils.currentlocation + "\\" + value))
                    {
                        FileUtils.OpenUrl(FileUtils.currentlocation + "\\" + value);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {

            }
            // No branch claimed the URL, so CefSharp loads it normally.
            return false;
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
        /// Disposes the callback without continuing it and returns false.
        /// </summary>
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
        public CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return CefReturnValue.Continue;
        }

        public bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, IFrame frame, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            callback.Dispose();
            return false;
        }

        public bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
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

        public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
        {

        }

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
