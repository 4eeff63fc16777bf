// Stand-in for the FXP_2 board: three leds ("1"/"2" at the output slots of paper boxes 1/2, "3" inside),
// two paper boxes, two ink boxes, the waste-ink tank and the sensor for a person in front, simulated in memory
// (see JuDingPrinter.Simulation.SimulatedKioskBoard); each printed sheet also uses ink from every box that has some.
using System.Collections.Generic;
using System.Linq;
using DaldaRelPrinter.Interface;
using JuDingPrinter.Simulation;

namespace DaldaRelPrinter.FXP_2
{
    public class FXP_2Class : SimulatedKioskBoard<BoolInfo, LightInfo, PaperBoxInfo>
    {
        /// <summary>Sheets each ink box prints at power-on.</summary>
        static readonly int[] StartInk = { 4, 2 };

        int[] ink;

        public FXP_2Class()
        {
        }

        public FXP_2Class(string com)
            : base(com)
        {
        }

        public BoolInfo ResetSystem()
        {
            return ResetBoard();
        }

        public BoolInfo IsWasteInkFull()
        {
            return ReadWasteInkFull();
        }

        public List<InkBoxInfo> GetInkInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return InkBoxes<InkBoxInfo>(ink.Select(left => left > 0));
            }
        }

        protected override void RestoreStartState()
        {
            base.RestoreStartState();
            ink = (int[])StartInk.Clone();
        }

        protected override void OnSheetPrinted(int box)
        {
            for (int i = 0; i < ink.Length; i++)
            {
                if (ink[i] > 0)
                {
                    ink[i]--;
                }
            }
        }

        protected override int[] StartSheets
        {
            get { return new[] { 3, 2 }; }
        }

        protected override bool HasLight(string lightNo)
        {
            return IsLightNumber(lightNo, 3);
        }

        protected override int PaperBoxAtLight(string lightNo)
        {
            return lightNo == "1" ? 1 : lightNo == "2" ? 2 : 0;
        }
    }
}
