// Stand-in for the SDP_2 reply and error types of JuDingPrinter.SDP_2: the film chip data that the RFID reader
// returns, and the error codes that the SDP_2 status queries put in their errCode.
using System.ComponentModel;

namespace JuDingPrinter.SDP_2
{
    public class RfidInfo
    {
        /// <summary>What the film roll's chip holds.</summary>
        public class PaperInfo
        {
            public string SerialNum { get; set; }

            /// <summary>The film size.</summary>
            public string Scroll_type { get; set; }

            /// <summary>The film left on the roll.</summary>
            public int Length { get; set; }

            public string Tid { get; set; }
        }
    }

    public class SDP_2_EnumErrCode
    {
        /// <summary>The codes an SDP_2 status query reports; the panel shows their [Description].</summary>
        public enum EmErrorCode
        {
            [Description("机内温度过高")]
            MachineTempHigh = 1,

            [Description("加热器温度过低")]
            HeaterTempLow = 2,

            [Description("出片通道有胶片滞留")]
            FilmInChannel = 3,

            [Description("出片通道入口传感器被遮挡")]
            FilmEntrySensorCovered = 4,

            [Description("出片通道出口传感器被遮挡")]
            FilmExitSensorCovered = 5,

            [Description("通道电机未上电")]
            MotorNoPower = 6,

            [Description("电控板串口未打开")]
            PortClosed = 7
        }
    }
}
