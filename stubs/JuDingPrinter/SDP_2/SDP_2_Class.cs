// Stand-in for the SDP_2 board: a film and paper printer with a control board (lights, relay, heater, film channel,
// paper), an ink board (7280 and 510 cartridges, waste ink) and an RFID reader (the film roll's chip), each on its own
// serial port. Simulated in memory; no real port is touched.
using System;
using System.Collections.Generic;
using System.Linq;
using JuDingPrinter.Interface;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.SDP_2
{
    /// <summary>
    /// The control board is this SimulatedBoard's port; the ink board and the RFID reader have a port each.
    /// The main relay powers the heater and the channel motor. Temperatures follow the heater over time.
    /// Turning the print light off after a page (light on, relay on) uses a sheet and 7280 ink; a film
    /// deduction uses film and 510 ink, and the film stays in the output channel while the motor has no power.
    /// </summary>
    public class SDP_2_Class : SimulatedBoard
    {
        private const string PrintLight = "1";
        private const double AmbientTemp = 25.0;
        private const double HeaterWorkTemp = 60.0;
        private const double HeaterLowLimit = 45.0;
        private const double HeaterSeconds = 5.0;
        private const double MachineBaseTemp = 26.0;
        /// <summary>Share of the heater's rise over ambient that the machine interior takes on (60 °C heater → 34.75 °C).</summary>
        private const double HeaterShareInMachine = 0.25;
        private const double MachineHighLimit = 40.0;
        private const double MachineSeconds = 60.0;
        private const int WasteInkFull = 100;
        private const int WasteInkPerReset = 5;
        private const int FilmCoversBothSensors = 5;

        private readonly SimulatedPort inkPort;
        private readonly SimulatedPort rfidPort;

        // Control board
        private bool printLightOn;
        private bool relayOn;
        private bool heaterOn;
        private int filmInChannel;
        private double heaterTemp = AmbientTemp;
        private double machineTemp = MachineBaseTemp;
        private DateTime lastUpdate = DateTime.Now;
        private readonly int[] paperSheets = { 20, 5 };

        // Ink board: levels in percent
        private readonly Dictionary<string, int[]> inkLevels = new Dictionary<string, int[]>
        {
            { "7280", new[] { 40, 30, 20, 2 } },
            { "510", new[] { 60, 50, 40, 30 } }
        };
        private int wasteInk = 80;

        // Film roll chip
        private readonly RfidInfo.PaperInfo film = new RfidInfo.PaperInfo
        {
            SerialNum = "FR20240001",
            Scroll_type = "A4",
            Length = 50,
            Tid = "E2801170200012AB"
        };
        private bool filmChipDestroyed;

        /// <summary>Searches all three ports.</summary>
        public SDP_2_Class()
        {
            inkPort = new SimulatedPort(string.Empty);
            rfidPort = new SimulatedPort(string.Empty);
            ComposeMsg();
        }

        /// <summary>Opens the control board on mcbCom and the ink board on inkCom ("" = search); searches the RFID reader.</summary>
        public SDP_2_Class(string mcbCom, string inkCom) : base(mcbCom)
        {
            inkPort = new SimulatedPort(inkCom);
            rfidPort = new SimulatedPort(string.Empty);
            ComposeMsg();
        }

        public bool IsFindMcbCOM
        {
            get { return IsFindCOM; }
        }

        public bool IsFindInkCOM
        {
            get { return inkPort.IsFindCOM; }
        }

        public bool IsFindRfidCOM
        {
            get { return rfidPort.IsFindCOM; }
        }

        public string UsingMcbCOM
        {
            get { return UsingCOM; }
        }

        public string UsingInkCOM
        {
            get { return inkPort.UsingCOM; }
        }

        public string UsingRfidCOM
        {
            get { return rfidPort.UsingCOM; }
        }

        /// <summary>Opens the ports again, trying the given names first ("" = search); the RFID reader is searched.</summary>
        public void FindCOM(string mcbCom, string inkCom)
        {
            lock (stateLock)
            {
                FindCOM(mcbCom);
                inkPort.FindCOM(inkCom);
                rfidPort.FindCOM(string.Empty);
                ComposeMsg();
            }
        }

        public new void CloseCOM()
        {
            lock (stateLock)
            {
                base.CloseCOM();
                inkPort.CloseCOM();
                rfidPort.CloseCOM();
            }
        }

        #region Control board

        /// <summary>
        /// errCode: "machine temp|heater temp|film channel|motor", an empty slot when that part is fine.
        /// </summary>
        public BoolInfo GetInitStatus(ref string errCode)
        {
            lock (stateLock)
            {
                BeginMcb();
                string[] slots =
                {
                    MachineTempError(), HeaterTempError(), FilmChannelError(), MotorError()
                };
                bool ok = string.Join(string.Empty, slots).Length == 0;
                errCode = ok ? string.Empty : string.Join("|", slots);
                return Reply(ok, ok ? "初始化正常" : "初始化异常：" + errCode);
            }
        }

        public List<PaperBoxInfo> GetPaperInfo()
        {
            lock (stateLock)
            {
                BeginMcb();
                return PaperBoxes<PaperBoxInfo>(paperSheets.Select(left => left > 0));
            }
        }

        /// <summary>
        /// The channel motor. Answers PortClosed instead of throwing on a closed port: the panel calls it on a
        /// worker thread that rethrows, which would end the program.
        /// </summary>
        public BoolInfo GetMotorStatus(ref string errCode)
        {
            lock (stateLock)
            {
                if (!IsFindCOM)
                {
                    errCode = SDP_2_EnumErrCode.EmErrorCode.PortClosed.ToString();
                    return Reply(false, "串口未打开");
                }
                BeginMcb();
                errCode = MotorError();
                return Reply(errCode.Length == 0, relayOn ? "通道电机已上电" : "通道电机未上电");
            }
        }

        /// <summary>IsLight is true when the board took the command; an unknown light number fails.</summary>
        public LightInfo TurnOnLight(string lightNumber)
        {
            lock (stateLock)
            {
                BeginMcb();
                if (lightNumber != PrintLight)
                {
                    return new LightInfo { IsLight = false };
                }
                printLightOn = true;
                return new LightInfo { IsLight = true };
            }
        }

        /// <summary>Turning the print light off ends a page when the relay is on: it uses a sheet and 7280 ink.</summary>
        public LightInfo TurnOffLight(string lightNumber)
        {
            lock (stateLock)
            {
                BeginMcb();
                if (lightNumber != PrintLight)
                {
                    return new LightInfo { IsLight = false };
                }
                if (printLightOn && relayOn)
                {
                    PrintPage();
                }
                printLightOn = false;
                return new LightInfo { IsLight = true };
            }
        }

        /// <summary>Someone stands in front while the print light is lit.</summary>
        public BoolInfo IsSomeoneStandFront()
        {
            lock (stateLock)
            {
                BeginMcb();
                return Reply(printLightOn, printLightOn ? "有人" : "无人");
            }
        }

        /// <summary>errCode: the '|'-separated codes of the covered channel sensors.</summary>
        public BoolInfo GetAllSensorStatus(ref string errCode)
        {
            lock (stateLock)
            {
                BeginMcb();
                List<string> covered = new List<string>();
                if (filmInChannel >= FilmCoversBothSensors)
                {
                    covered.Add(SDP_2_EnumErrCode.EmErrorCode.FilmEntrySensorCovered.ToString());
                }
                if (filmInChannel > 0)
                {
                    covered.Add(SDP_2_EnumErrCode.EmErrorCode.FilmExitSensorCovered.ToString());
                }
                errCode = string.Join("|", covered.ToArray());
                return Reply(covered.Count == 0, covered.Count == 0 ? "传感器正常" : "传感器异常：" + errCode);
            }
        }

        /// <summary>errCode: one code.</summary>
        public BoolInfo GetFilmOutputChannelStatus(ref string errCode)
        {
            lock (stateLock)
            {
                BeginMcb();
                errCode = FilmChannelError();
                return Reply(errCode.Length == 0, errCode.Length == 0 ? "出片通道通畅" : "出片通道有胶片：" + filmInChannel);
            }
        }

        /// <summary>errCode: one code.</summary>
        public BoolInfo GetMachineTempStatus(ref string errCode)
        {
            lock (stateLock)
            {
                BeginMcb();
                errCode = MachineTempError();
                return Reply(errCode.Length == 0, "机内温度：" + Round(machineTemp));
            }
        }

        /// <summary>errCode: one code.</summary>
        public BoolInfo GetHeaterTempStatus(ref string errCode)
        {
            lock (stateLock)
            {
                BeginMcb();
                errCode = HeaterTempError();
                return Reply(errCode.Length == 0, "加热器温度：" + Round(heaterTemp));
            }
        }

        /// <summary>Sensor 1 is the heater, 2 the machine interior; any other sensor throws.</summary>
        public double GetDeviceTemp(int sensor)
        {
            lock (stateLock)
            {
                BeginMcb();
                switch (sensor)
                {
                    case 1:
                        return Round(heaterTemp);
                    case 2:
                        return Round(machineTemp);
                    default:
                        throw new ArgumentException("未知的温度传感器：" + sensor);
                }
            }
        }

        /// <summary>
        /// Restores the control board's starting state (light, relay and heater off, channel cleared). Answers false
        /// instead of throwing on a closed port: the panel calls it on a worker thread without a catch.
        /// </summary>
        public BoolInfo ResetSystem()
        {
            lock (stateLock)
            {
                if (!IsFindCOM)
                {
                    return Reply(false, "串口未打开");
                }
                BeginMcb();
                printLightOn = false;
                relayOn = false;
                heaterOn = false;
                filmInChannel = 0;
                return Reply(true, "电控板已复位");
            }
        }

        public BoolInfo TurnOnHeater()
        {
            lock (stateLock)
            {
                BeginMcb();
                heaterOn = true;
                return Reply(true, "加热器已打开");
            }
        }

        public BoolInfo TurnOffHeater()
        {
            lock (stateLock)
            {
                BeginMcb();
                heaterOn = false;
                return Reply(true, "加热器已关闭");
            }
        }

        public BoolInfo GetHeaterStatus()
        {
            lock (stateLock)
            {
                BeginMcb();
                return Reply(heaterOn, heaterOn ? "加热器开" : "加热器关");
            }
        }

        /// <summary>Powers the heater and the channel motor; the motor then carries out film left in the channel.</summary>
        public BoolInfo TurnOnRelay()
        {
            lock (stateLock)
            {
                BeginMcb();
                relayOn = true;
                filmInChannel = 0;
                return Reply(true, "总路继电器已打开");
            }
        }

        #endregion

        #region Ink board

        /// <summary>printerType "7280" or "510"; any other type throws.</summary>
        public List<InkBoxInfo> GetInkInfo(string printerType)
        {
            lock (stateLock)
            {
                inkPort.EnsureOpen();
                int[] levels;
                if (printerType == null || !inkLevels.TryGetValue(printerType, out levels))
                {
                    throw new ArgumentException("未知的打印机类型：" + printerType);
                }
                return InkBoxes<InkBoxInfo>(levels.Select(left => left > 0));
            }
        }

        public BoolInfo IsWasteInkFull()
        {
            lock (stateLock)
            {
                inkPort.EnsureOpen();
                bool full = wasteInk >= WasteInkFull;
                return Reply(full, "废墨：" + wasteInk + "%");
            }
        }

        /// <summary>Primes the ink system: a little ink from every cartridge goes to the waste tank.</summary>
        public BoolInfo ResetInk()
        {
            lock (stateLock)
            {
                inkPort.EnsureOpen();
                foreach (int[] levels in inkLevels.Values)
                {
                    UseInk(levels, 1);
                }
                wasteInk = Math.Min(WasteInkFull, wasteInk + WasteInkPerReset);
                return Reply(true, "墨水系统已复位，废墨：" + wasteInk + "%");
            }
        }

        #endregion

        #region RFID

        /// <summary>Deducts length from the film chip (a print used it): fails on a bad length, too little film or a destroyed chip.</summary>
        public BoolInfo RfidFilmDeduction(int length, ref string errorCode)
        {
            lock (stateLock)
            {
                rfidPort.EnsureOpen();
                errorCode = FilmChipError();
                if (errorCode.Length == 0 && length <= 0)
                {
                    errorCode = "扣减长度无效：" + length;
                }
                if (errorCode.Length == 0 && length > film.Length)
                {
                    errorCode = "胶片余量不足：" + film.Length;
                }
                if (errorCode.Length > 0)
                {
                    return Reply(false, errorCode);
                }
                film.Length -= length;
                UseInk(inkLevels["510"], 1);
                if (!relayOn)
                {
                    // The channel motor has no power, so the printed film stays in the output channel.
                    filmInChannel += length;
                }
                return Reply(true, "胶片余量：" + film.Length);
            }
        }

        /// <summary>Reads the film chip into info; fails when the chip was destroyed.</summary>
        public BoolInfo RfidRefresh(ref RfidInfo.PaperInfo info, ref string errorCode)
        {
            lock (stateLock)
            {
                rfidPort.EnsureOpen();
                errorCode = FilmChipError();
                if (errorCode.Length > 0)
                {
                    return Reply(false, errorCode);
                }
                info = new RfidInfo.PaperInfo
                {
                    SerialNum = film.SerialNum,
                    Scroll_type = film.Scroll_type,
                    Length = film.Length,
                    Tid = film.Tid
                };
                return Reply(true, "胶片余量：" + film.Length);
            }
        }

        /// <summary>Destroys the film chip; fails when it is already destroyed.</summary>
        public BoolInfo RfidDestroy(ref string errorCode)
        {
            lock (stateLock)
            {
                rfidPort.EnsureOpen();
                errorCode = FilmChipError();
                if (errorCode.Length > 0)
                {
                    return Reply(false, errorCode);
                }
                filmChipDestroyed = true;
                return Reply(true, "胶片芯片已销毁");
            }
        }

        #endregion

        /// <summary>Checks the control board's port and brings the temperatures up to now.</summary>
        private void BeginMcb()
        {
            CheckOpen();
            DateTime now = DateTime.Now;
            double seconds = (now - lastUpdate).TotalSeconds;
            lastUpdate = now;
            double heaterTarget = heaterOn && relayOn ? HeaterWorkTemp : AmbientTemp;
            heaterTemp = heaterTarget + (heaterTemp - heaterTarget) * Math.Exp(-seconds / HeaterSeconds);
            double machineTarget = MachineBaseTemp + (heaterTemp - AmbientTemp) * HeaterShareInMachine;
            machineTemp = machineTarget + (machineTemp - machineTarget) * Math.Exp(-seconds / MachineSeconds);
        }

        private string MachineTempError()
        {
            return machineTemp > MachineHighLimit ? SDP_2_EnumErrCode.EmErrorCode.MachineTempHigh.ToString() : string.Empty;
        }

        private string HeaterTempError()
        {
            return heaterOn && heaterTemp < HeaterLowLimit ? SDP_2_EnumErrCode.EmErrorCode.HeaterTempLow.ToString() : string.Empty;
        }

        private string FilmChannelError()
        {
            return filmInChannel > 0 ? SDP_2_EnumErrCode.EmErrorCode.FilmInChannel.ToString() : string.Empty;
        }

        private string MotorError()
        {
            return relayOn ? string.Empty : SDP_2_EnumErrCode.EmErrorCode.MotorNoPower.ToString();
        }

        private string FilmChipError()
        {
            return filmChipDestroyed ? "胶片芯片已销毁" : string.Empty;
        }

        /// <summary>One page: a sheet from the first box that has paper, and 7280 ink; nothing without paper.</summary>
        private void PrintPage()
        {
            int box = Array.FindIndex(paperSheets, sheets => sheets > 0);
            if (box < 0)
            {
                return;
            }
            paperSheets[box]--;
            UseInk(inkLevels["7280"], 1);
        }

        private static void UseInk(int[] levels, int amount)
        {
            for (int i = 0; i < levels.Length; i++)
            {
                levels[i] = Math.Max(0, levels[i] - amount);
            }
        }

        /// <summary>Called right after the control board's FindCOM, whose Msg it extends with the other two ports.</summary>
        private void ComposeMsg()
        {
            Msg = "电控板：" + Msg + "；墨水板：" + inkPort.Msg + "；RFID读写器：" + rfidPort.Msg;
        }

        private static double Round(double temp)
        {
            return Math.Round(temp, 1);
        }

        private static BoolInfo Reply(bool ok, string log)
        {
            return new BoolInfo { TheBool = ok, LogString = log };
        }
    }
}
