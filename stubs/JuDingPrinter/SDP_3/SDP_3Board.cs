// Stand-in support for the SDP_3 and SDP_3C boards: the numbered lights, the ink cartridges and the two paper
// trays that both control boards have, simulated in memory.
using System.Collections.Generic;
using JuDingPrinter.Interface;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.SDP_3
{
    public abstract class SDP_3Board : SimulatedBoard
    {
        private const int InkBoxCount = 4;

        private const int PaperBoxCount = 2;

        private readonly string[] lightNumbers;

        private readonly Dictionary<string, bool> lights = new Dictionary<string, bool>();

        private readonly bool[] inkBoxes = new bool[InkBoxCount];

        protected readonly bool[] paperBoxes = new bool[PaperBoxCount];

        protected SDP_3Board(string[] lightNumbers)
        {
            this.lightNumbers = lightNumbers;
        }

        protected SDP_3Board(string com, string[] lightNumbers)
            : base(com)
        {
            this.lightNumbers = lightNumbers;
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

        /// <summary>One entry per cartridge, always the same number of entries, cartridge 1 first.</summary>
        public List<InkBoxInfo> GetInkInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return InkBoxes<InkBoxInfo>(inkBoxes);
            }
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

        /// <summary>Whether one of the lights is lit (someone is then called to the machine).</summary>
        protected bool AnyLightLit
        {
            get { return lights.ContainsValue(true); }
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

        /// <summary>Power-on state of the shared parts: lights off, trays and cartridges filled.</summary>
        protected virtual void Restart()
        {
            lock (stateLock)
            {
                lights.Clear();
                foreach (string number in lightNumbers)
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
            }
        }
    }
}
