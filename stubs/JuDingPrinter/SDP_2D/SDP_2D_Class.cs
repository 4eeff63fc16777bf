// Stand-in for the SDP_2D board (also used by the SDP_2C panel): a simulated board with an electric door,
// three lights, two film channels with hand sensors, ink and paper boxes and a waste-ink tank, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using JuDingPrinter.Interface;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.SDP_2D
{
    public class SDP_2D_Class : SimulatedBoard
    {
        const int WasteInkCapacity = 300;
        const int InkPerReset = 1;

        bool doorOpen;
        readonly bool[] lights = new bool[3];          // 1 指示牌效果灯, 2 报告灯, 3 热敏机照明灯
        readonly bool[] handBlocking = new bool[2];    // 人手感应 1/2
        readonly int[] filmLeft = { 50, 50 };          // 胶片通道 1/2
        readonly int[] inkLevel = { 100, 100, 100, 100 };
        readonly bool[] hasPaper = { true, true };
        int wasteInk;

        public SDP_2D_Class()
        {
        }

        public SDP_2D_Class(string com)
            : base(com)
        {
        }

        public void OpenDoor()
        {
            lock (stateLock)
            {
                CheckOpen();
                doorOpen = true;
            }
        }

        public void CloseDoor()
        {
            lock (stateLock)
            {
                CheckOpen();
                doorOpen = false;
            }
        }

        /// <summary>Sensor 1 reports the door open, sensor 2 reports it closed.</summary>
        public BoolInfo IsDoorBlock(int sensor)
        {
            lock (stateLock)
            {
                CheckOpen();
                if (sensor != 1 && sensor != 2)
                {
                    throw new ArgumentOutOfRangeException("sensor", "门传感器编号" + sensor + "不存在");
                }
                return new BoolInfo { TheBool = sensor == 1 ? doorOpen : !doorOpen };
            }
        }

        /// <summary>Someone stands in front while one of the lights is lit.</summary>
        public BoolInfo IsSomeoneStandFront()
        {
            lock (stateLock)
            {
                CheckOpen();
                return new BoolInfo { TheBool = lights.Contains(true) };
            }
        }

        public List<InkBoxInfo> GetInkInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return InkBoxes<InkBoxInfo>(inkLevel.Select(level => level > 0));
            }
        }

        public List<PaperBoxInfo> GetPaperInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return PaperBoxes<PaperBoxInfo>(hasPaper);
            }
        }

        public JuDingPrinter.LightInfo TurnOnLight(string lightNo)
        {
            return SwitchLight(lightNo, true);
        }

        public JuDingPrinter.LightInfo TurnOffLight(string lightNo)
        {
            return SwitchLight(lightNo, false);
        }

        JuDingPrinter.LightInfo SwitchLight(string lightNo, bool on)
        {
            lock (stateLock)
            {
                CheckOpen();
                int n;
                if (!int.TryParse(lightNo, out n) || n < 1 || n > lights.Length)
                {
                    return new JuDingPrinter.LightInfo { IsLight = false };
                }
                lights[n - 1] = on;
                return new JuDingPrinter.LightInfo { IsLight = true };
            }
        }

        public BoolInfo IsWasteInkFull()
        {
            lock (stateLock)
            {
                CheckOpen();
                return new BoolInfo { TheBool = wasteInk >= WasteInkCapacity };
            }
        }

        /// <summary>Hand sensor n: true when no arm blocks the film channel.</summary>
        public BoolInfo IsTakeAwayScroll(int n)
        {
            lock (stateLock)
            {
                CheckOpen();
                return new BoolInfo { TheBool = !handBlocking[ChannelIndex(n)] };
            }
        }

        /// <summary>Film channel n: true while film is left in it.</summary>
        public BoolInfo IsHasScroll(int n)
        {
            lock (stateLock)
            {
                CheckOpen();
                return new BoolInfo { TheBool = filmLeft[ChannelIndex(n)] > 0 };
            }
        }

        /// <summary>Flushes the ink system: each box gives some ink, which goes to the waste tank; refused when the tank is full.</summary>
        public BoolInfo ResetInk()
        {
            lock (stateLock)
            {
                CheckOpen();
                bool ok = wasteInk + InkPerReset * inkLevel.Length <= WasteInkCapacity;
                if (ok)
                {
                    for (int i = 0; i < inkLevel.Length; i++)
                    {
                        int used = Math.Min(InkPerReset, inkLevel[i]);
                        inkLevel[i] -= used;
                        wasteInk += used;
                    }
                }
                return new BoolInfo { TheBool = ok, LogString = "墨量 " + string.Join(",", inkLevel) + "，废墨 " + wasteInk + "/" + WasteInkCapacity };
            }
        }

        int ChannelIndex(int n)
        {
            if (n != 1 && n != 2)
            {
                throw new ArgumentOutOfRangeException("n", "通道编号" + n + "不存在");
            }
            return n - 1;
        }
    }
}
