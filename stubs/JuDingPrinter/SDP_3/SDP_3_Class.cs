// Stand-in for the SDP_3 board (JuDingPrinter.SDP_3.SDP_3_Class): one control board with an infrared
// sensor, a guide light, an LED, two paper trays and the ink cartridges, simulated in memory.
using System.Collections.Generic;
using JuDingPrinter.Interface;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.SDP_3
{
    public class SDP_3_Class : SimulatedBoard
    {
        /// <summary>Light numbers the board knows: "1" the LED, "2" the guide light.</summary>
        private static readonly string[] LightNumbers = { "1", "2" };

        private const int InkBoxCount = 4;

        private const int PaperBoxCount = 2;

        private readonly Dictionary<string, bool> lights = new Dictionary<string, bool>();

        private readonly bool[] inkBoxes = new bool[InkBoxCount];

        private readonly bool[] paperBoxes = new bool[PaperBoxCount];

        private bool someoneInFront;

        /// <summary>Searches the ports for the board.</summary>
        public SDP_3_Class()
        {
            Restart();
        }

        /// <summary>Opens the given port (the one used last time) only.</summary>
        public SDP_3_Class(string lastCom)
            : base(lastCom)
        {
            Restart();
        }

        /// <summary>The infrared sensor in front of the machine: TheBool true when someone stands there.</summary>
        public BoolInfo IsSomeoneStandFront()
        {
            lock (stateLock)
            {
                CheckOpen();
                return new BoolInfo { TheBool = someoneInFront, LogString = "红外感应：" + (someoneInFront ? "有人" : "无人") };
            }
        }

        /// <summary>Switches a light on; IsLight is true when the board knows the light and took the command.</summary>
        public LightInfo TurnOnLight(string lightNumber)
        {
            return SwitchLight(lightNumber, true);
        }

        /// <summary>Switches a light off; IsLight is true when the board knows the light and took the command.</summary>
        public LightInfo TurnOffLight(string lightNumber)
        {
            return SwitchLight(lightNumber, false);
        }

        /// <summary>One entry per paper tray, tray 1 first.</summary>
        public List<PaperBoxInfo> GetPaperInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return PaperBoxes<PaperBoxInfo>(paperBoxes);
            }
        }

        /// <summary>One entry per cartridge, always the same number of entries, cartridge 1 first.</summary>
        public List<InkBoxInfo> GetInkInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return InkBoxes<InkBoxInfo>(inkBoxes);
            }
        }

        private LightInfo SwitchLight(string lightNumber, bool on)
        {
            lock (stateLock)
            {
                CheckOpen();
                if (lightNumber == null || !lights.ContainsKey(lightNumber))
                {
                    return new LightInfo { IsLight = false };
                }
                lights[lightNumber] = on;
                return new LightInfo { IsLight = true };
            }
        }

        /// <summary>The state of a freshly powered board: lights off, trays and cartridges filled, the tester in front.</summary>
        private void Restart()
        {
            lock (stateLock)
            {
                lights.Clear();
                foreach (string number in LightNumbers)
                {
                    lights[number] = false;
                }
                for (int i = 0; i < inkBoxes.Length; i++)
                {
                    inkBoxes[i] = true;
                }
                for (int i = 0; i < paperBoxes.Length; i++)
                {
                    paperBoxes[i] = true;
                }
                someoneInFront = true;
            }
        }
    }
}
