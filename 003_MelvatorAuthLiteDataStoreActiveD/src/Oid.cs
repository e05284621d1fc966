namespace Melvator.AuthLite.DataStore.ActiveDirectory
{
    /// <summary>
    /// Object identifiers for the schema classes and attributes, all under a single root arc.
    /// </summary>
    public static class Oid
    {
        public const string AUTH_LITE_ROOT = "1.2.840.113556.1.8000.2554.44576.51672.58764.19333.32898.8248290.10329205";
        /// <summary>
        /// Arc .42 holds classes and .43 attributes; numbers in use must not be reassigned to
        /// another meaning.
        /// </summary>
        public const string AUTH_LITE_ROOT_CLASSES = AUTH_LITE_ROOT + ".42";
        public const string AUTH_LITE_CLASS_KEY = AUTH_LITE_ROOT_CLASSES + ".1";
        public const string AUTH_LITE_CLASS_SETTING = AUTH_LITE_ROOT_CLASSES + ".2";
        public const string AUTH_LITE_CLASS_HASH = AUTH_LITE_ROOT_CLASSES + ".3";
        public const string AUTH_LITE_ROOT_ATTRIBUTES = AUTH_LITE_ROOT + ".43";
        public const string AUTH_LITE_ATT_USERNAME = AUTH_LITE_ROOT_ATTRIBUTES + ".1";
        public const string AUTH_LITE_ATT_DOMAIN = AUTH_LITE_ROOT_ATTRIBUTES + ".2";
        public const string AUTH_LITE_ATT_SECRET_ID = AUTH_LITE_ROOT_ATTRIBUTES + ".3";
        public const string AUTH_LITE_ATT_OTP_COUNTER = AUTH_LITE_ROOT_ATTRIBUTES + ".4";
        public const string AUTH_LITE_ATT_TIMESTAMP = AUTH_LITE_ROOT_ATTRIBUTES + ".5";
        public const string AUTH_LITE_ATT_PUBLIC_ID = AUTH_LITE_ROOT_ATTRIBUTES + ".6";
        public const string AUTH_LITE_ATT_AES_KEY = AUTH_LITE_ROOT_ATTRIBUTES + ".7";
        /// <summary>
        /// .8 is not used under the attribute arc.
        /// </summary>
        public const string AUTH_LITE_ATT_SETTING_VALUE = AUTH_LITE_ROOT_ATTRIBUTES + ".9";
        public const string AUTH_LITE_ATT_PASSWORD_HASH = AUTH_LITE_ROOT_ATTRIBUTES + ".10";
    }
}
