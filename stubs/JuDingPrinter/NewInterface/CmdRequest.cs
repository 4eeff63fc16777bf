// Stand-in for JuDingPrinter.CommandRequest: a command text of the generic interface, parsed.
using System;
using System.Globalization;
using System.Linq;

namespace JuDingPrinter.CommandRequest
{
    /// <summary>
    /// "01-0C-01-02-00": kind (00 初始化, 01 查询, 02 控制, 04 复位 ...), function, device, action, parameter,
    /// then up to two extra argument bytes.
    /// </summary>
    public class CmdRequest
    {
        public const int CodeLength = 5;
        public const int MaxLength = 7;

        private CmdRequest(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; private set; }

        /// <summary>The command in upper-case hex, bytes joined by '-'.</summary>
        public string Text
        {
            get { return string.Join("-", Bytes.Select(b => b.ToString("X2"))); }
        }

        /// <summary>Parses 5 to 7 two-digit hex bytes joined by '-'; error says what is wrong otherwise.</summary>
        public static bool TryParse(string text, out CmdRequest request, out string error)
        {
            request = null;
            error = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                error = "指令为空";
                return false;
            }
            string[] parts = text.Trim().Split('-');
            if (parts.Length < CodeLength || parts.Length > MaxLength)
            {
                error = "指令“" + text + "”应为" + CodeLength + "到" + MaxLength + "个以'-'分隔的字节，实际为" + parts.Length + "个";
                return false;
            }
            byte[] bytes = new byte[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length != 2 || !byte.TryParse(parts[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
                {
                    error = "指令“" + text + "”的第" + (i + 1) + "个字节“" + parts[i] + "”不是两位十六进制数";
                    return false;
                }
            }
            request = new CmdRequest(bytes);
            return true;
        }
    }
}
