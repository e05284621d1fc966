/*
 * Holds the object identifiers for the AuthLite schema as string constants, each built by
 * appending dotted suffixes to one root. Classes sit under the root plus .42 and attributes under
 * the root plus .43, and each group is numbered from .1.
 */
namespace Melvator.AuthLite.DataStore.ActiveDirectory
{
    public static class Oid
    {
        /// <summary>
        /// Every other constant here is derived from this root, so changing it changes them all. As
        /// C# const strings, the values are compiled into each referencing assembly.
        /// </summary>
        public const string AUTH_LITE_ROOT = "1.2.840.113556.1.8000.2554.44576.51672.58764.19333.32898.8248290.10329205";
        public const string AUTH_LITE_ROOT_CLASSES = AUTH_LITE_ROOT + ".42";
        /// <summary>
        /// AUTH_LITE_CLASS_KEY is the root followed by .42.1.
        /// </summary>
        public const string AUTH_LITE_CLASS_KEY = AUTH_LITE_ROOT_CLASSES + ".1";
        public const string AUTH_LITE_CLASS_SETTING = AUTH_LITE_ROOT_CLASSES + ".2";
        public const string AUTH_LITE_CLASS_HASH = AUTH_LITE_ROOT_CLASSES + ".3";
        public const string AUTH_LITE_CLASS_COMPUTER = AUTH_LITE_ROOT_CLASSES + ".4";
        public const string AUTH_LITE_ROOT_ATTRIBUTES = AUTH_LITE_ROOT + ".43";
        public const string AUTH_LITE_ATT_USERNAME = AUTH_LITE_ROOT_ATTRIBUTES + ".1";
        public const string AUTH_LITE_ATT_DOMAIN = AUTH_LITE_ROOT_ATTRIBUTES + ".2";
        public const string AUTH_LITE_ATT_SECRET_ID = AUTH_LITE_ROOT_ATTRIBUTES + ".3";
        /// <summary>
        /// AUTH_LITE_ATT_OTP_COUNTER is the root followed by .43.4; attribute suffixes are not all
        /// consecutive.
        /// </summary>
        public const string AUTH_LITE_ATT_OTP_COUNTER = AUTH_LITE_ROOT_ATTRIBUTES + ".4";
        public const string AUTH_LITE_ATT_TIMESTAMP = AUTH_LITE_ROOT_ATTRIBUTES + ".5";
        public const string AUTH_LITE_ATT_PUBLIC_ID = AUTH_LITE_ROOT_ATTRIBUTES + ".6";
        public const string AUTH_LITE_ATT_AES_KEY = AUTH_LITE_ROOT_ATTRIBUTES + ".7";
        public const string AUTH_LITE_ATT_SETTING_VALUE = AUTH_LITE_ROOT_ATTRIBUTES + ".9";
        public const string AUTH_LITE_ATT_PASSWORD_HASH = AUTH_LITE_ROOT_ATTRIBUTES + ".10";
        public const string AUTH_LITE_ATT_PUBLIC_ID_READABLE = AUTH_LITE_ROOT_ATTRIBUTES + ".11";
        public const string AUTH_LITE_ATT_OATH_SECRET = AUTH_LITE_ROOT_ATTRIBUTES + ".12";
        public const string AUTH_LITE_ATT_OATH_INTERVAL = AUTH_LITE_ROOT_ATTRIBUTES + ".13";
        public const string AUTH_LITE_ATT_OATH_DRIFT = AUTH_LITE_ROOT_ATTRIBUTES + ".14";
        public const string AUTH_LITE_ATT_CHALLENGE_SECRET = AUTH_LITE_ROOT_ATTRIBUTES + ".15";
        public const string AUTH_LITE_ATT_SERIAL_NUMBER = AUTH_LITE_ROOT_ATTRIBUTES + ".16";
        public const string AUTH_LITE_ATT_DESCRIPTIVE_ID = AUTH_LITE_ROOT_ATTRIBUTES + ".17";
        public const string AUTH_LITE_ATT_COUNTER_UPDATE_TIMESTAMP = AUTH_LITE_ROOT_ATTRIBUTES + ".18";
        public const string AUTH_LITE_ATT_IP_ADDRESS = AUTH_LITE_ROOT_ATTRIBUTES + ".19";
    }
}
