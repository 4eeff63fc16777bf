// Stand-in for the SDP_7A_1_0 board: the lights of the two 7280 printer slots ("1", "2"), the two paper boxes
// that feed them and the sensor for a person in front, simulated in memory (see SimulatedKioskBoard).
using JuDingPrinter.Interface;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.SDP_7A_1_0
{
    public class SDP_7A_1_0Class : SimulatedKioskBoard<BoolInfo, LightInfo, PaperBoxInfo>
    {
        volatile bool starting;

        public SDP_7A_1_0Class()
        {
        }

        public SDP_7A_1_0Class(string com)
            : base(com)
        {
        }

        /// <summary>True while FindCOM is still starting the connection.</summary>
        public bool IsStartMultiApp
        {
            get { return starting; }
        }

        /// <summary>Opens com (or searches when it is empty); IsStartMultiApp is true until it is done.</summary>
        public new bool FindCOM(string com)
        {
            starting = true;
            try
            {
                return base.FindCOM(com);
            }
            finally
            {
                starting = false;
            }
        }

        /// <summary>System reset: lights off, paper boxes reloaded.</summary>
        public BoolInfo ResetPaper()
        {
            return ResetBoard();
        }

        protected override int[] StartSheets
        {
            get { return new[] { 3, 2 }; }
        }

        protected override bool HasLight(string lightNo)
        {
            return IsLightNumber(lightNo, 2);
        }

        /// <summary>Light n marks the slot of 7280 printer n, fed by paper box n.</summary>
        protected override int PaperBoxAtLight(string lightNo)
        {
            return lightNo == "1" ? 1 : lightNo == "2" ? 2 : 0;
        }
    }
}
