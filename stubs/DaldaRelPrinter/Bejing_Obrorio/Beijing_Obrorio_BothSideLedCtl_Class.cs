// Stand-in for DaldaRelPrinter.Bejing_Obrorio.Beijing_Obrorio_BothSideLedCtl_Class: the two-side LED board
// (card entry lights, receipt exit light), simulated by JuDingPrinter's shared LightBoard.
using DaldaRelPrinter.Interface;
using JuDingPrinter.allglb;

namespace DaldaRelPrinter.Bejing_Obrorio
{
    public class Beijing_Obrorio_BothSideLedCtl_Class : JuDingPrinter.Bejing_Obrorio.LightBoard<LightInfo.EnumLightType, LightInfo, BoolInfo, InkBoxInfo, PaperBoxInfo>
    {
        /// <summary>Searches the ports for the board.</summary>
        public Beijing_Obrorio_BothSideLedCtl_Class()
            : this(string.Empty)
        {
        }

        /// <summary>Opens the board on com only.</summary>
        public Beijing_Obrorio_BothSideLedCtl_Class(string com)
            : base(com, LightChannels.Of, 0, 0, BoardLayout.BothSideLights)
        {
        }

        /// <summary>Switches on all lights of the board (name ""); any other name fails.</summary>
        public LightInfo TurnOnLight(string name)
        {
            return SwitchLight(Named(name), true);
        }

        /// <summary>Switches off all lights of the board (name ""); any other name fails.</summary>
        public LightInfo TurnOffLight(string name)
        {
            return SwitchLight(Named(name), false);
        }

        private static JuDingPrinter.Interface.LightInfo.EnumLightType? Named(string name)
        {
            return string.IsNullOrEmpty(name) ? JuDingPrinter.Interface.LightInfo.EnumLightType.ALL : (JuDingPrinter.Interface.LightInfo.EnumLightType?)null;
        }
    }
}
