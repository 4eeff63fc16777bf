// Stand-in for the board behind JuDingPrinter's generic command interface: the SDP_2Z bag-output board
// (lights, blowing fan, paper storehouse with limit sensors, bag output with its motor and bag stock),
// kept in memory. Commands and values come from two tables, so every answer is computed the same way:
// a control command changes values, a query reads them back, a reset restores the starting values.
using System;
using System.Collections.Generic;
using System.Linq;
using JuDingPrinter.Data;
using EmErrorCode = JuDingPrinter.Common.ErrorCode.EmErrorCode;

namespace JuDingPrinter.Simulation
{
    internal sealed class CmdBoard
    {
        public const string Model = "SDP_2Z";

        /// <summary>How long the values a reset sets (初始化中) last before the board is ready again.</summary>
        private const int InitMs = 1000;

        internal sealed class ValueDef
        {
            public string Key;
            public int Start;
            public Func<int, string> Format;
        }

        internal sealed class Change
        {
            public string Key;
            public int Value;
            public bool IsDelta;
        }

        /// <summary>One command: its 5 code bytes, its name, and the values it sets and answers.</summary>
        public sealed class CmdDef
        {
            public byte[] Code;
            public string Name;
            public bool IsReset;
            public Change[] Changes;
            public string[] Reads;
        }

        private static readonly ValueDef[] Values =
        {
            Value("板子型号", 1, Texts("未知型号", Model)),
            Value("固件版本号", 0x13, Version),
            Value("软件版本号", 0x21, Version),
            Value("初始化状态", 1, Texts("初始化中", "已初始化")),
            Value("上限位传感器", 0, Texts("未触发", "触发")),
            Value("下限位传感器", 1, Texts("未触发", "触发")),
            Value("纸袋尺寸", 2, Texts("无", "小号", "中号", "大号")),
            Value("纸袋数量", 30, v => v + "个"),
            Value("出袋状态", 0, Texts("空闲", "出袋中")),
            Value("出袋电机", 0, Texts("停止", "运行")),
            Value("导光灯", 0, Texts("关", "开")),
            Value("取报告口灯", 0, Texts("关", "开")),
            Value("吹风风扇", 0, Texts("关", "开"))
        };

        private static readonly CmdDef[] Commands =
        {
            Query("01-01-00-00-00", "查询电路板型号、固件版本号和软件版本号", "板子型号", "固件版本号", "软件版本号"),
            Query("01-09-00-00-00", "查询初始化状态", "初始化状态"),
            Query("01-04-09-00-00", "查询限位传感器状态", "上限位传感器", "下限位传感器"),
            Query("01-0C-01-01-00", "查询纸袋尺寸数量状态", "纸袋尺寸", "纸袋数量"),
            Query("01-0C-01-02-00", "查询出袋状态", "出袋状态"),
            Query("01-0D-01-00-00", "查询出袋电机状态", "出袋电机"),
            Control("02-0B-01-01-00", "出袋", Add("纸袋数量", -1), Set("出袋状态", 1), Set("出袋电机", 1)),
            Control("02-0B-01-02-00", "停止出袋", Set("出袋状态", 0), Set("出袋电机", 0)),
            Control("02-0B-01-03-00", "升装纸仓", Set("上限位传感器", 1), Set("下限位传感器", 0)),
            Control("02-0B-01-04-00", "降装纸仓", Set("上限位传感器", 0), Set("下限位传感器", 1)),
            Control("02-01-01-01-00", "开导光灯", Set("导光灯", 1)),
            Control("02-01-01-02-00", "关导光灯", Set("导光灯", 0)),
            Control("02-01-02-01-00", "开取报告口灯", Set("取报告口灯", 1)),
            Control("02-01-02-02-00", "关取报告口灯", Set("取报告口灯", 0)),
            Control("02-07-00-01-00", "开吹风风扇", Set("吹风风扇", 1)),
            Control("02-07-00-02-00", "关吹风风扇", Set("吹风风扇", 0)),
            Reset("04-02-02-00-00", "电控板软件复位", Set("初始化状态", 0))
        };

        /// <summary>The board wired to SimulatedBoard.PortName; every connection to that port talks to it.</summary>
        public static readonly CmdBoard OnPort = new CmdBoard();

        private readonly object gate = new object();
        private readonly Dictionary<string, int> current = new Dictionary<string, int>();
        private DateTime? resetAt;

        private CmdBoard()
        {
            Restore();
        }

        /// <summary>
        /// Answers a request frame with a reply frame. materialRanOut is true when the command used up the
        /// last of a stock (the board then reports a warning on its own).
        /// </summary>
        public byte[] Answer(byte[] request, out bool materialRanOut)
        {
            byte[] payload = CmdFrame.Open(request);
            materialRanOut = false;
            byte[] data = new byte[0];
            EmErrorCode? error;
            lock (gate)
            {
                Settle();
                CmdDef def;
                error = Check(payload, out def);
                if (error == null)
                {
                    if (def.IsReset)
                    {
                        Restore();
                        resetAt = DateTime.Now;
                    }
                    foreach (Change change in def.Changes)
                    {
                        current[change.Key] = change.IsDelta ? current[change.Key] + change.Value : change.Value;
                        materialRanOut |= change.IsDelta && current[change.Key] == 0;
                    }
                    data = def.Reads.Select(key => (byte)current[key]).ToArray();
                }
            }
            byte[] code = new byte[CommandRequest.CmdRequest.CodeLength];
            Array.Copy(payload, code, Math.Min(payload.Length, code.Length));
            byte[] reply = code.Concat(new[] { (byte)(error ?? 0) }).Concat(data).ToArray();
            return CmdFrame.Build(CmdFrame.Serial(request), CmdFrame.FromBoard, reply);
        }

        /// <summary>The command whose code is the first 5 bytes, or null.</summary>
        public static CmdDef Find(byte[] bytes)
        {
            return bytes.Length < CommandRequest.CmdRequest.CodeLength
                ? null
                : Commands.FirstOrDefault(c => c.Code.SequenceEqual(bytes.Take(c.Code.Length)));
        }

        /// <summary>One item per answered byte, named and formatted by the command's table entry.</summary>
        public static List<Item> Decode(CmdDef def, byte[] data)
        {
            List<Item> items = new List<Item>();
            for (int i = 0; i < data.Length; i++)
            {
                ValueDef value = def != null && i < def.Reads.Length ? Values.First(v => v.Key == def.Reads[i]) : null;
                items.Add(new Item
                {
                    Name = value != null ? value.Key : "数据" + (i + 1),
                    No = i + 1,
                    State = data[i] != 0,
                    Value = value != null ? value.Format(data[i]) : data[i].ToString("X2")
                });
            }
            return items;
        }

        /// <summary>Finds the command, or the first part of it the board does not know.</summary>
        private EmErrorCode? Check(byte[] payload, out CmdDef def)
        {
            def = null;
            if (payload.Length < CommandRequest.CmdRequest.CodeLength)
            {
                return EmErrorCode.FrameError;
            }
            CmdDef[] sameFunction = Commands.Where(c => c.Code[0] == payload[0] && c.Code[1] == payload[1]).ToArray();
            if (sameFunction.Length == 0)
            {
                return EmErrorCode.UnknownCommand;
            }
            CmdDef[] sameDevice = sameFunction.Where(c => c.Code[2] == payload[2]).ToArray();
            if (sameDevice.Length == 0)
            {
                return EmErrorCode.UnknownDevice;
            }
            def = sameDevice.FirstOrDefault(c => c.Code[3] == payload[3] && c.Code[4] == payload[4]);
            if (def == null || payload.Length != CommandRequest.CmdRequest.CodeLength)
            {
                def = null;
                return EmErrorCode.InvalidArgument;
            }
            if (def.Changes.Any(c => c.IsDelta && current[c.Key] + c.Value < 0))
            {
                def = null;
                return EmErrorCode.MaterialEmpty;
            }
            return null;
        }

        /// <summary>Once InitMs has passed since a reset, what the reset set goes back to its starting value.</summary>
        private void Settle()
        {
            if (resetAt != null && (DateTime.Now - resetAt.Value).TotalMilliseconds >= InitMs)
            {
                foreach (Change change in Commands.Where(c => c.IsReset).SelectMany(c => c.Changes))
                {
                    current[change.Key] = Values.First(v => v.Key == change.Key).Start;
                }
                resetAt = null;
            }
        }

        private void Restore()
        {
            foreach (ValueDef value in Values)
            {
                current[value.Key] = value.Start;
            }
        }

        private static ValueDef Value(string key, int start, Func<int, string> format)
        {
            return new ValueDef { Key = key, Start = start, Format = format };
        }

        private static Func<int, string> Texts(params string[] texts)
        {
            return v => v < texts.Length ? texts[v] : "未知(" + v + ")";
        }

        private static string Version(int v)
        {
            return "V" + (v >> 4) + "." + (v & 0x0F);
        }

        private static Change Set(string key, int value)
        {
            return new Change { Key = key, Value = value };
        }

        private static Change Add(string key, int delta)
        {
            return new Change { Key = key, Value = delta, IsDelta = true };
        }

        private static CmdDef Query(string code, string name, params string[] reads)
        {
            return new CmdDef { Code = Common.Common.HexStringToByte(code), Name = name, Changes = new Change[0], Reads = reads };
        }

        private static CmdDef Control(string code, string name, params Change[] changes)
        {
            return new CmdDef { Code = Common.Common.HexStringToByte(code), Name = name, Changes = changes, Reads = changes.Select(c => c.Key).ToArray() };
        }

        private static CmdDef Reset(string code, string name, params Change[] changes)
        {
            CmdDef def = Control(code, name, changes);
            def.IsReset = true;
            return def;
        }
    }
}
