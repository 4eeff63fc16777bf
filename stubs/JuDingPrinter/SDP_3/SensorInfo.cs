// Stand-in for the sensor reply of the SDP_3C board: one sensor's name and its reading, as text.
namespace JuDingPrinter.SDP_3
{
    public class SensorInfo
    {
        public string SensorName { get; set; }

        public string SensorStatusValue { get; set; }

        /// <summary>False when the reading is one the board reports as a fault.</summary>
        internal bool IsNormal { get; set; }
    }
}
