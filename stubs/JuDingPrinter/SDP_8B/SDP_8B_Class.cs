// Stand-in for the SDP_8B board, 1.0 and 2.0: the 1.0 board answers on an ink port and a paper port
// (14 ink boxes), the 2.0 board on one port that the panel shows as the ink port (ink boxes 1-4).
// Simulated in memory (SDP_8B_Machine); no real port is touched.
using System.Collections.Generic;
using JuDingPrinter.Interface;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.SDP_8B
{
    public class SDP_8B_Class : SimulatedBoard
    {
        /// <summary>The board that a new object finds: false = the 1.0 board, true = the 2.0 board.</summary>
        public static bool SimulateVersion2_0 = false;

        readonly SDP_8B_Machine machine;

        /// <summary>The 1.0 board's paper port; null on the 2.0 board, whose one port is the ink port.</summary>
        readonly SimulatedPort paperPort;

        /// <summary>Searches both ports.</summary>
        public SDP_8B_Class()
            : this(string.Empty, string.Empty)
        {
        }

        /// <summary>Opens the given ports; an empty name searches for that port.</summary>
        public SDP_8B_Class(string inkCom, string paperCom)
            : base(inkCom)
        {
            IsVerson_2_0 = SimulateVersion2_0;
            machine = new SDP_8B_Machine(IsVerson_2_0 ? 4 : 14, "1", "2", "3", "4");
            paperPort = IsVerson_2_0 ? null : new SimulatedPort(paperCom);
            JoinMsg();
        }

        public bool IsVerson_2_0 { get; private set; }

        public bool IsFindInkCOM
        {
            get { return IsFindCOM; }
        }

        public string UsingInkCOM
        {
            get { return UsingCOM ?? string.Empty; }
        }

        public bool IsFindPaperCOM
        {
            get { return paperPort != null && paperPort.IsFindCOM; }
        }

        public string UsingPaperCOM
        {
            get { return paperPort == null ? string.Empty : paperPort.UsingCOM ?? string.Empty; }
        }

        public void FindCOM(string inkCom, string paperCom)
        {
            lock (stateLock)
            {
                FindCOM(inkCom);
                if (paperPort != null)
                {
                    paperPort.FindCOM(paperCom);
                }
                JoinMsg();
            }
        }

        /// <summary>Closes both ports.</summary>
        public new void CloseCOM()
        {
            lock (stateLock)
            {
                base.CloseCOM();
                if (paperPort != null)
                {
                    paperPort.CloseCOM();
                }
            }
        }

        void JoinMsg()
        {
            if (paperPort != null)
            {
                Msg = "墨水串口：" + Msg + "，纸张串口：" + paperPort.Msg;
            }
        }

        /// <summary>Paper, presence and light commands go to the paper port (the one port on the 2.0 board).</summary>
        void CheckPaperOpen()
        {
            if (paperPort == null)
            {
                CheckOpen();
            }
            else
            {
                paperPort.EnsureOpen();
            }
        }

        public List<InkBoxInfo> GetInkInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return machine.GetInkInfo();
            }
        }

        public BoolInfo IsWasteInkFull()
        {
            lock (stateLock)
            {
                CheckOpen();
                return machine.IsWasteInkFull();
            }
        }

        public BoolInfo IsAddInkFault()
        {
            lock (stateLock)
            {
                CheckOpen();
                return machine.IsAddInkFault();
            }
        }

        public BoolInfo ResetInk()
        {
            lock (stateLock)
            {
                CheckOpen();
                return machine.ResetInk();
            }
        }

        public List<PaperBoxInfo> GetPaperInfo()
        {
            lock (stateLock)
            {
                CheckPaperOpen();
                return machine.GetPaperInfo();
            }
        }

        public BoolInfo IsSomeoneStandFront()
        {
            lock (stateLock)
            {
                CheckPaperOpen();
                return machine.IsSomeoneStandFront();
            }
        }

        public BoolInfo ResetPaper()
        {
            lock (stateLock)
            {
                CheckPaperOpen();
                return machine.ResetPaper();
            }
        }

        /// <summary>Lights "1"-"3" are the LED boards, "4" the 451 paper light.</summary>
        public LightInfo TurnOnLight(string lightNumber)
        {
            lock (stateLock)
            {
                CheckPaperOpen();
                return machine.SetLight(lightNumber, true);
            }
        }

        public LightInfo TurnOffLight(string lightNumber)
        {
            lock (stateLock)
            {
                CheckPaperOpen();
                return machine.SetLight(lightNumber, false);
            }
        }

        /// <summary>Switches the light-guide plate; the board has plate "1" only.</summary>
        public BoolInfo SwitchLight(string plate)
        {
            lock (stateLock)
            {
                CheckPaperOpen();
                return machine.SwitchLightGuide(plate);
            }
        }
    }
}
