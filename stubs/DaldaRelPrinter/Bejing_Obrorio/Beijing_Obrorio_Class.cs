// Stand-in for DaldaRelPrinter.Bejing_Obrorio.Beijing_Obrorio_Class: the main board (Bejing_Obrorio panel),
// simulated by JuDingPrinter's shared LightBoard; its alarm and reset commands go by other names.
using DaldaRelPrinter.Interface;
using JuDingPrinter.allglb;

namespace DaldaRelPrinter.Bejing_Obrorio
{
    public class Beijing_Obrorio_Class : JuDingPrinter.Bejing_Obrorio.LightBoard<LightInfo.EnumLightType, LightInfo, BoolInfo, InkBoxInfo, PaperBoxInfo>
    {
        /// <summary>Searches the ports for the board.</summary>
        public Beijing_Obrorio_Class()
            : this(string.Empty)
        {
        }

        /// <summary>Opens the board on com only.</summary>
        public Beijing_Obrorio_Class(string com)
            : base(com, LightChannels.Of, BoardLayout.InkBoxes, BoardLayout.PaperBoxes, BoardLayout.MainBoardLights)
        {
        }

        /// <summary>TheBool: the shake alarm is sounding.</summary>
        public BoolInfo IsAlarmIng()
        {
            return GetShakeAlarmStatus();
        }

        public BoolInfo OpenAlarm()
        {
            return OpenShakeAlarm();
        }

        public BoolInfo CloseAlarm()
        {
            return CloseShakeAlarm();
        }

        /// <summary>This board's reset command (the panel's 主控板复位): restores the power-up state.</summary>
        public BoolInfo ResetPaper()
        {
            return ResetSystem();
        }
    }
}
