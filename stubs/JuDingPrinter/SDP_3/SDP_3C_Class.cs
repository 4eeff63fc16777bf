// Stand-in for the SDP_3C board (JuDingPrinter.SDP_3.SDP_3C_Class): a control board with three lights, a fan,
// two paper trays, the ink cartridges and a binder (stapler) with a manual mode, simulated in memory.
using System.Collections.Generic;
using JuDingPrinter.Interface;

namespace JuDingPrinter.SDP_3
{
    public class SDP_3C_Class : SDP_3Board
    {
        /// <summary>Light numbers the board knows: "1" paper exit, "2" guide light, "3" ID-card light.</summary>
        private static readonly string[] LightNumbers = { "1", "2", "3" };

        /// <summary>Staples in a full binder cartridge; each bind uses one, a system reset refills it.</summary>
        private const int StapleCapacity = 20;

        private const string BinderIdle = "待机";

        private const string BinderNoStaples = "缺钉";

        private bool blowerOn;

        private bool binderManualMode;

        /// <summary>False after power-on or a system reset until Init has moved the binder to its origin.</summary>
        private bool binderInitialised;

        private int staples;

        /// <summary>Searches the ports for the board.</summary>
        public SDP_3C_Class()
            : base(LightNumbers)
        {
            Restart();
        }

        /// <summary>Opens the given port (the one used last time) only.</summary>
        public SDP_3C_Class(string com)
            : base(com, LightNumbers)
        {
            Restart();
        }

        /// <summary>Resets the whole system to its power-on state: lights and fan off, automatic mode, binder not
        /// initialised, staples refilled.</summary>
        public BoolInfo ResetSystem()
        {
            lock (stateLock)
            {
                CheckOpen();
                Restart();
                return new BoolInfo { TheBool = true, LogString = "系统复位完成" };
            }
        }

        /// <summary>Initialises the binder: it moves to its origin and is then ready to bind.</summary>
        public BoolInfo Init()
        {
            lock (stateLock)
            {
                CheckOpen();
                binderInitialised = true;
                return new BoolInfo { TheBool = true, LogString = "装订装置初始化完成，状态：" + BinderSystemState() };
            }
        }

        /// <summary>Every sensor with its current reading.</summary>
        public List<SensorInfo> GetAllSensorStatusList()
        {
            lock (stateLock)
            {
                CheckOpen();
                return ReadSensors();
            }
        }

        /// <summary>TheBool true when no sensor reports a fault; otherwise badSensors holds the faulty sensors' names,
        /// separated by '|'.</summary>
        public BoolInfo GetAllSensorStatus(ref string badSensors)
        {
            lock (stateLock)
            {
                CheckOpen();
                List<string> bad = new List<string>();
                foreach (SensorInfo sensor in ReadSensors())
                {
                    if (!sensor.IsNormal)
                    {
                        bad.Add(sensor.SensorName);
                    }
                }
                badSensors = string.Join("|", bad.ToArray());
                return new BoolInfo { TheBool = bad.Count == 0, LogString = bad.Count == 0 ? "传感器全部正常" : "异常传感器：" + badSensors };
            }
        }

        /// <summary>"&lt;system state&gt;|&lt;initialisation state&gt;", e.g. "待机|初始化完成"; the binder can bind only in that state.</summary>
        public string GetBinderAllStatus()
        {
            lock (stateLock)
            {
                CheckOpen();
                return BinderSystemState() + "|" + (binderInitialised ? "初始化完成" : "未初始化");
            }
        }

        /// <summary>Binds once, using one staple; fails when the binder is not initialised or has no staples.</summary>
        public BoolInfo Bind()
        {
            lock (stateLock)
            {
                CheckOpen();
                if (!binderInitialised)
                {
                    return new BoolInfo { TheBool = false, LogString = "装订装置未初始化" };
                }
                if (staples <= 0)
                {
                    return new BoolInfo { TheBool = false, LogString = "装订机无钉" };
                }
                staples--;
                return new BoolInfo { TheBool = true, LogString = "装订完成，剩余钉数：" + staples };
            }
        }

        /// <summary>TheBool true while the binder has staples left.</summary>
        public BoolInfo GetBinderNailCountStatus()
        {
            lock (stateLock)
            {
                CheckOpen();
                return new BoolInfo { TheBool = staples > 0, LogString = "剩余钉数：" + staples };
            }
        }

        public BoolInfo OpenBlower()
        {
            return SetBlower(true);
        }

        public BoolInfo CloseBlower()
        {
            return SetBlower(false);
        }

        public BoolInfo OpenBinderManualMode()
        {
            return SetBinderManualMode(true);
        }

        public BoolInfo CloseBinderManualMode()
        {
            return SetBinderManualMode(false);
        }

        /// <summary>TheBool true in manual mode, false in automatic mode.</summary>
        public BoolInfo GetBinderMode()
        {
            lock (stateLock)
            {
                CheckOpen();
                return new BoolInfo { TheBool = binderManualMode, LogString = binderManualMode ? "手动模式" : "自动模式" };
            }
        }

        private BoolInfo SetBlower(bool on)
        {
            lock (stateLock)
            {
                CheckOpen();
                blowerOn = on;
                return new BoolInfo { TheBool = true, LogString = "风扇：" + (on ? "开" : "关") };
            }
        }

        private BoolInfo SetBinderManualMode(bool manual)
        {
            lock (stateLock)
            {
                CheckOpen();
                binderManualMode = manual;
                return new BoolInfo { TheBool = true, LogString = manual ? "手动模式" : "自动模式" };
            }
        }

        private string BinderSystemState()
        {
            return staples > 0 ? BinderIdle : BinderNoStaples;
        }

        /// <summary>The readings, from the state. Empty trays and an empty staple cartridge are faults.</summary>
        private List<SensorInfo> ReadSensors()
        {
            List<SensorInfo> sensors = new List<SensorInfo>();
            for (int i = 0; i < paperBoxes.Length; i++)
            {
                sensors.Add(new SensorInfo { SensorName = "纸盒" + (i + 1) + "纸张传感器", SensorStatusValue = paperBoxes[i] ? "有纸" : "无纸", IsNormal = paperBoxes[i] });
            }
            sensors.Add(new SensorInfo { SensorName = "装订机钉数量传感器", SensorStatusValue = staples > 0 ? "有钉" : "无钉", IsNormal = staples > 0 });
            sensors.Add(new SensorInfo { SensorName = "装订机原点传感器", SensorStatusValue = binderInitialised ? "到位" : "未到位", IsNormal = true });
            sensors.Add(new SensorInfo { SensorName = "风扇", SensorStatusValue = blowerOn ? "运转" : "停止", IsNormal = true });
            return sensors;
        }

        /// <summary>The power-on state: lights and fan off, automatic mode, binder not initialised, trays, cartridges
        /// and staples full.</summary>
        protected override void Restart()
        {
            lock (stateLock)
            {
                base.Restart();
                blowerOn = false;
                binderManualMode = false;
                binderInitialised = false;
                staples = StapleCapacity;
            }
        }
    }
}
