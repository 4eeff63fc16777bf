// Stand-in for the reply types of DaldaRelPrinter.Interface: JuDingPrinter's under DaldaRelPrinter's names,
// and the light reply with the light names of the DaldaRelPrinter boards.
namespace DaldaRelPrinter.Interface
{
    public class BoolInfo : JuDingPrinter.Interface.BoolInfo
    {
    }

    public class InkBoxInfo : JuDingPrinter.Interface.InkBoxInfo
    {
    }

    public class PaperBoxInfo : JuDingPrinter.Interface.PaperBoxInfo
    {
    }

    public class LightInfo : JuDingPrinter.LightInfo
    {
        public enum EnumLightType
        {
            The451PrintPortLight,
            The451GetPaperExportLight,
            LicenceCardPrinterLight,
            IDCardLight,
            UnionPayCardLight,
            SocialSecurityCardLight,
            PatientIDCardLight,
            ReceiptExportLight,
            MoneyEntryCameraLight,
            Light451PrintPort,
            Light451GetPaperPort,
            LightIDCardPrn,
            LightIDReader,
            LightJZEnterCard,
            LightSBEnterCard,
            LightYLEnterCard,
            LightReceiptExport,
            LightThCameraEntry,
            LightLGP,
            入口002,
            入口003,
            入口004,
            出口004
        }
    }
}
