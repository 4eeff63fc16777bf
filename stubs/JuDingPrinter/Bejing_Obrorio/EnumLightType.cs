// Stand-in for JuDingPrinter.Interface.LightInfo: the namespace of the light names of JuDingPrinter's
// Bejing_Obrorio boards (the light reply itself is JuDingPrinter.LightInfo).
namespace JuDingPrinter.Interface.LightInfo
{
    /// <summary>The lights of a Bejing_Obrorio board. ALL stands for every illumination light at once.</summary>
    public enum EnumLightType
    {
        The451PrintPort,
        MoneyEntryCamera,
        LicenceCardPrinter,
        IDCard,
        UnionPayCard,
        SocialSecurityCard,
        PatientIDCard,
        ReceiptExport,
        The451GetPaperExport,
        OpenLGP,
        ALL,
        CloseAlarmLight
    }
}
