// Stand-in support for the HQ film printers (HQ_508 and HQ450): the simulated printer both driver classes
// derive from. It keeps the film boxes, the print queue, the latched errors and the power state; each driver
// class turns its readings into its own structs. No real port is touched.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JuDingPrinter.Interface;

namespace JuDingPrinter.Simulation
{
    public abstract class SimulatedHQPrinter : SimulatedBoard
    {
        /// <summary>A job first warms the head up, then prints; both fit in the panels' two-minute wait.</summary>
        protected static readonly TimeSpan WarmUpTime = TimeSpan.FromSeconds(15);

        protected static readonly TimeSpan PrintTime = TimeSpan.FromSeconds(75);

        /// <summary>Head and machine temperature (°C) of an idle printer.</summary>
        private const int IdleHeadTemperature = 30;

        private const int IdleMachineTemperature = 26;

        /// <summary>Head temperature reached at the end of the warm-up.</summary>
        private const int PrintHeadTemperature = 70;

        private static readonly HQ_PrinterInfo.emPrinterErrorCode[] BoxEmptyErrors =
        {
            HQ_PrinterInfo.emPrinterErrorCode.filmBox1Empty,
            HQ_PrinterInfo.emPrinterErrorCode.filmBox2Empty,
            HQ_PrinterInfo.emPrinterErrorCode.filmBox3Empty,
            HQ_PrinterInfo.emPrinterErrorCode.filmBox4Empty
        };

        private readonly HQ_PrinterInfo.emFilmSize[] boxSizes;

        private readonly int[] boxCounts;

        /// <summary>Drawers (one per box), back cover and output tray: closed at the start, nothing in the tool opens them.</summary>
        private readonly bool[] drawerOpen;

        private bool backCoverOpen = false;

        private bool trayOpen = false;

        /// <summary>Unfinished jobs in print order; the first one is on the head.</summary>
        private readonly List<PrintJob> jobs = new List<PrintJob>();

        private readonly List<HQ_PrinterInfo.emPrinterErrorCode> errors = new List<HQ_PrinterInfo.emPrinterErrorCode>();

        private bool poweredOn = true;

        private sealed class PrintJob
        {
            public int Box;
            public DateTime Start;

            public DateTime PrintStart
            {
                get { return Start + WarmUpTime; }
            }

            public DateTime End
            {
                get { return PrintStart + PrintTime; }
            }
        }

        /// <summary>What a status query reads.</summary>
        protected sealed class StatusReading
        {
            public int TaskCount;
            public HQ_PrinterInfo.emFilmSize[] BoxSizes;
            public int[] BoxCounts;
            public HQ_PrinterInfo.emPrinterOwnStatus OwnStatus;
        }

        /// <summary>What a sensor query reads (true = 开启).</summary>
        protected sealed class SensorReading
        {
            public bool[] DrawerOpen;
            /// <summary>Per box: film in the box.</summary>
            public bool[] FilmBox;
            public bool BackCover;
            public bool Tray;
            /// <summary>Head pressed on a film (printing phase).</summary>
            public bool PrintHead;
            public bool CheckFilm1;
            public bool CheckFilm2;
            public bool PressFilm1;
            public bool PressFilm2;
            public bool OutputFilm;
            public int HeadTemperature;
            public int MachineTemperature;
        }

        /// <summary>Searches the ports; the boxes start with the given film sizes and counts.</summary>
        protected SimulatedHQPrinter(HQ_PrinterInfo.emFilmSize[] sizes, int[] counts)
        {
            boxSizes = (HQ_PrinterInfo.emFilmSize[])sizes.Clone();
            boxCounts = (int[])counts.Clone();
            drawerOpen = new bool[sizes.Length];
        }

        /// <summary>Opens the given port only; the boxes start with the given film sizes and counts.</summary>
        protected SimulatedHQPrinter(string com, HQ_PrinterInfo.emFilmSize[] sizes, int[] counts) : base(com)
        {
            boxSizes = (HQ_PrinterInfo.emFilmSize[])sizes.Clone();
            boxCounts = (int[])counts.Clone();
            drawerOpen = new bool[sizes.Length];
        }

        /// <summary>Opens com (or searches); the handshake also wakes a printer that was shut down by command.</summary>
        public new bool FindCOM(string com)
        {
            bool found = base.FindCOM(com);
            lock (stateLock)
            {
                if (found && !poweredOn)
                {
                    poweredOn = true;
                    errors.Clear();
                    Msg += "，打印机已唤醒";
                }
            }
            return found;
        }

        /// <summary>The status; null when the printer is shut down. Throws on a closed port unless quiet (then null).</summary>
        protected StatusReading ReadStatus(bool quiet)
        {
            lock (stateLock)
            {
                if (!Answers(quiet))
                {
                    return null;
                }
                DateTime now = DateTime.Now;
                FinishJobs(now);
                HQ_PrinterInfo.emPrinterOwnStatus own = HQ_PrinterInfo.emPrinterOwnStatus.ready;
                if (errors.Count > 0)
                {
                    own = HQ_PrinterInfo.emPrinterOwnStatus.error;
                }
                else if (jobs.Count > 0)
                {
                    own = now < jobs[0].PrintStart ? HQ_PrinterInfo.emPrinterOwnStatus.warmingUp : HQ_PrinterInfo.emPrinterOwnStatus.printing;
                }
                return new StatusReading
                {
                    TaskCount = jobs.Count,
                    BoxSizes = (HQ_PrinterInfo.emFilmSize[])boxSizes.Clone(),
                    BoxCounts = (int[])boxCounts.Clone(),
                    OwnStatus = own
                };
            }
        }

        /// <summary>The sensors; null when the printer is shut down. Throws on a closed port unless quiet (then null).</summary>
        protected SensorReading ReadSensors(bool quiet)
        {
            lock (stateLock)
            {
                if (!Answers(quiet))
                {
                    return null;
                }
                DateTime now = DateTime.Now;
                FinishJobs(now);
                PrintJob current = jobs.FirstOrDefault();
                bool warming = current != null && now < current.PrintStart;
                bool printing = current != null && !warming;
                // How far the film has gone through the printer, 0..1.
                double progress = printing ? (now - current.PrintStart).TotalSeconds / PrintTime.TotalSeconds : 0;
                int head = IdleHeadTemperature;
                if (warming)
                {
                    head += (int)((PrintHeadTemperature - IdleHeadTemperature) * (now - current.Start).TotalSeconds / WarmUpTime.TotalSeconds);
                }
                else if (printing)
                {
                    head = PrintHeadTemperature;
                }
                return new SensorReading
                {
                    DrawerOpen = (bool[])drawerOpen.Clone(),
                    FilmBox = boxCounts.Select(c => c > 0).ToArray(),
                    BackCover = backCoverOpen,
                    Tray = trayOpen,
                    PrintHead = printing,
                    CheckFilm1 = printing && progress < 0.5,
                    CheckFilm2 = printing && progress >= 0.5,
                    PressFilm1 = printing,
                    PressFilm2 = printing,
                    OutputFilm = printing && progress >= 0.85,
                    HeadTemperature = head,
                    MachineTemperature = IdleMachineTemperature + (head - IdleHeadTemperature) / 5 + jobs.Count
                };
            }
        }

        /// <summary>Takes a film of the given size from the first box holding one and queues the job. False for a
        /// size the printer does not know, on a closed port, when shut down, while an error is latched, and when no
        /// box has such a film (that latches an error). Never throws: the panels call it on a worker thread.</summary>
        protected bool AcceptPrint(HQ_PrinterInfo.emFilmSize size)
        {
            lock (stateLock)
            {
                if (!IsFindCOM || !poweredOn || size == HQ_PrinterInfo.emFilmSize.filmSize_none || !Enum.IsDefined(typeof(HQ_PrinterInfo.emFilmSize), size))
                {
                    return false;
                }
                DateTime now = DateTime.Now;
                FinishJobs(now);
                if (errors.Count > 0)
                {
                    return false;
                }
                int box = -1;
                for (int i = 0; i < boxSizes.Length && box < 0; i++)
                {
                    if (boxSizes[i] == size && boxCounts[i] > 0)
                    {
                        box = i;
                    }
                }
                if (box < 0)
                {
                    int emptyBox = Array.IndexOf(boxSizes, size);
                    LatchError(emptyBox >= 0 ? BoxEmptyErrors[emptyBox] : HQ_PrinterInfo.emPrinterErrorCode.filmSizeNotLoaded);
                    return false;
                }
                boxCounts[box]--;
                DateTime start = jobs.Count > 0 ? jobs[jobs.Count - 1].End : now;
                jobs.Add(new PrintJob { Box = box, Start = start });
                return true;
            }
        }

        /// <summary>The latched error codes (boxed emPrinterErrorCode); true when there is one.</summary>
        protected bool ReadErrors(out ArrayList errorCodes)
        {
            lock (stateLock)
            {
                CheckOpen();
                if (!poweredOn)
                {
                    throw new TimeoutException("打印机无应答（已关机）");
                }
                errorCodes = new ArrayList(errors);
                return errorCodes.Count > 0;
            }
        }

        /// <summary>Clears the latched errors; false when the printer is shut down.</summary>
        protected bool ClearErrors()
        {
            lock (stateLock)
            {
                CheckOpen();
                if (!poweredOn)
                {
                    return false;
                }
                errors.Clear();
                return true;
            }
        }

        /// <summary>Drops every unfinished job; false when there is none or the printer is shut down.</summary>
        protected bool CancelJobs()
        {
            lock (stateLock)
            {
                CheckOpen();
                if (!poweredOn)
                {
                    return false;
                }
                FinishJobs(DateTime.Now);
                bool had = jobs.Count > 0;
                DropJobs();
                return had;
            }
        }

        /// <summary>Shuts the printer down (jobs dropped); false when it is already off.</summary>
        protected bool TurnOff()
        {
            lock (stateLock)
            {
                CheckOpen();
                if (!poweredOn)
                {
                    return false;
                }
                FinishJobs(DateTime.Now);
                DropJobs();
                poweredOn = false;
                return true;
            }
        }

        private bool Answers(bool quiet)
        {
            if (!quiet)
            {
                CheckOpen();
            }
            return IsFindCOM && poweredOn;
        }

        private void FinishJobs(DateTime now)
        {
            jobs.RemoveAll(j => j.End <= now);
        }

        /// <summary>A job whose film has not reached the head yet gives its film back to the box.</summary>
        private void DropJobs()
        {
            DateTime now = DateTime.Now;
            foreach (PrintJob job in jobs.Where(j => now < j.PrintStart))
            {
                boxCounts[job.Box]++;
            }
            jobs.Clear();
        }

        private void LatchError(HQ_PrinterInfo.emPrinterErrorCode code)
        {
            if (!errors.Contains(code))
            {
                errors.Add(code);
            }
        }
    }
}
