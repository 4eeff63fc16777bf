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

        private const int WasteCapacity = 100;

        private const int StartWaste = 80;

        /// <summary>Sheets in paper trays 1-2 at the start.</summary>
        private static readonly int[] StartPaper = { 25, 3 };

        private const int LedCount = 6;

        private readonly object boardLock = new object();

        private readonly int[] inkLevels = (int[])StartInk.Clone();

        private int wasteInk = StartWaste;

        private readonly int[] paperSheets = (int[])StartPaper.Clone();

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
        protected bool ReadInk(out SortedDictionary<int, bool> boxes)
        {
            inkPort.EnsureOpen();
            lock (boardLock)
            {
                boxes = new SortedDictionary<int, bool>();
                for (int i = 0; i < inkLevels.Length; i++)
                {
                    boxes.Add(i + 1, inkLevels[i] > 0);
                }
                return !boxes.ContainsValue(false);
            }
        }

        protected bool ReadWasteInkFull()
        {
            inkPort.EnsureOpen();
            lock (boardLock)
            {
                return wasteInk >= WasteCapacity;
            }
        }

        /// <summary>Ink-system reset: the cartridges and the waste-ink tank back as at the start.</summary>
        protected bool ResetInkSystem()
        {
            inkPort.EnsureOpen();
            lock (boardLock)
            {
                Array.Copy(StartInk, inkLevels, inkLevels.Length);
                wasteInk = StartWaste;
                return true;
            }
        }

        /// <summary>Tray number → has paper.</summary>
        protected SortedDictionary<int, bool> ReadPaper()
        {
            paperPort.EnsureOpen();
            lock (boardLock)
            {
                SortedDictionary<int, bool> trays = new SortedDictionary<int, bool>();
                for (int i = 0; i < paperSheets.Length; i++)
                {
                    trays.Add(i + 1, paperSheets[i] > 0);
                }
                return trays;
            }
        }

        /// <summary>Paper-system reset: the trays back as at the start.</summary>
        protected bool ResetPaperSystem()
        {
            paperPort.EnsureOpen();
            lock (boardLock)
            {
                Array.Copy(StartPaper, paperSheets, paperSheets.Length);
                return true;
            }
        }

        /// <summary>Switches LED "1"-"6" (nothing on the board reads them back); false for a number the board does not have.</summary>
        protected bool SwitchLed(string lightNumber, bool on)
        {
            paperPort.EnsureOpen();
            int number;
            return int.TryParse(lightNumber, NumberStyles.None, CultureInfo.InvariantCulture, out number) && number >= 1 && number <= LedCount;
        }
    }
}
