// Stand-in for JuDingPrinter.Interface.HQ_PrinterInfo: the enums and status structs of the HQ film printers
// (HQ_508 reads all of them; HQ450 reads the error codes).
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using JuDingPrinter.Common;

namespace JuDingPrinter.Interface
{
    public static class HQ_PrinterInfo
    {
        /// <summary>Film size asked for by a print.</summary>
        public enum emSampleSize
        {
            sampleSize_none = 0,
            sampleSize_8_10 = 1,
            sampleSize_10_12 = 2,
            sampleSize_11_14 = 3,
            sampleSize_14_17 = 4
        }

        /// <summary>Sample image printed; 0 is no type the printer knows.</summary>
        public enum emSampleType
        {
            sampleType_grayscale = 1,
            sampleType_chest = 2,
            sampleType_stomach = 3,
            sampleType_CT = 4
        }

        /// <summary>Size of the film loaded in a box; 0 = no film size (empty slot).</summary>
        public enum emFilmSize
        {
            filmSize_none = 0,
            [Description("8*10")]
            filmSize_8_10 = 1,
            [Description("10*12")]
            filmSize_10_12 = 2,
            [Description("11*14")]
            filmSize_11_14 = 3,
            [Description("14*17")]
            filmSize_14_17 = 4
        }

        /// <summary>The printer's own state; 0 is what a reading carries when the printer did not answer.</summary>
        public enum emPrinterOwnStatus
        {
            [Description("无应答")]
            noAnswer = 0,
            [Description("就绪")]
            ready = 1,
            [Description("预热")]
            warmingUp = 2,
            [Description("打印")]
            printing = 3,
            [Description("错误")]
            error = 4
        }

        /// <summary>Error codes the printer latches until they are cleared.</summary>
        public enum emPrinterErrorCode : byte
        {
            [Description("片盒1无胶片")]
            filmBox1Empty = 0x11,
            [Description("片盒2无胶片")]
            filmBox2Empty = 0x12,
            [Description("片盒3无胶片")]
            filmBox3Empty = 0x13,
            [Description("片盒4无胶片")]
            filmBox4Empty = 0x14,
            [Description("没有装入所选尺寸的胶片")]
            filmSizeNotLoaded = 0x1f
        }

        /// <summary>One reading of the printer status; isThisStructValidate is false when the printer did not answer.</summary>
        public struct StructPrinterStatus
        {
            [Description("这结构是否可用")]
            public bool isThisStructValidate;
            [Description("打印任务数")]
            public int taskCount;
            [Description("盒1胶片尺寸")]
            public emFilmSize filmBox1Size;
            [Description("盒1胶片数量")]
            public int filmBox1Count;
            [Description("盒2胶片尺寸")]
            public emFilmSize filmBox2Size;
            [Description("盒2胶片数量")]
            public int filmBox2Count;
            [Description("打印机状态")]
            public emPrinterOwnStatus printerOwnStatus;

            /// <summary>The name of the field whose [Description] is descriptionText, "" when none has it.</summary>
            public string GetFieldName(string descriptionText)
            {
                return FieldName(GetType(), descriptionText);
            }

            /// <summary>The [Description] texts of all fields, in declaration order.</summary>
            public ArrayList GetFieldTexts()
            {
                return FieldTexts(GetType());
            }
        }

        /// <summary>One reading of the sensors (true = 开启); isThisValid is false when the printer did not answer.</summary>
        public struct StructSensorStatus
        {
            [Description("这结构是否可用")]
            public bool isThisValid;
            [Description("抽屉2")]
            public bool drawer2SensorStatus;
            [Description("出片")]
            public bool outputFilmSensorStatus;
            [Description("打印头")]
            public bool printerHeadSensorStatus;
            [Description("后盖")]
            public bool backCoverSensorStatus;
            [Description("检片1")]
            public bool checkFilmSensor1Status;
            [Description("检片2")]
            public bool checkFilmSensor2Status;
            [Description("片盒1")]
            public bool filmBox1SensorStatus;
            [Description("片盒2")]
            public bool filmBox2SensorStatus;
            [Description("托盘")]
            public bool traySensorStatus;
            [Description("压片1")]
            public bool pressFilmSensor1Status;
            [Description("压片2")]
            public bool pressFilmSensor2Status;
            [Description("抽屉1")]
            public bool drawer1SensorStatus;
            [Description("打印头温度")]
            public int printHeadTemperature;
            [Description("整机温度")]
            public int wholeMachineTemperature;

            /// <summary>The name of the field whose [Description] is descriptionText, "" when none has it.</summary>
            public string GetFieldName(string descriptionText)
            {
                return FieldName(GetType(), descriptionText);
            }

            /// <summary>The [Description] texts of all fields, in declaration order.</summary>
            public ArrayList GetFieldTexts()
            {
                return FieldTexts(GetType());
            }
        }

        private static FieldInfo[] Fields(System.Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken).ToArray();
        }

        private static string FieldName(System.Type type, string descriptionText)
        {
            FieldInfo field = Fields(type).FirstOrDefault(f => ReflectCommon.GetDescription(f) == descriptionText);
            return field == null ? string.Empty : field.Name;
        }

        private static ArrayList FieldTexts(System.Type type)
        {
            ArrayList texts = new ArrayList();
            foreach (FieldInfo field in Fields(type))
            {
                texts.Add(ReflectCommon.GetDescription(field));
            }
            return texts;
        }
    }
}
