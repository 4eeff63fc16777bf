// Stand-in support for the DaldaRelPrinter Bejing_Obrorio boards: which light of the shared light board
// (JuDingPrinter's EnumLightType) each DaldaRelPrinter light name stands for.
using DaldaRelPrinter.Interface;
using JuDingPrinter.Interface.LightInfo;

namespace DaldaRelPrinter.Bejing_Obrorio
{
    internal static class LightChannels
    {
        /// <summary>The light that name stands for; null for a value the enum does not define.</summary>
        public static EnumLightType? Of(LightInfo.EnumLightType name)
        {
            switch (name)
            {
                case LightInfo.EnumLightType.The451PrintPortLight:
                case LightInfo.EnumLightType.Light451PrintPort:
                    return EnumLightType.The451PrintPort;
                case LightInfo.EnumLightType.The451GetPaperExportLight:
                case LightInfo.EnumLightType.Light451GetPaperPort:
                    return EnumLightType.The451GetPaperExport;
                case LightInfo.EnumLightType.LicenceCardPrinterLight:
                case LightInfo.EnumLightType.LightIDCardPrn:
                    return EnumLightType.LicenceCardPrinter;
                case LightInfo.EnumLightType.IDCardLight:
                case LightInfo.EnumLightType.LightIDReader:
                    return EnumLightType.IDCard;
                case LightInfo.EnumLightType.UnionPayCardLight:
                case LightInfo.EnumLightType.LightYLEnterCard:
                case LightInfo.EnumLightType.入口004:
                    return EnumLightType.UnionPayCard;
                case LightInfo.EnumLightType.SocialSecurityCardLight:
                case LightInfo.EnumLightType.LightSBEnterCard:
                case LightInfo.EnumLightType.入口002:
                    return EnumLightType.SocialSecurityCard;
                case LightInfo.EnumLightType.PatientIDCardLight:
                case LightInfo.EnumLightType.LightJZEnterCard:
                case LightInfo.EnumLightType.入口003:
                    return EnumLightType.PatientIDCard;
                case LightInfo.EnumLightType.ReceiptExportLight:
                case LightInfo.EnumLightType.LightReceiptExport:
                case LightInfo.EnumLightType.出口004:
                    return EnumLightType.ReceiptExport;
                case LightInfo.EnumLightType.MoneyEntryCameraLight:
                case LightInfo.EnumLightType.LightThCameraEntry:
                    return EnumLightType.MoneyEntryCamera;
                case LightInfo.EnumLightType.LightLGP:
                    return EnumLightType.OpenLGP;
                default:
                    return null;
            }
        }
    }
}
