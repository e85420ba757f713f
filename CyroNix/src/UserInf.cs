/*
 * Login reply fields kept in Config.userinf; the property names match the JSON keys.
 */
namespace CyroNix
{
    public class UserInf
    {
        public string user_id { get; set; }
        public string substatus { get; set; }
    }
}
