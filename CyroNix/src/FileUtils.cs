/*
 * Keeps small state files beside the executable and wraps the shell and HTTP helpers that the
 * request handler and dialogs use. The status file holds 1 after login and 0 after logout, and the
 * downloads file holds the current day and a count that starts again each day.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace CyroNix
{
    static class FileUtils
    {
        /// <summary>
        /// Trailing separators are trimmed so paths built with a leading backslash do not end up
        /// with a doubled separator.
        /// </summary>
        public static string currentlocation = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');

        public static int GetStatus()
        {
            string path = Path.Combine(currentlocation, "status");
            if (!File.Exists(path))
            {
                // A missing status file reads as logged out.
                return 0;
            }
            return Convert.ToInt32(File.ReadAllText(path));
        }

        public static void UpdateStatus(int status)
        {
            File.WriteAllText(Path.Combine(currentlocation, "status"), status.ToString());
        }

        public static int GetDownloadcount()
        {
            string path = Path.Combine(currentlocation, "downloads");
            if (!File.Exists(path))
            {
                return 0;
            }
            string[] data = File.ReadAllText(path).Split(' ');
            // A count written on an earlier day reads as 0, which resets the daily limit.
            if (data[0] != DateTime.Today.ToString("yyyy-MM-dd"))
            {
                return 0;
            }
            return Convert.ToInt32(data[1]);
        }

        public static void AddDownloadcount()
        {
            // Re-reads the count first, so the first download of a new day writes today with 1,
            // and an existing count of 2 for today becomes 3.
            File.WriteAllText(Path.Combine(currentlocation, "downloads"), DateTime.Today.ToString("yyyy-MM-dd") + " " + (GetDownloadcount() + 1));
        }

        public static void OpenUrl(string url)
        {
            // explorer.exe opens the quoted string with its default handler, whether it is a web
            // address or a local file.
            Process.Start("explorer.exe", "\"" + url + "\"");
        }

        public static string GetGit(string url)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                // Synchronous GET; network errors propagate to the caller.
                return client.DownloadString(url);
            }
        }

        public static Dictionary<string, string> GetAppList()
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(Config.appconfig.winapp_applist);
        }
    }
}
