// Stand-in for the SDP_8B_2 board: one port, device init, 14 ink boxes, four paper trays and the lights
// "1" light-guide plate, "2" 7280(1), "3" 7280(2), "4" 451-UV, "6" 451 paper box, "7" ID card.
// Simulated in memory (SDP_8B_Machine); no real port is touched.
using System.Collections.Generic;
using JuDingPrinter.Interface;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.SDP_8B
{
    public class SDP_8B_2_Class : SimulatedBoard
    {
        readonly SDP_8B_Machine machine = new SDP_8B_Machine(14, "1", "2", "3", "4", "6", "7");

        /// <summary>Searches the ports.</summary>
        public SDP_8B_2_Class()
        {
        }

        /// <summary>Opens the given port only.</summary>
        public SDP_8B_2_Class(string com)
            : base(com)
        {
        }

        /// <summary>Lights off, then the ink and paper resets.</summary>
        public BoolInfo Init()
        {
            lock (stateLock)
            {
                CheckOpen();
                return machine.Init();
            }
        }

        public List<InkBoxInfo> GetInkInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return machine.GetInkInfo();
            }
        }

        public List<PaperBoxInfo> GetPaperInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return machine.GetPaperInfo();
            }
        }

        public LightInfo TurnOnLight(string lightNumber)
        {
            lock (stateLock)
            {
                CheckOpen();
                return machine.SetLight(lightNumber, true);
            }
        }

        public LightInfo TurnOffLight(string lightNumber)
        {
            lock (stateLock)
            {
                CheckOpen();
                return machine.SetLight(lightNumber, false);
            }
        }
    }
}
