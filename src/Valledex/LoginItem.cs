/*
 * Holds the login fields of an OAuth-style token request as plain properties.
 */
namespace Valledex
{
    public class LoginItem
    {
        public string grant_type { get; set; }

        public string scope { get; set; }

        public string username { get; set; }

        public string password { get; set; }
    }
}
