// Stand-in for the SDP_3 board (JuDingPrinter.SDP_3.SDP_3_Class): one control board with an infrared
// sensor, a guide light, an LED, two paper trays and the ink cartridges, simulated in memory.
using JuDingPrinter.Interface;

namespace JuDingPrinter.SDP_3
{
    public class SDP_3_Class : SDP_3Board
    {
        /// <summary>Light numbers the board knows: "1" the LED, "2" the guide light.</summary>
        private static readonly string[] LightNumbers = { "1", "2" };

        /// <summary>Searches the ports for the board.</summary>
        public SDP_3_Class()
            : base(LightNumbers)
        {
            Restart();
        }

        /// <summary>Opens the given port (the one used last time) only.</summary>
        public SDP_3_Class(string lastCom)
            : base(lastCom, LightNumbers)
        {
            Restart();
        }

        /// <summary>The infrared sensor in front of the machine: TheBool true when someone stands there, as while a light is lit.</summary>
        public BoolInfo IsSomeoneStandFront()
        {
            lock (stateLock)
            {
                CheckOpen();
                return new BoolInfo { TheBool = AnyLightLit, LogString = "红外感应：" + (AnyLightLit ? "有人" : "无人") };
            }
        }
    }
}
