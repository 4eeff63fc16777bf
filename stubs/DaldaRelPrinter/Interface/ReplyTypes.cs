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
        /// <summary>The fixture panel reads the first nine numbers as positions in its table of expected sensor patterns.</summary>
        public enum EnumLightType
        {
            Light451PrintPort = 1,
            LightIDCardPrn = 2,
            LightSBEnterCard = 3,
            LightJZEnterCard = 4,
            LightYLEnterCard = 5,
            LightIDReader = 6,
            LightReceiptExport = 7,
            LightThCameraEntry = 8,
            Light451GetPaperPort = 9,
            LightLGP = 10,
            The451PrintPortLight,
            The451GetPaperExportLight,
            LicenceCardPrinterLight,
            IDCardLight,
            UnionPayCardLight,
            SocialSecurityCardLight,
            PatientIDCardLight,
            ReceiptExportLight,
            MoneyEntryCameraLight,
            入口002,
            入口003,
            入口004,
            出口004
        }
    }
}
