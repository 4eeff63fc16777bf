// Stand-in for JuDingPrinter.SDP_8.SDP8_IF_EXTHARD_OBJ: the older driver of the SDP_8 board (ink port and
// paper port), as the SDP_8 panel calls it. Member names are kept as the callers spell them (Ligth_LED).
using System.Collections.Generic;

namespace JuDingPrinter.SDP_8
{
    public class SDP8_IF_EXTHARD_OBJ : SDP8Board
    {
        /// <summary>Searches both ports.</summary>
        public SDP8_IF_EXTHARD_OBJ()
            : base(string.Empty, string.Empty)
        {
        }

        /// <summary>Opens the ink and paper ports by name ("" searches for that port).</summary>
        public SDP8_IF_EXTHARD_OBJ(string inkCom, string paperCom)
            : base(inkCom, paperCom)
        {
        }

        /// <summary>Closes both ports.</summary>
        public void ComTerminated()
        {
            CloseBoth();
        }

        /// <summary>
        /// dict: "0" → waste tank not full, "1".."4" → cartridge has ink. True when every cartridge has ink.
        /// </summary>
        public bool Get_Remain_Ink(ref Dictionary<string, bool> dict, ref string msg)
        {
            SortedDictionary<int, bool> boxes;
            bool enough = ReadInk(out boxes);
            dict = new Dictionary<string, bool>();
            dict.Add("0", !ReadWasteInkFull());
            foreach (KeyValuePair<int, bool> box in boxes)
            {
                dict.Add(box.Key.ToString(), box.Value);
            }
            return enough;
        }

        /// <summary>Tray number → has paper.</summary>
        public Dictionary<int, bool> PaperBoxInfo(ref string msg)
        {
            return new Dictionary<int, bool>(ReadPaper());
        }

        public bool Reset_Ink(ref string msg)
        {
            return ResetInkSystem();
        }

        /// <summary>Resets the paper system.</summary>
        public bool Reset_Mcc(ref string msg)
        {
            return ResetPaperSystem();
        }

        /// <summary>Turns LED "1"-"6" on; false for an unknown number.</summary>
        public bool Ligth_LED(string lightNumber, ref string msg)
        {
            return SwitchLed(lightNumber, true);
        }

        public bool Off_LED(string lightNumber, ref string msg)
        {
            return SwitchLed(lightNumber, false);
        }
    }
}
