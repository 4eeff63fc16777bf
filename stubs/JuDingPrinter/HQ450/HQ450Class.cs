// Stand-in for the HQ450 film printer driver (JuDingPrinter.HQ450.HQ450Class and its status structs): four
// film boxes, status and sensor readings, errors, print of a sample and shut-down, all on SimulatedHQPrinter.
using System.Collections;
using JuDingPrinter.Interface;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.HQ450
{
    /// <summary>One reading of the printer status; sizes and status are the codes of HQ_PrinterInfo.emFilmSize and
    /// emPrinterOwnStatus. isThisStructValidate is false when the printer did not answer.</summary>
    public struct HQ450StatusStruct
    {
        public bool isThisStructValidate;
        public int taskNumbers;
        public int paperBox1Size;
        public int paperBox1No;
        public int paperBox2Size;
        public int paperBox2No;
        public int paperBox3Size;
        public int paperBox3No;
        public int paperBox4Size;
        public int paperBox4No;
        public int printerStatus;
    }

    /// <summary>One reading of the sensors (true = 开启); isThisValid is false when the printer did not answer.</summary>
    public struct HQ450SensorOpenStatus
    {
        public bool isThisValid;
        public bool snesorChouTi1;
        public bool sensorChouTi2;
        public bool sensorChouTi3;
        public bool sensorChouTi4;
        public bool sensorChuPian;
        public bool sensorDaYinTou;
        public bool sensorHouGai;
        public bool sensorJianPianChuanGanQi1;
        public bool sensorJianPianChuanGanQi2;
        public bool sensorPianHe1;
        public bool sensorPianHe2;
        public bool sensorPianHe3;
        public bool sensorPianHe4;
        public bool sensorTrayOpen;
        public bool sensorYaPian1;
        public bool sensorYaPianGanQi2;
        public int printHeadTemperature;
        public int tireMachineTemperature;
    }

    public class HQ450Class : SimulatedHQPrinter
    {
        /// <summary>Boxes 1-3 hold 8*10, 10*12 and 14*17 films; slot 4 is empty.</summary>
        private static readonly HQ_PrinterInfo.emFilmSize[] StartSizes =
        {
            HQ_PrinterInfo.emFilmSize.filmSize_8_10,
            HQ_PrinterInfo.emFilmSize.filmSize_10_12,
            HQ_PrinterInfo.emFilmSize.filmSize_14_17,
            HQ_PrinterInfo.emFilmSize.filmSize_none
        };

        private static readonly int[] StartCounts = { 5, 4, 3, 0 };

        /// <summary>Searches the ports for the printer.</summary>
        public HQ450Class() : base(StartSizes, StartCounts)
        {
        }

        /// <summary>Opens the given port only.</summary>
        public HQ450Class(string com) : base(com, StartSizes, StartCounts)
        {
        }

        /// <summary>Task count, the four boxes and the printer's own status; not valid when the printer is shut down.</summary>
        public HQ450StatusStruct GetPrinterStatus()
        {
            HQ450StatusStruct s = new HQ450StatusStruct();
            StatusReading r = ReadStatus(false);
            if (r == null)
            {
                return s;
            }
            s.isThisStructValidate = true;
            s.taskNumbers = r.TaskCount;
            s.paperBox1Size = (int)r.BoxSizes[0];
            s.paperBox1No = r.BoxCounts[0];
            s.paperBox2Size = (int)r.BoxSizes[1];
            s.paperBox2No = r.BoxCounts[1];
            s.paperBox3Size = (int)r.BoxSizes[2];
            s.paperBox3No = r.BoxCounts[2];
            s.paperBox4Size = (int)r.BoxSizes[3];
            s.paperBox4No = r.BoxCounts[3];
            s.printerStatus = (int)r.OwnStatus;
            return s;
        }

        /// <summary>All sensors and both temperatures; not valid when the printer is shut down.</summary>
        public HQ450SensorOpenStatus GetSensorOpenStatus()
        {
            HQ450SensorOpenStatus s = new HQ450SensorOpenStatus();
            SensorReading r = ReadSensors(false);
            if (r == null)
            {
                return s;
            }
            s.isThisValid = true;
            s.snesorChouTi1 = r.DrawerOpen[0];
            s.sensorChouTi2 = r.DrawerOpen[1];
            s.sensorChouTi3 = r.DrawerOpen[2];
            s.sensorChouTi4 = r.DrawerOpen[3];
            s.sensorChuPian = r.OutputFilm;
            s.sensorDaYinTou = r.PrintHead;
            s.sensorHouGai = r.BackCover;
            s.sensorJianPianChuanGanQi1 = r.CheckFilm1;
            s.sensorJianPianChuanGanQi2 = r.CheckFilm2;
            s.sensorPianHe1 = r.FilmBox[0];
            s.sensorPianHe2 = r.FilmBox[1];
            s.sensorPianHe3 = r.FilmBox[2];
            s.sensorPianHe4 = r.FilmBox[3];
            s.sensorTrayOpen = r.Tray;
            s.sensorYaPian1 = r.PressFilm1;
            s.sensorYaPianGanQi2 = r.PressFilm2;
            s.printHeadTemperature = r.HeadTemperature;
            s.tireMachineTemperature = r.MachineTemperature;
            return s;
        }

        /// <summary>True when errors are latched; errorCodes holds them (HQ_PrinterInfo.emPrinterErrorCode).</summary>
        public bool PrinterHasError(out ArrayList errorCodes)
        {
            return ReadErrors(out errorCodes);
        }

        public bool CleanError()
        {
            return ClearErrors();
        }

        public bool ShutDown()
        {
            return TurnOff();
        }

        /// <summary>Queues a print of sample image type (1-4: gray scale, chest, stomach, CT) on a film of size code
        /// filmSize (1-4: 8*10, 10*12, 11*14, 14*17); false for any other code and when the film cannot be had.</summary>
        public bool printSample(int filmSize, int imageType)
        {
            if (imageType < 1 || imageType > 4 || filmSize < 1 || filmSize > 4)
            {
                return false;
            }
            return AcceptPrint((HQ_PrinterInfo.emFilmSize)filmSize);
        }
    }
}
