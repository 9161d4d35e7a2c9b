// Hand-kept Resource class: the ids of the resources under Resources/, as the Android build would
// generate them.
namespace Valledex
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int logo = 0x7f020000;
            public const int notifyicon = 0x7f020001;
        }

        public partial class Id
        {
            public const int webview = 0x7f030000;
            public const int homeImageView = 0x7f030001;
            public const int messageImageView = 0x7f030002;
            public const int notificationImageView = 0x7f030003;
            public const int moreImageView = 0x7f030004;
            public const int logoutImageView = 0x7f030005;
            public const int badgeNotification = 0x7f030006;
            public const int badgeMessage = 0x7f030007;
            public const int g_code = 0x7f030008;
            public const int buttonRegister = 0x7f030009;
            public const int buttonDriverLogin = 0x7f03000a;
            public const int progressBar1 = 0x7f03000b;
            public const int PermissionLabel = 0x7f03000c;
            public const int buttonLogin = 0x7f03000d;
            public const int username = 0x7f03000e;
            public const int password = 0x7f03000f;
        }

        public partial class Layout
        {
            public const int main = 0x7f040000;
            public const int activity_register = 0x7f040001;
            public const int activity_FingerPrint = 0x7f040002;
            public const int activity_login = 0x7f040003;
        }

        public partial class String
        {
            public const int API_ENVIRONMENT = 0x7f050000;
            public const int domainUrl = 0x7f050001;
            public const int API_URL = 0x7f050002;
            public const int components_member_loginpage_request_authenticateTokenToHome = 0x7f050003;
            public const int components_member_loginpage_request_authenticateTokenToMessageCenter = 0x7f050004;
            public const int components_member_loginpage_request_authenticateTokenNotification = 0x7f050005;
            public const int components_member_loginpage_request_more = 0x7f050006;
            public const int components_member_loginpage_request_logout = 0x7f050007;
            public const int Fingerprint_library_error = 0x7f050008;
            public const int Fingerprint_authentication_not_enabled = 0x7f050009;
            public const int Fingerprint_fingerprint_not_paired = 0x7f05000a;
            public const int Fingerprint_no_permission = 0x7f05000b;
        }
    }
}
