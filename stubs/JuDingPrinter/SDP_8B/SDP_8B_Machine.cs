// Stand-in support for the SDP_8B boards: the simulated printer behind them (ink system with waste-ink
// tank, four paper trays, lights by number, light-guide plate, presence sensor), written once for
// SDP_8B_Class (1.0 and 2.0 board) and SDP_8B_2_Class. The boards hold their stateLock around every call.
using System;
using System.Collections.Generic;
using JuDingPrinter.Interface;

namespace JuDingPrinter.SDP_8B
{
    internal class SDP_8B_Machine
    {
        const int WasteInkCapacity = 60;

        /// <summary>Starting ink units of boxes 1..14: 1-4 the 451 module, 5-9 7280(1), 10-14 7280(2).</summary>
        static readonly int[] StartInk = { 4, 2, 6, 1, 5, 3, 0, 4, 2, 3, 6, 2, 0, 5 };

        /// <summary>The trays as the board reports them: 7280(1) at position 1, 7280(2) at 2, the 451 boxes 1 and 2 at 3.</summary>
        static readonly string[] TrayPos = { "1", "2", "3", "3" };
        static readonly string[] TrayBox = { "1", "1", "1", "2" };
        static readonly int[] StartSheets = { 3, 0, 4, 1 };

        const int StartWasteInk = 30;

        readonly int[] inkLevel;
        readonly int[] sheets = new int[StartSheets.Length];
        readonly Dictionary<string, bool> lights = new Dictionary<string, bool>();
        int wasteInk = StartWasteInk;
        bool addInkFault;
        bool lightGuideSwitched;

        /// <summary>A machine with the first inkBoxes ink boxes and the given light numbers, all lights off.</summary>
        public SDP_8B_Machine(int inkBoxes, params string[] lightNumbers)
        {
            inkLevel = new int[inkBoxes];
            Array.Copy(StartInk, inkLevel, inkBoxes);
            Array.Copy(StartSheets, sheets, sheets.Length);
            foreach (string number in lightNumbers)
            {
                lights[number] = false;
            }
        }

        public List<InkBoxInfo> GetInkInfo()
        {
            List<InkBoxInfo> boxes = new List<InkBoxInfo>();
            for (int i = 0; i < inkLevel.Length; i++)
            {
                boxes.Add(new InkBoxInfo { BoxNumber = (i + 1).ToString(), HasInk = inkLevel[i] > 0 });
            }
            return boxes;
        }

        public List<PaperBoxInfo> GetPaperInfo()
        {
            List<PaperBoxInfo> trays = new List<PaperBoxInfo>();
            for (int i = 0; i < sheets.Length; i++)
            {
                trays.Add(new PaperBoxInfo { Pos = TrayPos[i], BoxNumber = TrayBox[i], HasPaper = sheets[i] > 0 });
            }
            return trays;
        }

        public BoolInfo IsWasteInkFull()
        {
            return new BoolInfo { TheBool = wasteInk >= WasteInkCapacity, LogString = "废墨" + wasteInk + "/" + WasteInkCapacity };
        }

        public BoolInfo IsAddInkFault()
        {
            return new BoolInfo { TheBool = addInkFault, LogString = addInkFault ? "上次排墨时有墨盒无墨" : "加墨正常" };
        }

        /// <summary>Someone stands in front while one of the lights is lit.</summary>
        public BoolInfo IsSomeoneStandFront()
        {
            return new BoolInfo { TheBool = lights.ContainsValue(true) };
        }

        /// <summary>
        /// Ink-system reset: the boxes and the waste-ink tank back as at the start; a box that is empty then
        /// raises the add-ink fault.
        /// </summary>
        public BoolInfo ResetInk()
        {
            Array.Copy(StartInk, inkLevel, inkLevel.Length);
            wasteInk = StartWasteInk;
            addInkFault = Array.IndexOf(inkLevel, 0) >= 0;
            return new BoolInfo { TheBool = true };
        }

        /// <summary>Paper-system reset: the trays back as at the start.</summary>
        public BoolInfo ResetPaper()
        {
            Array.Copy(StartSheets, sheets, sheets.Length);
            return new BoolInfo { TheBool = true };
        }

        /// <summary>IsLight is true when the board knows the light number and switched it.</summary>
        public LightInfo SetLight(string lightNumber, bool on)
        {
            if (lightNumber == null || !lights.ContainsKey(lightNumber))
            {
                return new LightInfo { IsLight = false };
            }
            lights[lightNumber] = on;
            return new LightInfo { IsLight = true };
        }

        /// <summary>Switches light-guide plate 1 over; the board has no other plate.</summary>
        public BoolInfo SwitchLightGuide(string plate)
        {
            if (plate != "1")
            {
                return new BoolInfo { TheBool = false, LogString = "导光板" + plate + "不存在" };
            }
            lightGuideSwitched = !lightGuideSwitched;
            return new BoolInfo { TheBool = true, LogString = "导光板" + plate + (lightGuideSwitched ? "已切换" : "已切回") };
        }

        /// <summary>Device init: every light off and the light-guide plate back, then the ink and paper resets.</summary>
        public BoolInfo Init()
        {
            foreach (string number in new List<string>(lights.Keys))
            {
                lights[number] = false;
            }
            lightGuideSwitched = false;
            ResetInk();
            return ResetPaper();
        }
    }
}
