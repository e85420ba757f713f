/*
 * Holds the app's configuration values as plain strings with no parsing or checks, so whichever
 * code reads a flag, limit, size or version code must convert it. Config keeps one shared instance
 * in its static appconfig field.
 */
namespace CyroNix
{
    class AppConfig
    {
        public string BackupDomainUrl { get; set; }
        public string PaidUserDomain { get; set; }
        public string supportlink { get; set; }
        public string DeviceLimitEnabled { get; set; }
        public string ClientLoginSnapshotEnabled { get; set; }
        public string PaymentLink { get; set; }
        /// <summary>
        /// This is text, unlike the int Config.appversioncode, so comparing the two needs a parse
        /// first.
        /// </summary>
        public string winapp_version_code { get; set; }
        public string winapp_version_name { get; set; }
        public string winapp_whats_new { get; set; }
        public string latest_winapp_url { get; set; }
        public string winapp_update_is_skipable { get; set; }
        public string winapp_update_md5 { get; set; }
        public string winapp_update_size { get; set; }
        public string winapp_all_paid { get; set; }
        public string device_limit { get; set; }
        public string winapp_download_enabled { get; set; }
        public string winapp_download_limit { get; set; }
        public string winapp_applist { get; set; }
        public string winapp_errorreason{ get; set; }
        public string winapp_potplayer_url { get; set; }
        public string winapp_gomplayer_url { get; set; }

        
    }
}
