// Stand-in for the ADSI name translation init type enumeration of ActiveDs (activeds.tlb).
namespace ActiveDs
{
    public enum ADS_NAME_INITTYPE_ENUM
    {
        ADS_NAME_INITTYPE_DOMAIN = 1,
        ADS_NAME_INITTYPE_SERVER = 2,
        ADS_NAME_INITTYPE_GC = 3
    }
}
