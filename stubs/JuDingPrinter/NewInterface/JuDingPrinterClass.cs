// Stand-in for JuDingPrinter.JuDingPrinterClass, the generic command interface: it detects the board on
// the serial port, sends command texts as frames to it (here: the simulated CmdBoard) and decodes the
// replies; it also decodes a pasted protocol frame. Frame layout: see CmdFrame.
using System;
using System.Collections.Generic;
using System.Linq;
using JuDingPrinter.CommandRequest;
using JuDingPrinter.Data;
using JuDingPrinter.Interface;
using JuDingPrinter.Interface.JuDingPrinterEntity;
using JuDingPrinter.Simulation;
using EmErrorCode = JuDingPrinter.Common.ErrorCode.EmErrorCode;

namespace JuDingPrinter
{
    public class JuDingPrinterClass : SimulatedBoard, IJuDingPrinter
    {
        /// <summary>The board wired to the port; reached only while the port is open.</summary>
        private readonly CmdBoard board = CmdBoard.OnPort;
        private int serial;

        /// <summary>Searches the ports for any board.</summary>
        public JuDingPrinterClass()
            : this(string.Empty, string.Empty)
        {
        }

        /// <summary>Opens com ("" = search); the callers pass "" for type (any board).</summary>
        public JuDingPrinterClass(string type, string com)
            : base(com ?? string.Empty)
        {
            boardType = IsFindCOM ? CmdBoard.Model : string.Empty;
            largeBoardType = boardType;
            if (IsFindCOM)
            {
                Msg = "找到电路板" + boardType + "，串口：" + UsingCOM;
            }
        }

        /// <summary>Raised when the board reports on its own (here: a stock ran out → Warning).</summary>
        public event Action<AutoReportEventEnum> AutoReportEvent;

        /// <summary>The type of the board found; "" when none was found.</summary>
        public string boardType { get; private set; }

        /// <summary>The key of dictComInfo for the machine found; "" when none was found.</summary>
        public string largeBoardType { get; private set; }

        /// <summary>The last connection message (why no board was found, or where it was found).</summary>
        public string msg
        {
            get { return Msg; }
        }

        /// <summary>largeBoardType → the boards found, with their port and whether it is open now.</summary>
        public Dictionary<string, List<ComInfo>> dictComInfo
        {
            get
            {
                Dictionary<string, List<ComInfo>> dict = new Dictionary<string, List<ComInfo>>();
                if (!string.IsNullOrEmpty(largeBoardType))
                {
                    dict[largeBoardType] = new List<ComInfo> { new ComInfo { boardType = boardType, state = IsFindCOM, com = UsingCOM } };
                }
                return dict;
            }
        }

        /// <summary>Sends the command and waits for the board's reply.</summary>
        public RetVal SendCmd(string cmd)
        {
            CmdRequest request;
            string error;
            if (!CmdRequest.TryParse(cmd, out request, out error))
            {
                return Failure(EmErrorCode.FrameError, error);
            }
            byte[] sent;
            byte[] received;
            bool ranOut;
            lock (stateLock)
            {
                if (!IsFindCOM)
                {
                    return Failure(EmErrorCode.PortNotOpen, "串口未打开，指令" + request.Text + "未发送");
                }
                serial = (serial + 1) & 0xFFFF;
                sent = CmdFrame.Build(serial, CmdFrame.FromHost, request.Bytes);
                received = board.Answer(sent, out ranOut);
            }
            RetVal ret = GetResult(Common.Common.ByteToHexString(AnalysisProtocolFrame(received), "-"));
            ret.Message += "（发送：" + Common.Common.ByteToHexString(sent, "-") + "，应答：" + Common.Common.ByteToHexString(received, "-") + "）";
            Action<AutoReportEventEnum> handler = AutoReportEvent;
            if (ranOut && handler != null)
            {
                handler(AutoReportEventEnum.Warning);
            }
            return ret;
        }

        /// <summary>The number of 0x00 bytes after the frame's tail.</summary>
        public int CalcEndZeroCount(byte[] frame)
        {
            return CmdFrame.TrailingZeros(frame);
        }

        /// <summary>The payload of a frame (padding allowed): the command, plus result code and values for a reply.</summary>
        public byte[] AnalysisProtocolFrame(byte[] frame)
        {
            return CmdFrame.Open(frame);
        }

        /// <summary>"名称（01-0C-01-02-00）" for the command in the first 5 bytes.</summary>
        public string GetCmdCodeString(string cmdHex)
        {
            byte[] bytes;
            if (!TryHex(cmdHex, out bytes))
            {
                return "无法解析的指令：" + cmdHex;
            }
            return CmdName(bytes) + "（" + Common.Common.ByteToHexString(bytes.Take(CmdRequest.CodeLength).ToArray(), "-") + "）";
        }

        /// <summary>Decodes a reply payload: 5 command bytes, the result code, then one byte per value.</summary>
        public RetVal GetResult(string cmdHex)
        {
            byte[] bytes;
            if (!TryHex(cmdHex, out bytes))
            {
                return Failure(EmErrorCode.FrameError, "“" + cmdHex + "”不是十六进制报文");
            }
            if (bytes.Length <= CmdRequest.CodeLength)
            {
                return Failure(EmErrorCode.FrameError, "应答缺少结果码：" + cmdHex);
            }
            byte code = bytes[CmdRequest.CodeLength];
            if (code != 0)
            {
                string text = Common.EnumDescription.GetFieldText((EmErrorCode)code);
                return Failure((EmErrorCode)code, CmdName(bytes) + "：" + (text.Length > 0 ? text : "未定义的错误"));
            }
            byte[] data = new byte[bytes.Length - CmdRequest.CodeLength - 1];
            Array.Copy(bytes, CmdRequest.CodeLength + 1, data, 0, data.Length);
            return new RetVal
            {
                ErrorCode = string.Empty,
                Message = CmdName(bytes) + "：执行成功",
                Result = true,
                Data = CmdBoard.Decode(CmdBoard.Find(bytes), data)
            };
        }

        private static string CmdName(byte[] bytes)
        {
            CmdBoard.CmdDef def = CmdBoard.Find(bytes);
            return def != null ? def.Name : "未知指令";
        }

        private static bool TryHex(string hex, out byte[] bytes)
        {
            try
            {
                bytes = Common.Common.HexStringToByte(hex ?? string.Empty);
                return true;
            }
            catch (FormatException)
            {
                bytes = null;
                return false;
            }
        }

        private static RetVal Failure(EmErrorCode code, string message)
        {
            return new RetVal { ErrorCode = ((int)code).ToString(), Message = message, Result = false, Data = new List<Item>() };
        }
    }
}
