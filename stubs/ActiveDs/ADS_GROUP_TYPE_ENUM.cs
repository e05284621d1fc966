// Stand-in for the ADSI group type flags of ActiveDs (activeds.tlb), as AD's groupType holds them.
namespace ActiveDs
{
    public enum ADS_GROUP_TYPE_ENUM
    {
        ADS_GROUP_TYPE_GLOBAL_GROUP = 2,
        ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP = 4,
        ADS_GROUP_TYPE_LOCAL_GROUP = 4,
        ADS_GROUP_TYPE_UNIVERSAL_GROUP = 8,
        ADS_GROUP_TYPE_SECURITY_ENABLED = unchecked((int)0x80000000)
    }
}
