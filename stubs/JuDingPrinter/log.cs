// Stand-in for JuDingPrinter's log helper: appends time-stamped lines to a file beside the exe.
using System;
using System.IO;

namespace JuDingPrinter
{
    public class log
    {
        static readonly object lockObj = new object();

        public static void WriteLog(string fileName, string text)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            lock (lockObj)
            {
                string dir = Path.GetDirectoryName(path);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
            }
        }
    }
}
