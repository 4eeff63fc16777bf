// Stand-in for the SDP_7B board: five lights ("1" card exit, "2" receipt exit, "3" ID-card entry,
// "4" light-guide panel, "5" PIN pad), the 7280 paper box printing to the receipt exit and the sensor for a
// person in front, simulated in memory (see SimulatedKioskBoard).
using JuDingPrinter.Interface;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.SDP_7B
{
    public class SDP_7B_Class : SimulatedKioskBoard<BoolInfo, LightInfo, PaperBoxInfo>
    {
        public SDP_7B_Class()
        {
        }

        public SDP_7B_Class(string com)
            : base(com)
        {
        }

        /// <summary>System reset: lights off, paper box reloaded.</summary>
        public BoolInfo ResetSystem()
        {
            return ResetBoard();
        }

        protected override int[] StartSheets
        {
            get { return new[] { 3 }; }
        }

        protected override bool HasLight(string lightNo)
        {
            return IsLightNumber(lightNo, 5);
        }

        /// <summary>Receipts from the 7280 box come out at the receipt exit, light "2".</summary>
        protected override int PaperBoxAtLight(string lightNo)
        {
            return lightNo == "2" ? 1 : 0;
        }
    }
}
