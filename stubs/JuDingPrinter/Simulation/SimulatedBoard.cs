// Stand-in support: the serial connection of a simulated board. The board classes of JuDingPrinter and
// DaldaRelPrinter derive from it; no real port is touched.
using System;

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
