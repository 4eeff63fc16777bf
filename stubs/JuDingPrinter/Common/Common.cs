// Stand-in for JuDingPrinter.Common.Common: the UI and utility helpers the test panels call.
// Every helper that touches a control goes through that control's Dispatcher, since the panels
// call them from worker threads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace JuDingPrinter.Common
{
    public class Common
    {
        /// <summary>Appends a line to the message box and scrolls to it.</summary>
        public static void UpdateMsgTxt(TextBox txt, string msg)
        {
            txt.Dispatcher.Invoke(new Action(() =>
            {
                txt.AppendText(msg.EndsWith("\n") ? msg : msg + "\r\n");
                txt.ScrollToEnd();
            }));
        }

        /// <summary>Enables or disables every Button in the container's logical tree, inside user controls too.</summary>
        public static void switch_button_state(DependencyObject container, bool state)
        {
            container.Dispatcher.Invoke(new Action(() =>
            {
                foreach (Button btn in GetChildObjects<Button>(container, typeof(Button)))
                {
                    btn.IsEnabled = state;
                }
            }));
        }

        public static void switch_button_state(List<Button> btns, bool state)
        {
            foreach (Button btn in btns)
            {
                SetBtnEnable(btn, state);
            }
        }

        public static void switch_combobox_state(DependencyObject container, bool state)
        {
            container.Dispatcher.Invoke(new Action(() =>
            {
                foreach (ComboBox cb in GetChildObjects<ComboBox>(container, typeof(ComboBox)))
                {
                    cb.IsEnabled = state;
                }
            }));
        }

        /// <summary>Every element of type t below parent in the logical tree, in document order.</summary>
        public static List<T> GetChildObjects<T>(DependencyObject parent, Type t) where T : DependencyObject
        {
            List<T> list = new List<T>();
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                DependencyObject obj = child as DependencyObject;
                if (obj == null)
                {
                    continue;
                }
                if (t.IsInstanceOfType(obj))
                {
                    list.Add((T)obj);
                }
                list.AddRange(GetChildObjects<T>(obj, t));
            }
            return list;
        }

        public static List<Button> GetBtnsFromContainer(Grid grid)
        {
            return GetChildObjects<Button>(grid, typeof(Button));
        }

        public static string GetBtnText(Button btn)
        {
            string text = string.Empty;
            btn.Dispatcher.Invoke(new Action(() => { text = btn.Content == null ? string.Empty : btn.Content.ToString(); }));
            return text;
        }

        public static void SetBtnText(Button btn, string text)
        {
            btn.Dispatcher.Invoke(new Action(() => { btn.Content = text; }));
        }

        public static void SetBtnEnable(Button btn, bool state)
        {
            btn.Dispatcher.Invoke(new Action(() => { btn.IsEnabled = state; }));
        }

        /// <summary>Removes one trailing mark (the "√" of a selected button) when it is there.</summary>
        public static string RemoveLastChar(string text, string mark)
        {
            if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(mark) && text.EndsWith(mark))
            {
                return text.Substring(0, text.Length - mark.Length);
            }
            return text;
        }

        /// <summary>The port name saved in the file, "" when there is none.</summary>
        public static string GetLastCom(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
            }
            catch (IOException)
            {
                return string.Empty;
            }
        }

        /// <summary>Deletes the saved port file after a failed open, and logs why.</summary>
        public static void DeleteComRecordFile(string path, string reason)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            log.WriteLog(Path.Combine("GlobalErrorLog", DateTime.Now.ToString("yyyy-MM-dd") + ".log"), "删除串口记录文件" + path + "：" + reason);
        }

        [DllImport("kernel32.dll")]
        static extern bool SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        public static void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
        }

        /// <summary>The link time written in the PE header of the file.</summary>
        public static DateTime GetPe32Time(string fileName)
        {
            byte[] head = new byte[2048];
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                fs.Read(head, 0, head.Length);
            }
            int peOffset = BitConverter.ToInt32(head, 0x3C);
            int seconds = BitConverter.ToInt32(head, peOffset + 8);
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }

        public static string ByteToHexString(byte[] bytes)
        {
            return ByteToHexString(bytes, " ");
        }

        public static string ByteToHexString(byte[] bytes, string separator)
        {
            return string.Join(separator, bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>"55 AA-0D" → {0x55, 0xAA, 0x0D}; spaces and '-' are ignored.</summary>
        public static byte[] HexStringToByte(string hex)
        {
            string s = new string(hex.Where(c => !char.IsWhiteSpace(c) && c != '-').ToArray());
            byte[] bytes = new byte[s.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>A duration in milliseconds as 时/分/秒/毫秒 text.</summary>
        public static string GetTestTime(int ms)
        {
            TimeSpan ts = TimeSpan.FromMilliseconds(ms);
            return string.Format("{0}小时{1}分{2}秒{3}毫秒", (int)ts.TotalHours, ts.Minutes, ts.Seconds, ts.Milliseconds);
        }
    }
}
