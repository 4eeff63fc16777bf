// Stand-in support for the Bejing_Obrorio boards of JuDingPrinter and DaldaRelPrinter: one simulated light board
// (lights, the 451 module's ink and paper sensors, shake alarm, reset), written once. Each vendor's board class
// derives from it with its own reply types and light enum, which it maps onto EnumLightType.
using System;
using System.Collections.Generic;
using System.Linq;
using JuDingPrinter.allglb;
using JuDingPrinter.Interface;
using JuDingPrinter.Interface.JuDingPrinterEntity;
using JuDingPrinter.Interface.LightInfo;
using JuDingPrinter.net_contact;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.Bejing_Obrorio
{
    public abstract class LightBoard<TEnum, TLight, TBool, TInk, TPaper> : SimulatedBoard
        where TEnum : struct
        where TLight : JuDingPrinter.LightInfo, new()
        where TBool : BoolInfo, new()
        where TInk : InkBoxInfo, new()
        where TPaper : PaperBoxInfo, new()
    {
        private readonly Func<TEnum, EnumLightType?> lightOf;
        private readonly EnumLightType[] fitted;
        private readonly int inkBoxes;
        private readonly int paperBoxes;
        private readonly HashSet<EnumLightType> lit = new HashSet<EnumLightType>();
        private bool[] hasInk;
        private bool[] hasPaper;
        private bool shakeAlarmOn;

        /// <summary>
        /// A board on port com ("" or null = search), with the given lights and sensor inputs; lightOf names the
        /// light a vendor's enum value stands for (null = none this library knows).
        /// </summary>
        protected LightBoard(string com, Func<TEnum, EnumLightType?> lightOf, int inkBoxes, int paperBoxes, params EnumLightType[] fitted)
            : base(com)
        {
            this.lightOf = lightOf;
            this.fitted = fitted;
            this.inkBoxes = inkBoxes;
            this.paperBoxes = paperBoxes;
            RestoreStart();
        }

        /// <summary>The light switched on last, while it is still on; null after ALL or once it is off.</summary>
        protected EnumLightType? LastLit { get; private set; }

        /// <summary>IsLight: the board took the command (a light it has); the light is then on.</summary>
        public TLight TurnOnLight(TEnum light)
        {
            return SwitchLight(lightOf(light), true);
        }

        /// <summary>IsLight: the board took the command (a light it has); the light is then off.</summary>
        public TLight TurnOffLight(TEnum light)
        {
            return SwitchLight(lightOf(light), false);
        }

        public List<TInk> GetInkInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return InkBoxes<TInk>(ReadInkSensors());
            }
        }

        public List<TPaper> GetPaperInfo()
        {
            lock (stateLock)
            {
                CheckOpen();
                return PaperBoxes<TPaper>(ReadPaperSensors());
            }
        }

        /// <summary>TheBool: the money-entry camera light is on.</summary>
        public TBool GetMoneyEntryLightStatus()
        {
            lock (stateLock)
            {
                CheckOpen();
                return Reply("入钞口灯状态", lit.Contains(EnumLightType.MoneyEntryCamera));
            }
        }

        /// <summary>TheBool: the shake alarm is sounding.</summary>
        public TBool GetShakeAlarmStatus()
        {
            lock (stateLock)
            {
                CheckOpen();
                return Reply("震动报警器状态", shakeAlarmOn);
            }
        }

        public TBool OpenShakeAlarm()
        {
            TBool reply = SwitchShakeAlarm(true);
            Reported(AutoReportEventEnum.Warning);
            return reply;
        }

        public TBool CloseShakeAlarm()
        {
            return SwitchShakeAlarm(false);
        }

        /// <summary>Restarts the board: every light off, alarm off, sensors as at power-up; it then reports its status.</summary>
        public TBool ResetSystem()
        {
            lock (stateLock)
            {
                CheckOpen();
                RestoreStart();
            }
            Reported(AutoReportEventEnum.Status);
            return Reply("复位", true);
        }

        /// <summary>Switches light (ALL = every light but the alarm light); a light the board lacks is refused.</summary>
        protected TLight SwitchLight(EnumLightType? light, bool on)
        {
            bool known;
            lock (stateLock)
            {
                CheckOpen();
                known = light == EnumLightType.ALL || (light.HasValue && fitted.Contains(light.Value));
                if (known)
                {
                    IEnumerable<EnumLightType> targets = light == EnumLightType.ALL
                        ? fitted.Where(l => l != EnumLightType.CloseAlarmLight)
                        : new[] { light.Value };
                    foreach (EnumLightType target in targets)
                    {
                        if (on)
                        {
                            lit.Add(target);
                        }
                        else
                        {
                            lit.Remove(target);
                        }
                    }
                    if (on && light != EnumLightType.ALL)
                    {
                        LastLit = light;
                    }
                    else if (light == EnumLightType.ALL || (LastLit.HasValue && !lit.Contains(LastLit.Value)))
                    {
                        LastLit = null;
                    }
                }
            }
            if (!known)
            {
                Reported(AutoReportEventEnum.Error);
            }
            return new TLight { IsLight = known };
        }

        protected bool HasLight(EnumLightType light)
        {
            return fitted.Contains(light);
        }

        protected TBool Reply(string command, bool value)
        {
            return new TBool { TheBool = value, LogString = ReplyFrame.Text(command, value) };
        }

        /// <summary>The ink sensor inputs, box 1 first (called under stateLock).</summary>
        protected virtual bool[] ReadInkSensors()
        {
            return (bool[])hasInk.Clone();
        }

        /// <summary>The paper sensor inputs, box 1 first (called under stateLock).</summary>
        protected virtual bool[] ReadPaperSensors()
        {
            return (bool[])hasPaper.Clone();
        }

        /// <summary>The power-up state (called under stateLock, and from the constructor).</summary>
        protected virtual void RestoreStart()
        {
            lit.Clear();
            LastLit = null;
            shakeAlarmOn = false;
            hasInk = Enumerable.Repeat(true, inkBoxes).ToArray();
            hasPaper = Enumerable.Repeat(true, paperBoxes).ToArray();
        }

        /// <summary>Called, outside the lock, when the board would report on its own.</summary>
        protected virtual void Reported(AutoReportEventEnum kind)
        {
        }

        private TBool SwitchShakeAlarm(bool on)
        {
            lock (stateLock)
            {
                CheckOpen();
                shakeAlarmOn = on;
                return Reply(on ? "开震动报警器" : "关震动报警器", true);
            }
        }
    }
}
