// Stand-in for the frame layout of JuDingPrinter's generic command interface, shared by the host side
// (JuDingPrinterClass) and the simulated board (CmdBoard):
//   [0] 0x55  [1] frame length  [2..3] serial number  [4] board address  [5] direction (0xFF host, 0x00 board)
//   [6..] payload  [n-2] checksum (low byte of the sum of [1..n-3])  [n-1] 0x0D, then optional 0x00 padding.
// A host payload is the command (5 to 7 bytes); a board payload is the 5 command bytes, the result code
// (0 = success, else an ErrorCode.EmErrorCode number) and one byte per answered value.
using System;
using System.Linq;

namespace JuDingPrinter
{
    internal static class CmdFrame
    {
        public const byte Head = 0x55;
        public const byte Tail = 0x0D;
        public const byte FromHost = 0xFF;
        public const byte FromBoard = 0x00;
        public const byte BoardAddress = 0x01;
        private const int HeaderLength = 6;

        public static byte[] Build(int serial, byte direction, byte[] payload)
        {
            byte[] frame = new byte[HeaderLength + payload.Length + 2];
            frame[0] = Head;
            frame[1] = (byte)frame.Length;
            frame[2] = (byte)(serial >> 8);
            frame[3] = (byte)serial;
            frame[4] = BoardAddress;
            frame[5] = direction;
            Array.Copy(payload, 0, frame, HeaderLength, payload.Length);
            frame[frame.Length - 2] = Checksum(frame, frame.Length);
            frame[frame.Length - 1] = Tail;
            return frame;
        }

        /// <summary>The number of 0x00 bytes after the tail.</summary>
        public static int TrailingZeros(byte[] frame)
        {
            int count = 0;
            while (count < frame.Length && frame[frame.Length - 1 - count] == 0x00)
            {
                count++;
            }
            return count;
        }

        /// <summary>Checks head, length, checksum and tail, and returns the payload; throws FormatException.</summary>
        public static byte[] Open(byte[] frame)
        {
            int length = frame.Length - TrailingZeros(frame);
            if (length < HeaderLength + 3)
            {
                throw new FormatException("报文太短：至少" + (HeaderLength + 3) + "个字节，实际" + length + "个");
            }
            if (frame[0] != Head || frame[length - 1] != Tail)
            {
                throw new FormatException("报文应以55开头、以0D结尾");
            }
            if (frame[1] != length)
            {
                throw new FormatException("报文长度字节为" + frame[1] + "，实际长度为" + length);
            }
            byte sum = Checksum(frame, length);
            if (frame[length - 2] != sum)
            {
                throw new FormatException("报文校验和错误：应为" + sum.ToString("X2") + "，实际为" + frame[length - 2].ToString("X2"));
            }
            return frame.Skip(HeaderLength).Take(length - HeaderLength - 2).ToArray();
        }

        public static int Serial(byte[] frame)
        {
            return (frame[2] << 8) | frame[3];
        }

        private static byte Checksum(byte[] frame, int length)
        {
            int sum = 0;
            for (int i = 1; i < length - 2; i++)
            {
                sum += frame[i];
            }
            return (byte)sum;
        }
    }
}
