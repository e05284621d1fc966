/*
 * Holds a one-factor and a two-factor IdentityResolver together, and its text shows both names.
 */
namespace AuthLiteConfiguration
{
    public class IdentityResolverPair 
    {
        public IdentityResolver oneFactorTag;
        public IdentityResolver twoFactorTag;

        public IdentityResolverPair(IdentityResolver oneFactorTag, IdentityResolver twoFactorTag)
        {
            this.oneFactorTag = oneFactorTag;
            this.twoFactorTag = twoFactorTag;
        }

        public override string ToString()
        {
            // Tags named A and B give [A]  /  [B], with two spaces on each side of the slash.
            return "[" + oneFactorTag.Name + "]  /  [" + twoFactorTag.Name + "]";
        }
    }
}
