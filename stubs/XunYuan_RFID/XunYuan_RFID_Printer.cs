// Stand-in for XunYuan_RFID.XunYuan_RFID_Printer, the RFID reader of the film roll. The SDP_2 panel only creates
// one (its RFID work goes through SDP_2_Class), so only the constructor is written; it opens no port.
namespace XunYuan_RFID
{
    public class XunYuan_RFID_Printer
    {
        /// <summary>A reader not yet connected; it keeps no other state.</summary>
        public XunYuan_RFID_Printer()
        {
        }
    }
}
