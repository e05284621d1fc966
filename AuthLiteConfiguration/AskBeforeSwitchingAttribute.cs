/*
 * Declares an attribute with no fields or arguments, so it can serve only as a marker.
 */
using System;
using System.Web;

namespace AuthLiteConfiguration {
    public class AskBeforeSwitchingAttribute : System.Attribute {
        public AskBeforeSwitchingAttribute() { }
    }
}
