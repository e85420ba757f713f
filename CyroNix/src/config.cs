/*
 * Builds server endpoint URLs from a shared base Domain and holds app-wide static state: version
 * numbers, the shared AppConfig and UserInf instances, and flags. Each getter reads Domain at call
 * time, so changing Domain redirects every later URL.
 */
namespace CyroNix
{
    class Config
    {
        public static string Getdevicechek()
        {
            return Domain.Replace("http://", "https://") + "/kids2/pay_zarin/check_device.php?API-KEY=" + API_KEY;

        }
        public static string Getdeviceinactivate()
        {
            return Domain.Replace("http://", "https://") + "/kids2/pay_zarin/device_deactivate.php?API-KEY=" + API_KEY;
        }

        public static string Getdevicelogout()
        {
            return Domain.Replace("http://", "https://") + "/kids2/pay_zarin/device_logout.php?API-KEY=" + API_KEY;
        }
        public static string GetdeviceByUser()
        {
            // API_SECRECT_KEY already includes its parameter name, so it is appended directly
            // after the question mark.
            return Domain.Replace("http://", "https://") + "/kids2/api/get_device_by_user_id?" + API_SECRECT_KEY;
        }
        public static string GetpassResetUrl()
        {
            // The URL ends with the email parameter name, so the caller appends the address.
            return Domain.Replace("http://", "https://") + "/kids2/api/password_reset?" + API_SECRECT_KEY + "&&email=";
        }
        public static string GetLoginUrl()
        {
            return Domain.Replace("http://", "https://") + "/kids2/user/do_login_windows";
        }
        public static string GetLoginDataUrl()
        {
            return Domain.Replace("http://", "https://") + "/kids2/rest-api/v100/login_Data?API-KEY=" + API_KEY;
        }
        public static string GetConfigUrl()
        {
            return Domain.Replace("http://", "https://") + "/kids2/rest-api/v100/windowsconfig?API-KEY=" + API_KEY;
        }
        public static string Getsignup_windowsUrl()
        {
            return Domain.Replace("http://", "https://") + "/kids2/rest-api/v100/signup_windows";
        }
        public static string GetPurchaseUrl()
        {
            return Domain.Replace("http://", "https://") + "/kids2/subscription/purchase_plans";
        }


        public static string Domain = "https://api-server.example";
        public static string appversion = "3.3.0";
        public static int appversioncode = 42;
        public static UserInf userinf = new UserInf();
        public static AppConfig appconfig = new AppConfig();
        public static bool gopayment = false;
        public static string API_KEY = "YOUR_API_KEY";
        /// <summary>
        /// This is computed once at type initialization from API_KEY, which is assigned on the line
        /// above. Later changes to API_KEY do not update it.
        /// </summary>
        public static string API_SECRECT_KEY = "api_secret_key=" + API_KEY;
        public static bool devicelogout = false;
    }
}
