// Stand-in for the HQ_508 film printer driver (JuDingPrinter.HQ_508.HQ_508_Class): two film boxes, status and
// sensor readings, errors, print of a sample, print-queue delete and power-off, all on SimulatedHQPrinter.
using System.Collections;
using JuDingPrinter.Interface;
using JuDingPrinter.Simulation;

namespace JuDingPrinter.HQ_508
{
    public class HQ_508_Class : SimulatedHQPrinter
    {
        /// <summary>Box 1 holds 8*10 films, box 2 holds 14*17 films.</summary>
        private static readonly HQ_PrinterInfo.emFilmSize[] StartSizes =
        {
            HQ_PrinterInfo.emFilmSize.filmSize_8_10,
            HQ_PrinterInfo.emFilmSize.filmSize_14_17
        };

        private static readonly int[] StartCounts = { 5, 3 };

        /// <summary>Searches the ports for the printer.</summary>
        public HQ_508_Class() : base(StartSizes, StartCounts)
        {
        }

        /// <summary>Opens the given port only.</summary>
        public HQ_508_Class(string com) : base(com, StartSizes, StartCounts)
        {
        }

        /// <summary>Task count, both boxes and the printer's own status; not valid when the printer is shut down.</summary>
        public HQ_PrinterInfo.StructPrinterStatus GetPrinterAllStatus()
        {
            return ToStruct(ReadStatus(false));
        }

        /// <summary>All sensors and both temperatures; not valid when the printer is shut down.</summary>
        public HQ_PrinterInfo.StructSensorStatus GetSensorAllStatus()
        {
            return ToStruct(ReadSensors(false));
        }

        /// <summary>True when errors are latched; errorCodes holds them (emPrinterErrorCode).</summary>
        public bool PrinterHasError(out ArrayList errorCodes)
        {
            return ReadErrors(out errorCodes);
        }

        public bool PrinterHasError()
        {
            ArrayList errorCodes;
            return ReadErrors(out errorCodes);
        }

        public bool CleanError()
        {
            return ClearErrors();
        }

        /// <summary>Deletes the unfinished print jobs; false when there is none.</summary>
        public bool DeletePrint()
        {
            return CancelJobs();
        }

        public bool PowerOff()
        {
            return TurnOff();
        }

        /// <summary>Queues a print of the sample image on a film of the given size; false for an unknown size or type
        /// and when the film cannot be had (see AcceptPrint).</summary>
        public bool printSample(HQ_PrinterInfo.emSampleSize size, HQ_PrinterInfo.emSampleType type)
        {
            if (!System.Enum.IsDefined(typeof(HQ_PrinterInfo.emSampleType), type))
            {
                return false;
            }
            HQ_PrinterInfo.emFilmSize film = HQ_PrinterInfo.emFilmSize.filmSize_none;
            switch (size)
            {
                case HQ_PrinterInfo.emSampleSize.sampleSize_8_10:
                    film = HQ_PrinterInfo.emFilmSize.filmSize_8_10;
                    break;
                case HQ_PrinterInfo.emSampleSize.sampleSize_10_12:
                    film = HQ_PrinterInfo.emFilmSize.filmSize_10_12;
                    break;
                case HQ_PrinterInfo.emSampleSize.sampleSize_11_14:
                    film = HQ_PrinterInfo.emFilmSize.filmSize_11_14;
                    break;
                case HQ_PrinterInfo.emSampleSize.sampleSize_14_17:
                    film = HQ_PrinterInfo.emFilmSize.filmSize_14_17;
                    break;
            }
            return AcceptPrint(film);
        }

        // Single-field getters, found by the panel by reflection ("Get" + field name). They never throw (the
        // panel calls them without a catch): on a closed port or a shut-down printer they return the field of a
        // reading that is not valid (0 / false / filmSize_none / noAnswer).

        public int GetTaskCount()
        {
            return ToStruct(ReadStatus(true)).taskCount;
        }

        public HQ_PrinterInfo.emFilmSize GetFilmBox1Size()
        {
            return ToStruct(ReadStatus(true)).filmBox1Size;
        }

        public int GetFilmBox1Count()
        {
            return ToStruct(ReadStatus(true)).filmBox1Count;
        }

        public HQ_PrinterInfo.emFilmSize GetFilmBox2Size()
        {
            return ToStruct(ReadStatus(true)).filmBox2Size;
        }

        public int GetFilmBox2Count()
        {
            return ToStruct(ReadStatus(true)).filmBox2Count;
        }

        public HQ_PrinterInfo.emPrinterOwnStatus GetPrinterOwnStatus()
        {
            return ToStruct(ReadStatus(true)).printerOwnStatus;
        }

        public bool GetDrawer2SensorStatus()
        {
            return ToStruct(ReadSensors(true)).drawer2SensorStatus;
        }

        public bool GetOutputFilmSensorStatus()
        {
            return ToStruct(ReadSensors(true)).outputFilmSensorStatus;
        }

        public bool GetPrinterHeadSensorStatus()
        {
            return ToStruct(ReadSensors(true)).printerHeadSensorStatus;
        }

        public bool GetBackCoverSensorStatus()
        {
            return ToStruct(ReadSensors(true)).backCoverSensorStatus;
        }

        public bool GetCheckFilmSensor1Status()
        {
            return ToStruct(ReadSensors(true)).checkFilmSensor1Status;
        }

        public bool GetCheckFilmSensor2Status()
        {
            return ToStruct(ReadSensors(true)).checkFilmSensor2Status;
        }

        public bool GetFilmBox1SensorStatus()
        {
            return ToStruct(ReadSensors(true)).filmBox1SensorStatus;
        }

        public bool GetFilmBox2SensorStatus()
        {
            return ToStruct(ReadSensors(true)).filmBox2SensorStatus;
        }

        public bool GetTraySensorStatus()
        {
            return ToStruct(ReadSensors(true)).traySensorStatus;
        }

        public bool GetPressFilmSensor1Status()
        {
            return ToStruct(ReadSensors(true)).pressFilmSensor1Status;
        }

        public bool GetPressFilmSensor2Status()
        {
            return ToStruct(ReadSensors(true)).pressFilmSensor2Status;
        }

        public bool GetDrawer1SensorStatus()
        {
            return ToStruct(ReadSensors(true)).drawer1SensorStatus;
        }

        public int GetPrintHeadTemperature()
        {
            return ToStruct(ReadSensors(true)).printHeadTemperature;
        }

        public int GetWholeMachineTemperature()
        {
            return ToStruct(ReadSensors(true)).wholeMachineTemperature;
        }

        private static HQ_PrinterInfo.StructPrinterStatus ToStruct(StatusReading r)
        {
            HQ_PrinterInfo.StructPrinterStatus s = new HQ_PrinterInfo.StructPrinterStatus();
            if (r == null)
            {
                return s;
            }
            s.isThisStructValidate = true;
            s.taskCount = r.TaskCount;
            s.filmBox1Size = r.BoxSizes[0];
            s.filmBox1Count = r.BoxCounts[0];
            s.filmBox2Size = r.BoxSizes[1];
            s.filmBox2Count = r.BoxCounts[1];
            s.printerOwnStatus = r.OwnStatus;
            return s;
        }

        private static HQ_PrinterInfo.StructSensorStatus ToStruct(SensorReading r)
        {
            HQ_PrinterInfo.StructSensorStatus s = new HQ_PrinterInfo.StructSensorStatus();
            if (r == null)
            {
                return s;
            }
            s.isThisValid = true;
            s.drawer1SensorStatus = r.DrawerOpen[0];
            s.drawer2SensorStatus = r.DrawerOpen[1];
            s.outputFilmSensorStatus = r.OutputFilm;
            s.printerHeadSensorStatus = r.PrintHead;
            s.backCoverSensorStatus = r.BackCover;
            s.checkFilmSensor1Status = r.CheckFilm1;
            s.checkFilmSensor2Status = r.CheckFilm2;
            s.filmBox1SensorStatus = r.FilmBox[0];
            s.filmBox2SensorStatus = r.FilmBox[1];
            s.traySensorStatus = r.Tray;
            s.pressFilmSensor1Status = r.PressFilm1;
            s.pressFilmSensor2Status = r.PressFilm2;
            s.printHeadTemperature = r.HeadTemperature;
            s.wholeMachineTemperature = r.MachineTemperature;
            return s;
        }
    }
}
