// Stand-in for DaldaRelPrinter.Common's helpers: the JuDingPrinter.Common helpers under DaldaRelPrinter's
// names, plus the fixture round TestHWInterface.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;

namespace DaldaRelPrinter.Common
{
    public class Common : JuDingPrinter.Common.Common
    {
    }

    public class ReflectCommon : JuDingPrinter.Common.ReflectCommon
    {
    }

    public class AutoTestCommon : JuDingPrinter.Common.AutoTestCommon
    {
        /// <summary>
        /// One fixture round: calls instance.methodName(Button) on the UI thread for each button, waiting intervalMs
        /// after each; stops early once isStop.txt beside the exe says "true".
        /// </summary>
        public static void TestHWInterface<T>(List<Button> list, T instance, int intervalMs, string methodName) where T : System.Windows.Threading.DispatcherObject
        {
            MethodInfo method = typeof(T).GetMethod(methodName, new Type[] { typeof(Button) });
            string stopFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "isStop.txt");
            foreach (Button btn in list.ToArray())
            {
                if (File.Exists(stopFile) && File.ReadAllText(stopFile).Trim() == "true")
                {
                    return;
                }
                instance.Dispatcher.Invoke(new Action(() => method.Invoke(instance, new object[] { btn })));
                Thread.Sleep(intervalMs);
            }
        }
    }
}
