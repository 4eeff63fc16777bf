// Stand-in for JuDingPrinter.Common.SerialClass: a real serial port that sends a command and reads the reply.
using System;
using System.IO.Ports;
using System.Threading;

namespace JuDingPrinter.Common
{
    public class SerialClass
    {
        readonly SerialPort port;

        public SerialClass(string portName, int baudRate)
        {
            port = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One);
        }

        /// <summary>Opens the port; false when it cannot be opened.</summary>
        public bool openPort()
        {
            try
            {
                if (!port.IsOpen)
                {
                    port.Open();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Writes cmd, then reads up to recv.Length reply bytes within timeoutMs; returns how many came.</summary>
        public int SendCommand(byte[] cmd, ref byte[] recv, int timeoutMs)
        {
            port.DiscardInBuffer();
            port.Write(cmd, 0, cmd.Length);
            int count = 0;
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (count < recv.Length && DateTime.Now < end)
            {
                if (port.BytesToRead > 0)
                {
                    count += port.Read(recv, count, Math.Min(port.BytesToRead, recv.Length - count));
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
            return count;
        }
    }
}
