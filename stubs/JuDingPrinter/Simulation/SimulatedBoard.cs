// Stand-in support: the serial connection of a simulated board. The board classes of JuDingPrinter and
// DaldaRelPrinter derive from it; no real port is touched.
using System;
using System.Collections.Generic;
using System.Linq;
using JuDingPrinter.Interface;

namespace JuDingPrinter.Simulation
{
    public class SimulatedBoard
    {
        /// <summary>The one port on which a searching constructor finds the simulated board.</summary>
        public static string PortName = "COM1";

        protected readonly object stateLock = new object();

        /// <summary>Searches the ports: the board is found on PortName.</summary>
        public SimulatedBoard()
        {
            FindCOM(string.Empty);
        }

        /// <summary>Opens the given port only.</summary>
        public SimulatedBoard(string com)
        {
            FindCOM(com);
        }

        public bool IsFindCOM { get; protected set; }

        public string UsingCOM { get; protected set; }

        public string Msg { get; protected set; }

        /// <summary>Opens com, or searches every port when com is empty; true when the board answers.</summary>
        public bool FindCOM(string com)
        {
            lock (stateLock)
            {
                string target = string.IsNullOrEmpty(com) ? PortName : com;
                IsFindCOM = string.Equals(target, PortName, StringComparison.OrdinalIgnoreCase);
                UsingCOM = IsFindCOM ? PortName : string.Empty;
                Msg = IsFindCOM ? "找到电路板，串口：" + PortName : (string.IsNullOrEmpty(com) ? "未找到电路板" : "串口" + com + "上未找到电路板");
                return IsFindCOM;
            }
        }

        public void CloseCOM()
        {
            lock (stateLock)
            {
                IsFindCOM = false;
                Msg = "串口已关闭";
            }
        }

        /// <summary>One ink box per entry, numbered from 1.</summary>
        protected static List<TInk> InkBoxes<TInk>(IEnumerable<bool> hasInk) where TInk : InkBoxInfo, new()
        {
            return hasInk.Select((has, i) => new TInk { BoxNumber = (i + 1).ToString(), HasInk = has }).ToList();
        }

        /// <summary>One paper box per entry, numbered from 1.</summary>
        protected static List<TPaper> PaperBoxes<TPaper>(IEnumerable<bool> hasPaper) where TPaper : PaperBoxInfo, new()
        {
            return hasPaper.Select((has, i) => new TPaper { BoxNumber = (i + 1).ToString(), HasPaper = has }).ToList();
        }

        /// <summary>Throws as a driver does when a command goes to a port that is not open.</summary>
        protected void CheckOpen()
        {
            if (!IsFindCOM)
            {
                throw new InvalidOperationException("串口未打开");
            }
        }
    }
}
