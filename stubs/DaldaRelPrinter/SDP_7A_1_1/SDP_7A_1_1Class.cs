// Stand-in for the SDP_7A_1_1 board, which also answers for a 1.0 board: eleven numbered lights on a 1.1 board
// ("7"/"8" at the two 7280 printer slots), two on a 1.0 board ("1"/"2" at those slots), the light-guide strip,
// the vibration alarm, the two 7280 paper boxes, the waste-ink tank and the sensor for a person in front,
// simulated in memory (see JuDingPrinter.Simulation.SimulatedKioskBoard).
using DaldaRelPrinter.Interface;
using JuDingPrinter.Simulation;

namespace DaldaRelPrinter.SDP_7A_1_1
{
    public class SDP_7A_1_1Class : SimulatedKioskBoard<BoolInfo, LightInfo, PaperBoxInfo>
    {
        /// <summary>The version the simulated board reports when it is found: "1.1", or "1.0" to simulate a 1.0 board.</summary>
        public static string BoardVersion = "1.1";

        string foundVersion;
        bool guideStripOn;
        bool alarmOn;

        public SDP_7A_1_1Class()
        {
            ReadVersion();
        }

        public SDP_7A_1_1Class(string com)
            : base(com)
        {
            ReadVersion();
        }

        /// <summary>True when the board found reported version 1.0.</summary>
        public bool IsVerson_1_0
        {
            get
            {
                lock (stateLock)
                {
                    return foundVersion == "1.0";
                }
            }
        }

        /// <summary>Opens com (or searches when it is empty) and reads the version of the board found.</summary>
        public new bool FindCOM(string com)
        {
            bool found = base.FindCOM(com);
            ReadVersion();
            return found;
        }

        /// <summary>Light-guide strip (1.1 boards): "" toggles it; any other mode is not known.</summary>
        public BoolInfo SwitchLight(string mode)
        {
            lock (stateLock)
            {
                CheckOpen();
                if (IsVerson_1_0 || !string.IsNullOrEmpty(mode))
                {
                    return Answer(false, "SwitchLight(" + mode + ")=unknown");
                }
                guideStripOn = !guideStripOn;
                return Answer(true, "LightGuideStrip=" + (guideStripOn ? 1 : 0));
            }
        }

        public BoolInfo OpenAlarm()
        {
            return SetAlarm(true);
        }

        public BoolInfo CloseAlarm()
        {
            return SetAlarm(false);
        }

        public BoolInfo IsAlarmIng()
        {
            lock (stateLock)
            {
                CheckOpen();
                return Answer(alarmOn, "Alarm=" + (alarmOn ? 1 : 0));
            }
        }

        public BoolInfo IsWasteInkFull()
        {
            return ReadWasteInkFull();
        }

        /// <summary>System reset: lights, strip and alarm off, paper boxes reloaded, waste-ink tank emptied.</summary>
        public BoolInfo ResetPaper()
        {
            return ResetBoard();
        }

        protected override void RestoreStartState()
        {
            base.RestoreStartState();
            guideStripOn = false;
            alarmOn = false;
        }

        protected override int[] StartSheets
        {
            get { return new[] { 3, 2 }; }
        }

        protected override bool HasLight(string lightNo)
        {
            return IsLightNumber(lightNo, IsVerson_1_0 ? 2 : 11);
        }

        /// <summary>The slots of 7280 printers 1 and 2 (fed by paper boxes 1 and 2): lights "7"/"8", or "1"/"2" on a 1.0 board.</summary>
        protected override int PaperBoxAtLight(string lightNo)
        {
            string first = IsVerson_1_0 ? "1" : "7";
            string second = IsVerson_1_0 ? "2" : "8";
            return lightNo == first ? 1 : lightNo == second ? 2 : 0;
        }

        BoolInfo SetAlarm(bool on)
        {
            lock (stateLock)
            {
                CheckOpen();
                alarmOn = on;
                return Answer(true, "Alarm=" + (on ? 1 : 0));
            }
        }

        void ReadVersion()
        {
            lock (stateLock)
            {
                if (IsFindCOM)
                {
                    foundVersion = BoardVersion;
                }
            }
        }
    }
}
