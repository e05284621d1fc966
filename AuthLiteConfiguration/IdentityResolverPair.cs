namespace AuthLiteConfiguration
{
    public class IdentityResolverPair 
    {
        public IdentityResolver one;
        public IdentityResolver two;

        public IdentityResolverPair(IdentityResolver one, IdentityResolver two)
        {
            this.one = one;
            this.two = two;
        }

        public override string ToString()
        {
            // Throws if either resolver is null, because its Name is read directly.
            return "[" + one.Name + "]  /  [" + two.Name + "]";
        }
    }
}
