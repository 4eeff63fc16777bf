// Stand-in for JuDingPrinter.SDP_8.SDP_8_Class: the newer driver of the SDP_8 board (ink port and paper
// port), as the SDP_8_new panel calls it.
using System.Collections.Generic;
using JuDingPrinter.Interface;

namespace JuDingPrinter.SDP_8
{
    public class SDP_8_Class : SDP8Board
    {
        /// <summary>Searches both ports.</summary>
        public SDP_8_Class()
            : base(string.Empty, string.Empty)
        {
        }

        /// <summary>Opens the ink and paper ports by name ("" searches for that port).</summary>
        public SDP_8_Class(string inkCom, string paperCom)
            : base(inkCom, paperCom)
        {
        }

        /// <summary>Closes both ports.</summary>
        public void CloseCOM()
        {
            CloseBoth();
        }

        public List<InkBoxInfo> GetInkInfo()
        {
            SortedDictionary<int, bool> boxes;
            ReadInk(out boxes);
            List<InkBoxInfo> list = new List<InkBoxInfo>();
            foreach (KeyValuePair<int, bool> box in boxes)
            {
                list.Add(new InkBoxInfo { BoxNumber = box.Key.ToString(), HasInk = box.Value });
            }
            return list;
        }

        public List<PaperBoxInfo> GetPaperInfo()
        {
            List<PaperBoxInfo> list = new List<PaperBoxInfo>();
            foreach (KeyValuePair<int, bool> tray in ReadPaper())
            {
                list.Add(new PaperBoxInfo { BoxNumber = tray.Key.ToString(), HasPaper = tray.Value });
            }
            return list;
        }

        /// <summary>TheBool true when the waste-ink tank is full.</summary>
        public BoolInfo IsWasteInkFull()
        {
            return new BoolInfo { TheBool = ReadWasteInkFull() };
        }

        public BoolInfo ResetInk()
        {
            return new BoolInfo { TheBool = ResetInkSystem() };
        }

        public BoolInfo ResetPaper()
        {
            return new BoolInfo { TheBool = ResetPaperSystem() };
        }

        /// <summary>Turns LED "1"-"6" on; IsLight is true when the board took the command.</summary>
        public LightInfo TurnOnLight(string lightNumber)
        {
            return new LightInfo { IsLight = SwitchLed(lightNumber, true) };
        }

        /// <summary>Turns LED "1"-"6" off; IsLight is true when the board took the command.</summary>
        public LightInfo TurnOffLight(string lightNumber)
        {
            return new LightInfo { IsLight = SwitchLed(lightNumber, false) };
        }
    }
}
