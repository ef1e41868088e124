namespace ZenlaDor.Services
{
    /// <summary>
    /// Datos de la sesion compartidos por toda la app.
    /// </summary>
    public static class AppCommonData
    {
        /// <summary>
        /// Direccion del API; el host la cambia con --api.
        /// </summary>
        public static string UrlMiratixApi = "http://203.0.113.10:3000";

        public static int id_province_user;
        public static string user_mame;
        public static string email_user;
        public static string device_id;
        public static string TokenSocialRed;
        public static string response_code;
        public static string Notification_id_alert;
        public static string Notification_id_aviso;
        public static string PrivinceNameUserLog;
    }
}
