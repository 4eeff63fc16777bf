// Stand-in for JuDingPrinter.Common.AutoTestCommon: the circle-test helpers. A selected button
// carries one trailing "√" on its caption.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JuDingPrinter.Common
{
    public class AutoTestCommon
    {
        public const string SelectMark = "√";

        public static string RemoveLastChar(string text, string mark)
        {
            return Common.RemoveLastChar(text, mark);
        }

        public static bool IsBtnSelected(Button btn)
        {
            return Common.GetBtnText(btn).EndsWith(SelectMark);
        }

        public static void SelectBtn(Button btn)
        {
            if (!IsBtnSelected(btn))
            {
                Common.SetBtnText(btn, Common.GetBtnText(btn) + SelectMark);
            }
        }

        public static void UnSelectBtn(Button btn)
        {
            Common.SetBtnText(btn, RemoveLastChar(Common.GetBtnText(btn), SelectMark));
        }

        /// <summary>Marks every button of all and puts it in selected, or unmarks and removes them.</summary>
        public static void SwitchAllBtnStatus(List<Button> all, List<Button> selected, bool select)
        {
            if (all == null)
            {
                return;
            }
            foreach (Button btn in all.ToArray())
            {
                if (select)
                {
                    SelectBtn(btn);
                    if (!selected.Contains(btn))
                    {
                        selected.Add(btn);
                    }
                }
                else
                {
                    UnSelectBtn(btn);
                    selected.Remove(btn);
                }
            }
        }

        public static bool GetCheckBoxValue(CheckBox chb)
        {
            bool value = false;
            chb.Dispatcher.Invoke(new Action(() => { value = chb.IsChecked == true; }));
            return value;
        }

        /// <summary>One round of a circle test: clicks each selected button on the UI thread, waiting intervalMs after each.</summary>
        public static void TestInterface<T>(List<Button> selected, T instance, int intervalMs)
        {
            foreach (Button btn in selected.ToArray())
            {
                btn.Dispatcher.Invoke(new Action(() => btn.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, btn))));
                Thread.Sleep(intervalMs);
            }
        }

        /// <summary>One round that calls instance.methodName(Button) for each button, with the parameter type named paramTypeName.</summary>
        public static void TestNewInterface<T>(List<Button> btns, T instance, int intervalMs, string methodName, string paramTypeName)
        {
            MethodInfo method = typeof(T).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == methodName && m.GetParameters().Length == 1
                    && string.Equals(m.GetParameters()[0].ParameterType.Name, paramTypeName, StringComparison.OrdinalIgnoreCase));
            foreach (Button btn in btns.ToArray())
            {
                method.Invoke(instance, new object[] { btn });
                Thread.Sleep(intervalMs);
            }
        }

        /// <summary>
        /// Adds one to &lt;name&gt;Count and to &lt;name&gt;SuccessCount or &lt;name&gt;FailCount of result, where name is the
        /// button's name less its leading "btn"; when no counter has that name, the counter whose Description is the
        /// caption (less a leading 开/关/获取) + 测试次数; else the name less a leading OpenClose/Open/Close/Check/Get against
        /// the counter name less a leading "The". Logs and returns "caption：okText|failText".
        /// </summary>
        public static string CalculTestCount<T>(T result, Button btn, bool ok, string logFile, string okText, string failText)
        {
            string name = string.Empty;
            btn.Dispatcher.Invoke(new Action(() => { name = btn.Name; }));
            if (name.StartsWith("btn", StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(3);
            }
            string caption = RemoveLastChar(Common.GetBtnText(btn), SelectMark);
            string stem = Regex.Replace(caption, "^(开|关|获取)", string.Empty);
            string bareName = Regex.Replace(name, "^(OpenClose|Open|Close|Check|Get)", string.Empty, RegexOptions.IgnoreCase);
            string outcome = ok ? "SuccessCount" : "FailCount";
            if (!CountByName(result, name, outcome) && !CountByDescription(result, stem, ok) && !CountByName(result, bareName, outcome))
            {
                CountByName(result, "The" + bareName, outcome);
            }
            string text = caption + "：" + (ok ? okText : failText);
            log.WriteLog(logFile, text);
            return text;
        }

        /// <summary>Adds one to &lt;prefix&gt;Count and to &lt;prefix&gt;&lt;outcome&gt; (names ignoring case); false when there is no such counter.</summary>
        private static bool CountByName(object result, string prefix, string outcome)
        {
            if (!ReflectCommon.AddToProperty(result, p => string.Equals(p.Name, prefix + "Count", StringComparison.OrdinalIgnoreCase), 1))
            {
                return false;
            }
            ReflectCommon.AddToProperty(result, p => string.Equals(p.Name, prefix + outcome, StringComparison.OrdinalIgnoreCase), 1);
            return true;
        }

        /// <summary>Adds one to the counter described stem + 测试次数 and to its 测试成功次数 or 测试失败次数; false when there is none.</summary>
        private static bool CountByDescription(object result, string stem, bool ok)
        {
            if (!ReflectCommon.AddToProperty(result, p => ReflectCommon.GetDescription(p) == stem + "测试次数", 1))
            {
                return false;
            }
            ReflectCommon.AddToProperty(result, p => ReflectCommon.GetDescription(p) == stem + (ok ? "测试成功次数" : "测试失败次数"), 1);
            return true;
        }

        /// <summary>Counts by Description: caption + 测试次数 / 测试成功次数 / 测试失败次数, and adds elapsedMs to 测试耗时.</summary>
        public static void CalculTestCount<T>(T result, Button btn, bool ok, int elapsedMs)
        {
            string caption = RemoveLastChar(Common.GetBtnText(btn), SelectMark);
            if (CountByDescription(result, caption, ok))
            {
                ReflectCommon.AddToProperty(result, p => ReflectCommon.GetDescription(p) == caption + "测试耗时", elapsedMs);
            }
        }
    }
}
