// Stand-in for JuDingPrinter.allglb: the library's global constants, here those of the Bejing_Obrorio boards.
using JuDingPrinter.Interface.LightInfo;

namespace JuDingPrinter.allglb
{
    /// <summary>What each Bejing_Obrorio board has fitted: its lights and the 451 module's sensor inputs.</summary>
    public static class BoardLayout
    {
        public const int InkBoxes = 4;

        public const int PaperBoxes = 2;

        /// <summary>The independent board: every light, the light-guide plate and the alarm light.</summary>
        public static readonly EnumLightType[] IndependLights =
        {
            EnumLightType.The451PrintPort, EnumLightType.MoneyEntryCamera, EnumLightType.LicenceCardPrinter,
            EnumLightType.IDCard, EnumLightType.UnionPayCard, EnumLightType.SocialSecurityCard,
            EnumLightType.PatientIDCard, EnumLightType.ReceiptExport, EnumLightType.The451GetPaperExport,
            EnumLightType.OpenLGP, EnumLightType.CloseAlarmLight
        };

        /// <summary>The main board: the independent board's lights less the light-guide plate and the alarm light.</summary>
        public static readonly EnumLightType[] MainBoardLights =
        {
            EnumLightType.The451PrintPort, EnumLightType.MoneyEntryCamera, EnumLightType.LicenceCardPrinter,
            EnumLightType.IDCard, EnumLightType.UnionPayCard, EnumLightType.SocialSecurityCard,
            EnumLightType.PatientIDCard, EnumLightType.ReceiptExport, EnumLightType.The451GetPaperExport
        };

        /// <summary>The two-side LED board: the card entry lights and the receipt exit light, no 451 module.</summary>
        public static readonly EnumLightType[] BothSideLights =
        {
            EnumLightType.SocialSecurityCard, EnumLightType.PatientIDCard, EnumLightType.UnionPayCard, EnumLightType.ReceiptExport
        };
    }

    /// <summary>The lighting-mode codes of the LED commands.</summary>
    public static class LedMode
    {
        /// <summary>Steady on, the mode after power-up or reset.</summary>
        public const string Steady = "FF";

        /// <summary>Blinking every 250, 400, 1000 and 1500 ms, then steady.</summary>
        public static readonly string[] Codes = { "01", "02", "03", "04", Steady };
    }
}
