// Stand-in for the ADSI IADsNameTranslate interface of ActiveDs (activeds.tlb).
namespace ActiveDs
{
    public interface NameTranslate
    {
        void Init(int lnSetType, string bstrADsPath);

        void Set(int lnSetType, string bstrADsPath);

        string Get(int lnFormatType);
    }
}
