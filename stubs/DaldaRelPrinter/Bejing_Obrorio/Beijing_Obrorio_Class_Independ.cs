// Stand-in for DaldaRelPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ: the independent board as it sits in
// the test fixture (SDP_7D_HW panel), simulated by JuDingPrinter's shared LightBoard. The fixture feeds each light
// back onto the board's 4 ink and 2 paper sensor inputs in a pattern of its own, held for the light switched on last.
using System.Collections.Generic;
using System.Linq;
using DaldaRelPrinter.Interface;
using JuDingPrinter.allglb;
using Channel = JuDingPrinter.Interface.LightInfo.EnumLightType;

namespace DaldaRelPrinter.Bejing_Obrorio
{
    public class Beijing_Obrorio_Class_Independ : JuDingPrinter.Bejing_Obrorio.LightBoard<LightInfo.EnumLightType, LightInfo, BoolInfo, InkBoxInfo, PaperBoxInfo>
    {
        /// <summary>The fixture's wiring: light → ink inputs 1..4 ('1' = high).</summary>
        private static readonly Dictionary<Channel, string> InkLoop = new Dictionary<Channel, string>
        {
            { Channel.The451PrintPort, "0001" },
            { Channel.LicenceCardPrinter, "0010" },
            { Channel.SocialSecurityCard, "0100" },
            { Channel.PatientIDCard, "1000" },
            { Channel.UnionPayCard, "1001" },
            { Channel.IDCard, "1010" },
            { Channel.ReceiptExport, "1100" }
        };

        /// <summary>The fixture's wiring: light → paper inputs 1..2.</summary>
        private static readonly Dictionary<Channel, string> PaperLoop = new Dictionary<Channel, string>
        {
            { Channel.MoneyEntryCamera, "01" },
            { Channel.The451GetPaperExport, "10" }
        };

        /// <summary>Searches the ports for the board.</summary>
        public Beijing_Obrorio_Class_Independ()
            : this(string.Empty)
        {
        }

        /// <summary>Opens the board on com only.</summary>
        public Beijing_Obrorio_Class_Independ(string com)
            : base(com, LightChannels.Of, BoardLayout.InkBoxes, BoardLayout.PaperBoxes, BoardLayout.IndependLights)
        {
        }

        protected override bool[] ReadInkSensors()
        {
            return Loop(InkLoop, BoardLayout.InkBoxes);
        }

        protected override bool[] ReadPaperSensors()
        {
            return Loop(PaperLoop, BoardLayout.PaperBoxes);
        }

        /// <summary>The inputs the fixture drives for the light on last; all low when it has none there.</summary>
        private bool[] Loop(Dictionary<Channel, string> wiring, int inputs)
        {
            string pattern;
            if (!LastLit.HasValue || !wiring.TryGetValue(LastLit.Value, out pattern))
            {
                pattern = new string('0', inputs);
            }
            return pattern.Select(bit => bit == '1').ToArray();
        }
    }
}
