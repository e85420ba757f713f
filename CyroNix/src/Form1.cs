/*
 * Main window: it hosts the browser and exposes itself through the static main field, so handlers
 * and dialogs can Invoke onto its thread and load pages. The constructor fetches the remote app
 * config and, when the status file says logged in, the saved user info, before the browser and its
 * handlers exist, so both are ready for the first navigation.
 */
using System.IO;
using System.Windows.Forms;
using CefSharp.WinForms;
using Newtonsoft.Json;

namespace CyroNix
{
    public class Form1 : Form
    {
        public static Form1 main;
        public ChromiumWebBrowser browser;

        public Form1()
        {
            main = this;
            Text = "CyroNix";
            Width = 1100;
            Height = 700;
            // Synchronous download; the form is not built until the config arrives.
            Config.appconfig = JsonConvert.DeserializeObject<AppConfig>(FileUtils.GetGit(Config.GetConfigUrl()));
            if (FileUtils.GetStatus() == 1)
            {
                Config.userinf = JsonConvert.DeserializeObject<UserInf>(File.ReadAllText(Path.Combine(FileUtils.currentlocation, "user.json")));
            }
            // Config.Domain may already have been replaced by Program from the command line.
            browser = new ChromiumWebBrowser(Config.Domain + "/kids2/");
            browser.Dock = DockStyle.Fill;
            browser.RequestHandler = new BrowserRequestHandler();
            browser.MenuHandler = new MyCustomMenuHandler();
            Controls.Add(browser);
        }
    }
}
