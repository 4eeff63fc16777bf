// Stand-in support for the SDP_8 board: the simulated board behind both of its driver classes
// (SDP8_IF_EXTHARD_OBJ and SDP_8_Class). The board has an ink port (cartridges, waste-ink tank) and a paper
// port (paper trays, LEDs 1-6); each port is a SimulatedBoard connection. No real port is touched.
using System;
using System.Collections.Generic;
using System.Globalization;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.SDP_8
{
    public abstract class SDP8Board
    {
        /// <summary>Ink units in cartridges 1-4 at the start (cartridge 4 starts empty).</summary>
        private static readonly int[] StartInk = { 30, 18, 6, 0 };

        /// <summary>Ink units each cartridge gives to the waste tank in one ink-system reset (head priming).</summary>
        private const int PrimeUse = 1;

        private const int WasteCapacity = 100;

        private const int StartWaste = 80;

        /// <summary>Sheets in paper trays 1-2 at the start.</summary>
        private static readonly int[] StartPaper = { 25, 3 };

        private const int LedCount = 6;

        private readonly object boardLock = new object();

        private readonly int[] inkLevels = (int[])StartInk.Clone();

        private int wasteInk = StartWaste;

        private readonly int[] paperSheets = (int[])StartPaper.Clone();

        private readonly bool[] leds = new bool[LedCount];

        protected readonly SimulatedPort inkPort;

        protected readonly SimulatedPort paperPort;

        /// <summary>Opens the given ports; an empty name searches for that port.</summary>
        protected SDP8Board(string inkCom, string paperCom)
        {
            inkPort = new SimulatedPort(inkCom);
            paperPort = new SimulatedPort(paperCom);
        }

        public bool IsFindInkCOM
        {
            get { return inkPort.IsFindCOM; }
        }

        public bool IsFindPaperCOM
        {
            get { return paperPort.IsFindCOM; }
        }

        public string UsingInkCOM
        {
            get { return inkPort.UsingCOM ?? string.Empty; }
        }

        public string UsingPaperCOM
        {
            get { return paperPort.UsingCOM ?? string.Empty; }
        }

        public string Msg
        {
            get { return "墨水串口：" + inkPort.Msg + "；纸张串口：" + paperPort.Msg; }
        }

        /// <summary>Opens both ports again ("" searches); true when either answers.</summary>
        public bool FindCOM(string inkCom, string paperCom)
        {
            bool ink = inkPort.FindCOM(inkCom);
            bool paper = paperPort.FindCOM(paperCom);
            return ink || paper;
        }

        protected void CloseBoth()
        {
            inkPort.CloseCOM();
            paperPort.CloseCOM();
        }

        /// <summary>Cartridge number → has ink; true when every cartridge has ink.</summary>
        protected bool ReadInk(out SortedDictionary<int, bool> boxes, out string msg)
        {
            inkPort.EnsureOpen();
            lock (boardLock)
            {
                boxes = new SortedDictionary<int, bool>();
                List<string> empty = new List<string>();
                for (int i = 0; i < inkLevels.Length; i++)
                {
                    boxes.Add(i + 1, inkLevels[i] > 0);
                    if (inkLevels[i] <= 0)
                    {
                        empty.Add("墨盒" + (i + 1));
                    }
                }
                msg = empty.Count == 0 ? "墨量充足" : string.Join("、", empty.ToArray()) + "无墨";
                return empty.Count == 0;
            }
        }

        protected bool ReadWasteInkFull(out string msg)
        {
            inkPort.EnsureOpen();
            lock (boardLock)
            {
                msg = "废墨量" + wasteInk + "/" + WasteCapacity;
                return wasteInk >= WasteCapacity;
            }
        }

        /// <summary>Ink-system reset: primes the heads, drawing ink from each cartridge into the waste tank; refused when the tank is full.</summary>
        protected bool ResetInkSystem(out string msg)
        {
            inkPort.EnsureOpen();
            lock (boardLock)
            {
                if (wasteInk >= WasteCapacity)
                {
                    msg = "废墨已满，墨系统不能复位";
                    return false;
                }
                for (int i = 0; i < inkLevels.Length; i++)
                {
                    int use = Math.Min(PrimeUse, inkLevels[i]);
                    inkLevels[i] -= use;
                    wasteInk = Math.Min(WasteCapacity, wasteInk + use);
                }
                msg = "墨系统复位完成，废墨量" + wasteInk + "/" + WasteCapacity;
                return true;
            }
        }

        /// <summary>Tray number → has paper.</summary>
        protected SortedDictionary<int, bool> ReadPaper(out string msg)
        {
            paperPort.EnsureOpen();
            lock (boardLock)
            {
                SortedDictionary<int, bool> trays = new SortedDictionary<int, bool>();
                List<string> counts = new List<string>();
                for (int i = 0; i < paperSheets.Length; i++)
                {
                    trays.Add(i + 1, paperSheets[i] > 0);
                    counts.Add("纸盒" + (i + 1) + "余" + paperSheets[i] + "张");
                }
                msg = string.Join("，", counts.ToArray());
                return trays;
            }
        }

        /// <summary>Paper-system reset: homes the paper path, feeding one sheet from each tray that has paper.</summary>
        protected bool ResetPaperSystem(out string msg)
        {
            paperPort.EnsureOpen();
            lock (boardLock)
            {
                int fed = 0;
                for (int i = 0; i < paperSheets.Length; i++)
                {
                    if (paperSheets[i] > 0)
                    {
                        paperSheets[i]--;
                        fed++;
                    }
                }
                msg = fed > 0 ? "纸系统复位完成，走纸" + fed + "张" : "纸盒均无纸，纸系统不能复位";
                return fed > 0;
            }
        }

        /// <summary>Switches LED "1"-"6"; false for a number the board does not have.</summary>
        protected bool SwitchLed(string lightNumber, bool on, out string msg)
        {
            paperPort.EnsureOpen();
            int number;
            if (!int.TryParse(lightNumber, NumberStyles.None, CultureInfo.InvariantCulture, out number) || number < 1 || number > LedCount)
            {
                msg = "无此灯号：" + lightNumber;
                return false;
            }
            lock (boardLock)
            {
                bool was = leds[number - 1];
                leds[number - 1] = on;
                msg = "LED" + number + (was == on ? "已是" : "已") + (on ? "亮" : "灭");
                return true;
            }
        }
    }
}
