// Stand-in for JuDingPrinter.Common.ErrorCode: the result codes of the generic command interface.
// The number is the result byte of a reply frame; RetVal.ErrorCode carries it as text.
using System.ComponentModel;

namespace JuDingPrinter.Common
{
    public class ErrorCode
    {
        public enum EmErrorCode
        {
            [Description("指令或报文格式错误")]
            FrameError = 1,

            [Description("电路板不支持该指令")]
            UnknownCommand = 2,

            [Description("电路板上没有该设备")]
            UnknownDevice = 3,

            [Description("指令参数错误")]
            InvalidArgument = 4,

            [Description("物料已用完")]
            MaterialEmpty = 5,

            [Description("串口未打开")]
            PortNotOpen = 6
        }
    }
}
