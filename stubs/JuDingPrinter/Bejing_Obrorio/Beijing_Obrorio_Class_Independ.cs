// Stand-in for JuDingPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ: the independent board (SDP_7D panel),
// simulated by the shared LightBoard; adds the lighting modes and the board's own reports.
using System;
using JuDingPrinter.allglb;
using JuDingPrinter.Interface;
using JuDingPrinter.Interface.JuDingPrinterEntity;
using JuDingPrinter.Interface.LightInfo;

namespace JuDingPrinter.Bejing_Obrorio
{
    public class Beijing_Obrorio_Class_Independ : LightBoard<EnumLightType, JuDingPrinter.LightInfo, BoolInfo, InkBoxInfo, PaperBoxInfo>
    {
        private string lightingMode;

        /// <summary>Searches the ports for the board.</summary>
        public Beijing_Obrorio_Class_Independ()
            : this(string.Empty)
        {
        }

        /// <summary>Opens the board on com only.</summary>
        public Beijing_Obrorio_Class_Independ(string com)
            : base(com, light => light, BoardLayout.InkBoxes, BoardLayout.PaperBoxes, BoardLayout.IndependLights)
        {
        }

        /// <summary>Raised (on the caller's thread) when the board reports on its own: Status after a reset,
        /// Warning when the shake alarm sounds, Error when it gets a command it does not know.</summary>
        public event Action<AutoReportEventEnum> AutoReportEvent;

        /// <summary>True for the two-side LED board, which has no 451 print port light.</summary>
        public bool IsBothSideLedCtl
        {
            get { return !HasLight(EnumLightType.The451PrintPort); }
        }

        /// <summary>Sets how the lights blink: one of LedMode.Codes; any other code is refused and the mode stays.</summary>
        public BoolInfo SetLightingMode(string code)
        {
            bool known = Array.IndexOf(LedMode.Codes, code) >= 0;
            string mode;
            lock (stateLock)
            {
                CheckOpen();
                if (known)
                {
                    lightingMode = code;
                }
                mode = lightingMode;
            }
            if (!known)
            {
                Reported(AutoReportEventEnum.Error);
            }
            return Reply("灯光模式" + code + "（当前" + mode + "）", known);
        }

        protected override void RestoreStart()
        {
            base.RestoreStart();
            lightingMode = LedMode.Steady;
        }

        protected override void Reported(AutoReportEventEnum kind)
        {
            Action<AutoReportEventEnum> handler = AutoReportEvent;
            if (handler != null)
            {
                handler(kind);
            }
        }
    }
}
