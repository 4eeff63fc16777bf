/*
 * Drives a serially connected film printer through one HQ450Class object from a WPF child window.
 * It finds and opens the port on background threads, runs one printer command per button click,
 * and can repeat the selected buttons as a timed loop test. Windows_Loaded starts Init, which
 * builds the button list and the printer object and then calls AfterInitProcess; that method
 * enables the controls and saves the port name for the next start. Every command handler logs to
 * one file and adds its outcome to the shared testRslt. A window-message hook closes the port when
 * its device is removed. A print starts a countdown thread plus a polling thread, and these share
 * the Printing, PrintState and isQuit flags with the handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Threading;
using JuDingPrinter;
using JuDingPrinter.Common;
using JuDingPrinter.HQ450;
using System.IO;
using JuDingPrinter.Interface;
using Xceed.Wpf.Toolkit;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;

namespace testInterface
{
    public partial class HQ450 : ChildWindow
    {
        /// <summary>
        /// 获取当前活动窗体的句柄
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();

        #region 结构与常量声明
        /// <summary>
        /// When WndProc receives this message it clears closeSelf, so the next close goes ahead
        /// without the confirmation dialog.
        /// </summary>
        private static int WM_CLOSE_CHILD = 0xAA;
        public const int WM_DEVICE_CHANGE = 0x219;    //设备变化；    
        public const int DBT_DEVICEARRIVAL = 0x8000;  //设备插入    
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004; //删除一个设备或者计算机的硬件配置文件    
        /// <summary>
        /// WndProc compares this with the broadcast header's device type, so removals of devices
        /// that are not ports are ignored.
        /// </summary>
        public const uint DBT_DEVTYP_PORT = 0x00000003; //串口类型 

        /// <summary>
        /// 设备广播消息头
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            /// <summary>
            /// The field order and widths must match the native broadcast header, because
            /// Marshal.PtrToStructure copies these three 4-byte values straight from lParam.
            /// </summary>
            public uint dbch_size;          //块尺寸    
            public uint dbch_devicetype;    //设备类    
            public uint dbch_reserved;      //保留
        }

        /// <summary>
        /// 固定长度的串口广播数据
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            /// <summary>
            /// 存储大小，单位字节（包含了存储的字符串的字节数）
            /// </summary>
            public UInt32 dbcp_size;
            /// <summary>
            /// 设备类型
            /// </summary>
            public UInt32 dbcp_devicetype;
            /// <summary>
            /// 保留
            /// </summary>
            public UInt32 dbcp_reserved;
        } 
        #endregion

        /// <summary>
        /// True means HQ450_Closing asks before closing. Only WndProc clears it, and nothing in
        /// this class sets it back.
        /// </summary>
        private bool closeSelf = true;

        /// <summary>
        /// Holds the counters for one test run: how many cycles were planned and run, and a count,
        /// success and fail triple for each command. The window's testRslt instance is passed with
        /// the clicked button to AutoTestCommon.CalculTestCount. When the loop stops, its
        /// properties and their Description texts go through ReflectCommon.GetClassProperties into
        /// the summary.
        /// </summary>
        public class TestResult
        {
            /// <summary>
            /// 计划测试轮数
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            /// <summary>
            /// 实际测试轮数
            /// </summary>
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }

            /// <summary>
            /// 打印机全部状态测试次数
            /// </summary>
            [Description("打印机全部状态测试次数")]
            public int GetPrinterStatusCount { get; set; }
            /// <summary>
            /// 打印机全部状态测试成功次数
            /// </summary>
            [Description("打印机全部状态测试成功次数")]
            public int GetPrinterStatusSuccessCount { get; set; }
            /// <summary>
            /// 打印机全部状态测试失败次数
            /// </summary>
            [Description("打印机全部状态测试失败次数")]
            public int GetPrinterStatusFailCount { get; set; }

            /// <summary>
            /// 传感器全部状态测试次数
            /// </summary>
            [Description("传感器全部状态测试次数")]
            public int SearchSensorCount { get; set; }
            /// <summary>
            /// 传感器全部状态测试成功次数
            /// </summary>
            [Description("传感器全部状态测试成功次数")]
            public int SearchSensorSuccessCount { get; set; }
            /// <summary>
            /// 传感器全部状态测试失败次数
            /// </summary>
            [Description("传感器全部状态测试失败次数")]
            public int SearchSensorFailCount { get; set; }

            /// <summary>
            /// 错误检测测试次数
            /// </summary>
            [Description("错误检测测试次数")]
            public int CheckErrorCount { get; set; }
            /// <summary>
            /// 错误检测测试成功次数
            /// </summary>
            [Description("错误检测测试成功次数")]
            public int CheckErrorSuccessCount { get; set; }
            /// <summary>
            /// 错误检测测试失败次数
            /// </summary>
            [Description("错误检测测试失败次数")]
            public int CheckErrorFailCount { get; set; }
            /// <summary>
            /// 清除错误测试次数
            /// </summary>
            [Description("清除错误测试次数")]
            public int ClearErrorCount { get; set; }
            /// <summary>
            /// 清除错误测试成功次数
            /// </summary>
            [Description("清除错误测试成功次数")]
            public int ClearErrorSuccessCount { get; set; }
            /// <summary>
            /// 清除错误测试失败次数
            /// </summary>
            [Description("清除错误测试失败次数")]
            public int ClearErrorFailCount { get; set; }
            /// <summary>
            /// 打印测试次数
            /// </summary>
            [Description("打印测试次数")]
            public int PrintCount { get; set; }
            /// <summary>
            /// 打印测试成功次数
            /// </summary>
            [Description("打印测试成功次数")]
            public int PrintSuccessCount { get; set; }
            /// <summary>
            /// 打印测试失败次数
            /// </summary>
            [Description("打印测试失败次数")]
            public int PrintFailCount { get; set; }
        }

        /// <summary>
        /// Pause between loop cycles, in milliseconds. Starting a loop replaces it with the
        /// combo-box choice times 1000, so a choice of 5 gives 5000.
        /// </summary>
        public int interval = 3000;//间隔时间
        /// <summary>
        /// Stays null until Init runs on its background thread. The select-all handlers pass it on
        /// as it is.
        /// </summary>
        private List<Button> listAllBtns = null;//所有按钮
        /// <summary>
        /// Buttons chosen for the loop test. StartCircleTest refuses to start while this list is
        /// empty, and each cycle passes it to AutoTestCommon.TestInterface.
        /// </summary>
        private List<Button> listSelect = new List<Button>();//需要进行测试的按钮列表

        /// <summary>
        /// 暂时保存本机窗口句柄
        /// </summary>
        public IntPtr childHwnd;
        /// <summary>
        /// 暂时保存本机窗口宽度
        /// </summary>
        public double childWidth;
        /// <summary>
        /// 暂时保存本机窗口高度
        /// </summary>
        public double childHeight;

        /// <summary>
        /// Passed as the target to AutoTestCommon.TestInterface on every loop cycle.
        /// </summary>
        public HQ450 instance = null;//HQ450实例
        /// <summary>
        /// Replaced with a new instance at each loop start, so tallies from clicks made before the
        /// start are dropped.
        /// </summary>
        private HQ450.TestResult testRslt = new HQ450.TestResult();//测试结果

        public HQ450()
        {
            // Must run first, because the lines below use the named controls that the markup
            // creates.
            InitializeComponent();

            // HQ450_Closing confirms the close, closes the port and removes the message hook.
            this.Closing += new EventHandler<System.ComponentModel.CancelEventArgs>(HQ450_Closing);//挂载窗体关闭事件
            //获取本窗体句柄  
            childHwnd = GetForegroundWindow();
            // Read right after InitializeComponent, so these are the sizes the markup gives,
            // before any resizing.
            childWidth = this.Width;
            childHeight = this.Height;

            // Maps the film-size codes that GetPrinterStatus reports for each box. Codes 1 to 4
            // match the texts the print worker turns into size numbers. The indexer throws for any
            // other key, and the status handler's catch then clears PrintState.
            filmSizeDic.Add(0, "无尺寸信息");
            filmSizeDic.Add(1, "8*10");
            filmSizeDic.Add(2, "10*12");
            filmSizeDic.Add(3, "11*14");
            filmSizeDic.Add(4, "14*17");

            // Status codes 1 to 4. Any other code makes the status handler's lookup throw, which
            // also clears PrintState.
            printerStatus.Add(1, "就绪");
            printerStatus.Add(2, "预热");
            printerStatus.Add(3, "打印");
            printerStatus.Add(4, "错误");

            // Stays on screen until AfterInitProcess or Init's catch sets a title that names the
            // port or says it was not found.
            Caption = "正在自动查找串口...";

            // The function buttons stay off until AfterInitProcess confirms a port.
            Common.switch_button_state(gbFunc, false);

            // The loop-test control raises these events: start, stop, one work cycle, select all
            // and unselect all.
            ctucHQ450.StartCircleTestEvent += new CircleTestUsrCtl.StartCircleTestDele(CtucHQ450_StartCircleTestEvent);
            ctucHQ450.StopCircleTestEvent += new CircleTestUsrCtl.StopCircleTestDele(CtucHQ450_StopCircleTestEvent);
            ctucHQ450.DoRealWorkEvent += new CircleTestUsrCtl.DoRealWorkDele(CtucHQ450_DoRealWorkEvent);
            ctucHQ450.SelectAllEvent += new CircleTestUsrCtl.SelectAllDele(CtucHQ450_SelectAllEvent);
            ctucHQ450.UnSelectAllEvent += new CircleTestUsrCtl.UnSelectAllDele(CtucHQ450_UnSelectAllEvent);
        }

        /// <summary>
        /// 全不选
        /// </summary>
        void CtucHQ450_UnSelectAllEvent(object sender, System.Windows.RoutedEventArgs e)
        {
            // Moves every button in listAllBtns out of listSelect in one call.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        /// <summary>
        /// 全选
        /// </summary>
        void CtucHQ450_SelectAllEvent(object sender, System.Windows.RoutedEventArgs e)
        {
            // Puts every button in listAllBtns into listSelect in one call.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }

        /// <summary>
        /// 测试日记
        /// </summary>
        private string logfile = "HQ450检测日志.log";
        /// <summary>
        /// 真实工作
        /// </summary>
        void CtucHQ450_DoRealWorkEvent()
        {
            //按选择顺序检测所有接口
            AutoTestCommon.TestInterface<HQ450>(listSelect, instance, interval);
        }

        /// <summary>
        /// 用户主动停止测试
        /// </summary>
        void CtucHQ450_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // isStop is set before StopCircleTest is called. The thread below then waits for
            // isRunning to drop, so the summary is built only after the current cycle ends.
            ctucHQ450.isStop = true;

            ctucHQ450.StopCircleTest();

            // The wait runs on its own thread, so the UI thread stays free while the loop
            // finishes. The 1 ms sleep keeps the polling from spinning a core.
            Thread t = new Thread(() =>
            {
                while (ctucHQ450.isRunning)
                {
                    Thread.Sleep(1);
                }

                // The summary touches controls, so it is marshalled back to the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    //启用按钮
                    Common.switch_button_state(gridHQ450, true);
                    // The planned and actual cycle counts come from the loop control, not from
                    // CalculTestCount, so they are copied in before the summary is built.
                    testRslt.testCount = ctucHQ450.testCount;
                    testRslt.realTestCount = ctucHQ450.realTestCount;
                    //生成测试成功率
                    string msg = ctucHQ450.PrintTestResult(ReflectCommon.GetClassProperties<HQ450.TestResult>(this.testRslt));
                    log.WriteLog(logfile, msg);
                    // Once the summary is shown, the stop button stays off until another loop
                    // starts.
                    ctucHQ450.btnStopTest.IsEnabled = false;
                    MessageBox.Show(msg);
                }));
            });
            // A background thread, so a window closed mid-wait does not keep the process alive.
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// 开始循环测试
        /// </summary>
        void CtucHQ450_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // A loop test is refused until a port has been found, also while Init has not made
            // the printer object yet.
            if (thePrinter == null || !thePrinter.IsFindCOM)
            {
                // The user is told to reopen the window, because this handler does not retry the
                // search.
                MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                return;
            }

            // Nothing is selected, so there is nothing to cycle through.
            if (listSelect.Count <= 0)//未选择要进行测试的按钮
            {
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
                return;
            }

            // The selected item is read as whole seconds. For example, 3 becomes 3000 ms on the
            // next line.
            this.interval = int.Parse(ctucHQ450.cbboxTestInterval.SelectedItem.ToString());
            this.interval *= 1000;

            // A fresh tally for this run.
            this.testRslt = new HQ450.TestResult();

            //禁用测试按钮
            Common.switch_button_state(gridHQ450, false);

            // Cycles then come back through DoRealWorkEvent, which calls
            // CtucHQ450_DoRealWorkEvent.
            ctucHQ450.StartCircleTest();
        }

        private void HQ450_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Skipped after WM_CLOSE_CHILD, so a close requested by that message needs no answer
            // from the user.
            if (closeSelf)
            {
                MessageBoxResult result = MessageBox.Show("确定要关闭HQ450测试工具?", "提示", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                {
                    // Even a cancelled close sets isQuit, which stops any running print poll.
                    // btnPrint_Click clears the flag again for the next print.
                    isQuit = true;
                    // Cancelling keeps the window open and leaves the port open.
                    e.Cancel = true;
                    return;
                }
                else
                {
                    // Called only when the user confirms the close.
                    Common.FlushMemory();
                }
            }

            // The printer may still be null if the window closes before Init has built it.
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }
            // Ends the CheckPrintState loop on its next check.
            isQuit = true;
            // Undoes the AddHook in Windows_Loaded. A new delegate over the same method and
            // instance compares equal to the one that was added.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.RemoveHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// 窗口消息钩子处理
        /// </summary>
        private IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref  bool handled)
        {
            // Any exception is shown in the message label rather than thrown into the window's
            // message loop.
            try
            {
                if (msg == WM_CLOSE_CHILD)
                {
                    // Only clears the flag. The close itself is left to the normal close path.
                    closeSelf = false;
                }

                // Only device-change broadcasts are looked at. Arrival broadcasts get no handling
                // here.
                if (msg == WM_DEVICE_CHANGE)//捕获USB设备拔出消息  
                {
                    // Only a completed removal is acted on.
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                    {
                        //外部设备拔出    
                        DEV_BROADCAST_HDR structHdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        // The header is read first, because only a port-type broadcast has a port
                        // name after it.
                        if (structHdr.dbch_devicetype != DBT_DEVTYP_PORT)
                        {
                            return IntPtr.Zero;
                        }
                        // A removal that comes before Init has built the printer object is
                        // ignored.
                        if (thePrinter == null)
                        {
                            return IntPtr.Zero;
                        }
                        // The port name is a null-terminated Unicode string right after the fixed
                        // header. The three UInt32 fields take 4 + 4 + 4 = 12 bytes, so the name
                        // is read from lParam plus 12.
                        string comName = Marshal.PtrToStringUni((IntPtr)(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                        // Only the port the printer object is using matters. Removing any other
                        // port leaves everything as it is.
                        if (comName != thePrinter.UsingCOM)
                        {
                            return IntPtr.Zero;
                        }
                        // While the port is open, its removal closes it and disables the controls.
                        // Otherwise a note is all that is shown.
                        if (thePrinter.IsFindCOM)
                        {
                            // Stops a running print poll, so it does not keep sending commands to
                            // a port that is gone.
                            isQuit = true;
                            Common.UpdateMsgTxt(ucsmHQ450.lbMsg, "串口设备被拔出，自动关闭串口！");
                            thePrinter.CloseCOM();
                            btnSwitchCOM.Content = "打开串口";
                            // Every control in the grid is disabled, and then the switch button
                            // alone is enabled again, so the user can reopen a port.
                            Common.switch_button_state(gridHQ450, false);
                            btnSwitchCOM.IsEnabled = true;
                            // The title goes back to the plain text, with no port name in it.
                            this.Caption = this.title;
                        }
                        else
                        {
                            Common.UpdateMsgTxt(ucsmHQ450.lbMsg, "串口设备被拔出！");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports the error and returns zero. handled is never set, so the message still
                // goes to default handling.
                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }
            return IntPtr.Zero;
        }

        private void btnSearchSensor_Click(object sender, RoutedEventArgs e)
        {
            // btnText is worked out before the try, so the catch can name the button.
            string btnText = string.Empty;
            string txt = string.Empty;
            // The trailing "√" is removed so messages show the bare label.
            btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnSearchSensor), "√");
            try
            {
                // When SwitchBtn returns true, the click ends here and the printer is not queried.
                if (ctucHQ450.SwitchBtn(listSelect, btnSearchSensor))
                {
                    return;
                }

                // If no printer object exists yet, this call throws and the catch logs it.
                HQ450SensorOpenStatus res = thePrinter.GetSensorOpenStatus();
                // An invalid reply is counted (and logged) as a failure before returning.
                if (!res.isThisValid)
                {
                    Common.UpdateMsgTxt(ucsmHQ450.lbMsg, btnText + "：失败");
                    AutoTestCommon.CalculTestCount<HQ450.TestResult>(testRslt, btnSearchSensor, false, logfile, "成功", "失败");
                    ctucHQ450.JudgeCirTestingBtnStatus(listSelect, btnSearchSensor);
                    return;
                }

                // Reached only with a valid reply, so this counts a success.
                txt = AutoTestCommon.CalculTestCount<HQ450.TestResult>(testRslt, btnSearchSensor, res.isThisValid, logfile, "成功", "失败");

                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, txt);

                // Lists each sensor as 开启 or 关闭, then the two temperatures. The list is shown and
                // also written to the log.
                string msg = "传感器列表：\r\n";
                msg += string.Concat("抽屉2：", res.sensorChouTi2 ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("抽屉3：", res.sensorChouTi3 ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("抽屉4：", res.sensorChouTi4 ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("出片：", res.sensorChuPian ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("打印头：", res.sensorDaYinTou ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("后盖：", res.sensorHouGai ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("检片1：", res.sensorJianPianChuanGanQi1 ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("检片2：", res.sensorJianPianChuanGanQi2 ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("片盒1：", res.sensorPianHe1 ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("片盒2：", res.sensorPianHe2 ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("片盒3：", res.sensorPianHe3 ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("片盒4：", res.sensorPianHe4 ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("托盘：", res.sensorTrayOpen ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("压片1：", res.sensorYaPian1 ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("压片2：", res.sensorYaPianGanQi2 ? "开启" : "关闭", Environment.NewLine);
                msg += string.Concat("抽屉1：", res.snesorChouTi1 ? "开启" : "关闭", Environment.NewLine);
                msg += "打印头温度：" + res.printHeadTemperature.ToString() + Environment.NewLine;
                msg += "整机温度：" + res.tireMachineTemperature.ToString() + Environment.NewLine;
                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, msg);
                log.WriteLog(logfile, msg);

                // Runs after both a valid and an invalid reply, each time as that path's last
                // step.
                ctucHQ450.JudgeCirTestingBtnStatus(listSelect, btnSearchSensor);
            }
            catch (Exception ex)
            {
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Returns true, after showing a notice, when the loop-test box is ticked but select-all is
        /// not. btnShutdown_Click uses it to refuse to run.
        /// </summary>
        private bool IsCircleTest()
        {
            if (ctucHQ450.chbCirTest.IsChecked == true && ctucHQ450.chbSelectAll.IsChecked == false)
            {
                MessageBox.Show("不参与循环测试！！！", "提示");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs one error check, counts the outcome and lists any error codes.
        /// </summary>
        private void btnCheckError_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;
            btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnCheckError), "√");
            try
            {
                if (ctucHQ450.SwitchBtn(listSelect, btnCheckError))
                {
                    return;
                }

                string msg = string.Empty;
                ArrayList listErrorCode;
                // isOk is true when the printer reports errors. The success text passed on is
                // "有错误=>", so the error list is appended right after it.
                bool isOk = thePrinter.PrinterHasError(out listErrorCode);
                msg = AutoTestCommon.CalculTestCount<HQ450.TestResult>(testRslt, btnCheckError, isOk, logfile, "有错误=>", "无错误");

                if (isOk)
                {
                    foreach (JuDingPrinter.Interface.HQ_PrinterInfo.emPrinterErrorCode item in listErrorCode)
                    {
                        string errorMsg = EnumDescription.GetFieldText(item);
                        // Each code is shown as its description followed by its value in
                        // hexadecimal.
                        msg += errorMsg + " 错误码：0x" + item.ToString("x") + " \r\n";
                    }
                }

                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, msg);
                log.WriteLog(logfile, msg);

                // Reached after a normal check, whether errors were found or not.
                ctucHQ450.JudgeCirTestingBtnStatus(listSelect, btnCheckError);
            }
            catch (Exception ex)
            {
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Shutdown is not in listAllBtns, so select-all never adds it to the loop test.
        /// </summary>
        private void btnShutdown_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;

            try
            {
                if (IsCircleTest())
                {
                    return;
                }

                // Worked out after the guard, so an exception before this point is logged with an
                // empty label.
                btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnShutdown), "√");
                string msg = string.Empty;
                // The result is only shown and logged. It is not added to testRslt.
                bool success = thePrinter.ShutDown();
                if (success)
                {
                    msg = btnText + "：成功";
                }
                else
                {
                    msg = btnText + "：失败";
                }

                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, msg);
                log.WriteLog(logfile, msg);
            }
            catch (Exception ex)
            {
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Both maps are filled once in the constructor. The status handler and AfterInitProcess
        /// read them.
        /// </summary>
        Dictionary<int, string> filmSizeDic = new Dictionary<int, string>();
        Dictionary<int, string> printerStatus = new Dictionary<int, string>();

        /// <summary>
        /// 打印机状态：true正常，false异常
        /// </summary>
        private bool PrintState = true;
        /// <summary>
        /// 正在打印
        /// </summary>
        private bool Printing = false;

        //是否退出测试线程
        private bool isQuit = false;

        /// <summary>
        /// 检查打印状态
        /// </summary>
        private void CheckPrintState(object args)
        {
            // Runs on a thread-pool thread during a print. It calls the sensor, status and
            // clear-error handlers directly with null arguments, about every 300 ms. Each of those
            // calls also adds to testRslt and writes to the log.
            try
            {
                // The print worker ends the loop by clearing Printing, and a close or an unplug
                // ends it by setting isQuit.
                while (Printing && !isQuit)
                {
                    Common.UpdateMsgTxt(ucsmHQ450.lbMsg, "查询打印状态...");
                    btnSearchSensor_Click(null, null);
                    Thread.Sleep(100);
                    // This call refreshes PrintState, which the check below reads.
                    btnGetPrinterStatus_Click(null, null);
                    Thread.Sleep(100);
                    // An error seen by the status call, or an exception inside it, triggers a
                    // clear-error command on the same pass.
                    if (!PrintState)
                    {
                        log.WriteLog(logfile, "出现错误！执行错误清除。");
                        btnClearError_Click(null, null);
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends polling for this print.
                log.WriteLog(logfile, "查询打印状态异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Sends one sample print, then keeps the button busy for a 120-second countdown while
        /// CheckPrintState polls the printer.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;
            try
            {
                btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnPrint), "√");
                // Disabled at once, so a second click cannot start a print that overlaps this one.
                Common.SetBtnEnable(btnPrint, false);
                // A new print polls again, even after an unplug or a cancelled close has set
                // isQuit.
                isQuit = false;

                // The 120-second wait runs here, so the UI thread is not blocked.
                Thread t = new Thread(() =>
                {
                    try
                    {
                        // This selection check runs on the worker thread; if it returns here, the
                        // print button is enabled again first.
                        if (ctucHQ450.SwitchBtn(listSelect, btnPrint))
                        {
                            Common.SetBtnEnable(btnPrint, true);
                            return;
                        }

                        // Texts that match nothing leave 0. For example, an empty size box sends
                        // filmSizeNo 0.
                        int filmSizeNo = 0; int infoTypeNo = 0;
                        string filmSize = string.Empty; string infoType = string.Empty;
                        // Combo-box text must be read on the UI thread, so it is fetched through
                        // the Dispatcher.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            filmSize = cbboxSize.Text;
                            infoType = cbboxType.Text;
                        }));

                        // These texts are the same as filmSizeDic entries 1 to 4, so the size
                        // numbers match the codes the printer reports.
                        if (filmSize == "8*10") filmSizeNo = 1;
                        else if (filmSize == "10*12") filmSizeNo = 2;
                        else if (filmSize == "11*14") filmSizeNo = 3;
                        else if (filmSize == "14*17") filmSizeNo = 4;

                        // Image types are numbered 1 to 4 in this order.
                        if (infoType == "灰度图像") infoTypeNo = 1;
                        else if (infoType == "胸片图像") infoTypeNo = 2;
                        else if (infoType == "胃片图像") infoTypeNo = 3;
                        else if (infoType == "CT图像") infoTypeNo = 4;

                        // printSample is called inside the argument list, so its result is what
                        // gets counted. Polling below starts whether the print was accepted or
                        // not.
                        string msg = AutoTestCommon.CalculTestCount<HQ450.TestResult>(testRslt, btnPrint, thePrinter.printSample(filmSizeNo, infoTypeNo), logfile, "已经接受打印命令，需等待2分钟", "打印出错");
                        // Printing must be true before the work item is queued, or CheckPrintState
                        // would exit on its first check.
                        Printing = true;
                        ThreadPool.QueueUserWorkItem(new WaitCallback(CheckPrintState), null);
                        Common.UpdateMsgTxt(ucsmHQ450.lbMsg, msg);
                        Common.SetBtnText(btnPrint, "打印中...");
                        // deltaS-- compares 120 and then decrements, so the first label shows 119
                        // and the last shows 0. There are 120 one-second sleeps in all.
                        int deltaS = 120;
                        while (deltaS-- > 0)
                        {
                            Common.SetBtnText(btnPrint, "打印中(剩 " + deltaS.ToString() + " 秒)");
                            Thread.Sleep(1000);
                        }
                        Common.SetBtnText(btnPrint, btnText);
                        log.WriteLog(logfile, msg);

                        // Printing is cleared only after this call, so polling continues until the
                        // countdown and the loop step are done.
                        ctucHQ450.JudgeCirTestingBtnStatus(listSelect, btnPrint);
                        Printing = false;
                        Common.SetBtnEnable(btnPrint, true);
                    }
                    catch (Exception ex)
                    {
                        // A printer call that throws here ends the print: polling stops and the
                        // button gets its text back and is enabled again.
                        Printing = false;
                        Common.SetBtnText(btnPrint, btnText);
                        Common.SetBtnEnable(btnPrint, true);
                        log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                        Common.UpdateMsgTxt(ucsmHQ450.lbMsg, btnText + "操作异常：" + ex.Message);
                    }
                });
                // A background thread, so closing the window mid-countdown does not keep the
                // process alive.
                t.IsBackground = true;
                t.Start();
            }
            catch (Exception ex)
            {
                // Covers only failures before the worker starts. The worker handles its own
                // exceptions.
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Reads the printer status and error list, shows them, and sets PrintState for
        /// CheckPrintState.
        /// </summary>
        private void btnGetPrinterStatus_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;
            string txt = string.Empty;
            btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnGetPrinterStatus), "√");
            try
            {
                if (ctucHQ450.SwitchBtn(listSelect, btnGetPrinterStatus))
                {
                    return;
                }

                // The same call AfterInitProcess uses to trim the film-size list.
                HQ450StatusStruct res = thePrinter.GetPrinterStatus();
                // As with the sensor query, an invalid struct is counted as a failure before
                // returning.
                if (!res.isThisStructValidate)
                {
                    Common.UpdateMsgTxt(ucsmHQ450.lbMsg, btnText + "：失败");
                    AutoTestCommon.CalculTestCount<HQ450.TestResult>(testRslt, btnGetPrinterStatus, false, logfile, "成功", "失败");
                    ctucHQ450.JudgeCirTestingBtnStatus(listSelect, btnGetPrinterStatus);
                    return;
                }

                // Reached only with a valid struct, so this counts a success. The invalid path
                // above leaves PrintState unchanged.
                txt = AutoTestCommon.CalculTestCount<HQ450.TestResult>(testRslt, btnGetPrinterStatus, res.isThisStructValidate, logfile, "成功", "失败");

                string msg = "打印任务数：" + res.taskNumbers.ToString() + Environment.NewLine;
                // If a box reports a code other than 0 to 4, this lookup throws and the catch
                // clears PrintState.
                msg += "盒1胶片尺寸：" + filmSizeDic[res.paperBox1Size] + "  盒1胶片数量：" + res.paperBox1No.ToString() + Environment.NewLine;
                msg += "盒2胶片尺寸：" + filmSizeDic[res.paperBox2Size] + "  盒2胶片数量：" + res.paperBox2No.ToString() + Environment.NewLine;
                msg += "盒3胶片尺寸：" + filmSizeDic[res.paperBox3Size] + "  盒3胶片数量：" + res.paperBox3No.ToString() + Environment.NewLine;
                msg += "盒4胶片尺寸：" + filmSizeDic[res.paperBox4Size] + "  盒4胶片数量：" + res.paperBox4No.ToString() + Environment.NewLine;
                msg += "打印机状态：" + printerStatus[res.printerStatus] + Environment.NewLine;

                ArrayList listErrorCode;
                string printerErrorList = "打印机错误清单：";
                string errormsg = string.Empty;
                // A second query, separate from the status read, that returns the error codes.
                if (thePrinter.PrinterHasError(out listErrorCode))
                {
                    foreach (JuDingPrinter.Interface.HQ_PrinterInfo.emPrinterErrorCode eItem in listErrorCode)
                    {
                        errormsg = string.Empty;
                        errormsg = EnumDescription.GetFieldText(eItem) + " ";
                        printerErrorList += errormsg;
                    }
                    this.PrintState = false;
                }

                // If the list is still the bare header, no error names were added. This covers no
                // reported errors and also an error report with an empty list. In both cases
                // PrintState becomes true, even if it was just set false above.
                if (printerErrorList == "打印机错误清单：")
                {
                    printerErrorList = "~~~~~~~打印机健康~~~~~~~";
                    this.PrintState = true;
                }
                msg += printerErrorList;

                log.WriteLog(logfile, msg);
                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, msg);

                ctucHQ450.JudgeCirTestingBtnStatus(listSelect, btnGetPrinterStatus);
            }
            catch (Exception ex)
            {
                // A failed status read counts as an error, so a running poll sends a clear-error
                // command next.
                this.PrintState = false;
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        private void btnClearError_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;
            btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnClearError), "√");
            try
            {
                if (ctucHQ450.SwitchBtn(listSelect, btnClearError))
                {
                    return;
                }

                string txt = string.Empty;

                // CleanError is called inside the argument list, so its boolean is what gets
                // counted.
                txt = AutoTestCommon.CalculTestCount<HQ450.TestResult>(testRslt, btnClearError, thePrinter.CleanError(), logfile, "成功", "失败");

                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, txt);
                log.WriteLog(logfile, txt);
                ctucHQ450.JudgeCirTestingBtnStatus(listSelect, btnClearError);
            }
            catch (Exception ex)
            {
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ450.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Base window title. The title shows it with the port in brackets, or alone after the port
        /// closes.
        /// </summary>
        private string title = "HQ450打印监控屏 V1.2 ";
        /// <summary>
        /// A file next to the executable that holds the last used port name. AfterInitProcess
        /// writes it, Init, OpenCOM and GetInstance read it, and the failure paths delete it.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + @"HQ450_LastUsingCom.txt";

        /// <summary>
        /// 更新窗口标题
        /// </summary>
        private void UpdateWindowTitle(string msg)
        {
            // Uses Dispatcher.Invoke, so worker threads can call it. From the UI thread, Invoke
            // runs the action directly.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Caption = msg;
            }));
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        private void OpenCOM()
        {
            // Runs on the thread that btnSwitchCOM_Click starts.
            try
            {
                string lastUsingCOM = Common.GetLastCom(LastComPath);
                // First opening: the saved port is tried, and the object falls back to the
                // parameterless constructor's search if that port does not hold the printer.
                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(lastUsingCOM))
                    {
                        thePrinter = new JuDingPrinter.HQ450.HQ450Class(lastUsingCOM);

                        if (!thePrinter.IsFindCOM)
                        {
                            thePrinter = null;
                            thePrinter = new JuDingPrinter.HQ450.HQ450Class();
                        }
                    }
                    else
                    {
                        thePrinter = new JuDingPrinter.HQ450.HQ450Class();
                    }
                }
                else
                {
                    // The existing object searches again, starting from the saved port name.
                    thePrinter.FindCOM(lastUsingCOM);
                }

                // Enables the controls and saves the port, or reports failure.
                AfterInitProcess();
            }
            catch (Exception ex)
            {
                // Gives the switch button back to the user in its "open" state.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    btnSwitchCOM.IsEnabled = true;
                    btnSwitchCOM.Content = "打开串口";
                }));

                // Deletes the saved port, so the next attempt does not start from a port that
                // failed.
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 测试用的：更换实例
        /// </summary>
        private HQ450Class GetInstance(HQ450Class instance)
        {
            // Uses the same choice between the saved port and a search as Init. Its result goes to
            // the caller and thePrinter is not changed. A non-null argument comes back unchanged.
            if (instance == null)
            {
                string lastUsingCOM = Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(lastUsingCOM))
                {
                    instance = new JuDingPrinter.HQ450.HQ450Class(lastUsingCOM);

                    if (!instance.IsFindCOM)
                    {
                        instance = null;
                        instance = new JuDingPrinter.HQ450.HQ450Class();
                    }
                }
                else
                {
                    instance = new JuDingPrinter.HQ450.HQ450Class();
                }
            }
            return instance;
        }

        /// <summary>
        /// Built on Init's background thread and then used by UI handlers and worker threads. It is
        /// null until Init has built it.
        /// </summary>
        private HQ450Class thePrinter = null;

        private void Init()
        {
            try
            {
                // The five buttons that select-all and unselect-all work on. Shutdown is left out.
                listAllBtns = new List<Button>() {
                 btnGetPrinterStatus,
                 btnSearchSensor,
                 btnCheckError,
                 btnClearError,
                 btnPrint
                };

                // As in OpenCOM, the saved port from the last session is tried first.
                string lastUsingCOM = Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(lastUsingCOM))
                {
                    thePrinter = new JuDingPrinter.HQ450.HQ450Class(lastUsingCOM);

                    // As in OpenCOM, a saved port that no longer holds the printer falls back to
                    // the automatic search.
                    if (!thePrinter.IsFindCOM)
                    {
                        thePrinter = null;
                        thePrinter = new JuDingPrinter.HQ450.HQ450Class();
                    }
                }
                else
                {
                    // No saved port, so the object searches on its own.
                    thePrinter = new JuDingPrinter.HQ450.HQ450Class();
                }

                AfterInitProcess();
            }
            catch (Exception ex)
            {
                // Init runs off the UI thread, so control changes go through the Dispatcher. The
                // nested UpdateWindowTitle call runs directly, because it is already on the UI
                // thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(gbFunc, false);
                    btnSwitchCOM.IsEnabled = true;
                    btnSwitchCOM.Content = "打开串口";
                }));

                MessageBox.Show("初始化异常：" + ex.Message);
                // Deletes the saved port, so the next start searches afresh.
                Common.DeleteComRecordFile(LastComPath, ex.Message);
            }
        }

        private void Windows_Loaded(object sender, RoutedEventArgs e)
        {
            // Kept off until Init or AfterInitProcess enables it again.
            btnSwitchCOM.IsEnabled = false;

            // 建立新线程进行初始化
            Thread t = new Thread(Init);
            // A background thread, so a slow port search does not keep the process alive.
            t.IsBackground = true;
            t.Start();

            // Hooked once the window is loaded, because its HwndSource exists only then.
            // HQ450_Closing removes the hook.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// 设备初始化校正之后
        /// </summary>
        public void AfterInitProcess()
        {
            // Called from Init and OpenCOM on worker threads, which is why the UI work below is
            // marshalled.
            if (thePrinter.IsFindCOM)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：" + thePrinter.UsingCOM + "）");
                    Common.switch_button_state(gbFunc, true);
                    Common.switch_combobox_state(gbFunc, true);
                    btnSwitchCOM.IsEnabled = true;
                    btnSwitchCOM.Content = "关闭串口";

                    // This status query runs inside the UI-thread action, so the window waits on
                    // the serial reply.
                    JuDingPrinter.HQ450.HQ450StatusStruct res = thePrinter.GetPrinterStatus();
                    if (res.isThisStructValidate)
                    {
                        // Joins the size names of the four boxes. For example, codes 2, 4, 0, 0
                        // give "10*12", "14*17" and then "无尺寸信息" twice. Any items "8*10" and
                        // "11*14" are then removed, because neither text appears in that string.
                        string str = filmSizeDic[res.paperBox1Size] + filmSizeDic[res.paperBox2Size] + filmSizeDic[res.paperBox3Size] + filmSizeDic[res.paperBox4Size];
                        bool removed = true;
                        // After each removal the scan starts over, because changing Items during
                        // foreach would break the enumeration.
                        while (removed)
                        {
                            removed = false;
                            foreach (ComboBoxItem item in cbboxSize.Items)
                            {
                                if (!str.Contains(item.Content.ToString()))
                                {
                                    ComboBoxItem toRemove = item;
                                    // Already on the UI thread, so this Invoke runs the removal at
                                    // once.
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        cbboxSize.Items.Remove(toRemove);
                                    }));
                                    removed = true;
                                    break;
                                }
                            }
                        }
                    }
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(gbFunc, false);
                    Common.switch_combobox_state(gbFunc, false);
                    btnSwitchCOM.IsEnabled = true;
                    btnSwitchCOM.Content = "打开串口";
                }));
                // Shows the message the printer object reports for the failed search.
                MessageBox.Show(thePrinter.Msg);
            }

            // Written in both branches, so the file holds whatever port name the object reports,
            // even after a failed search.
            File.WriteAllText(LastComPath, thePrinter.UsingCOM);
        }

        /// <summary>
        /// Opens or closes the port depending on the button text.
        /// </summary>
        private void btnSwitchCOM_Click(object sender, RoutedEventArgs e)
        {
            // Chooses the mode from the text. "打开串口" opens, and "关闭串口" closes. While the text
            // reads "正在打开串口" the button is disabled.
            if (this.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                //打开串口
                this.btnSwitchCOM.IsEnabled = false;
                btnSwitchCOM.Content = "正在打开串口";
                // The open runs on a background thread, so the UI stays responsive during the
                // search.
                Thread t = new Thread(OpenCOM);
                t.IsBackground = true;
                t.Start();
            }
            else
            {
                //关闭串口
                thePrinter.CloseCOM();
                // Closing leaves the function buttons disabled until the port is opened again.
                btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(gbFunc, false);
                btnSwitchCOM.IsEnabled = true;
                // The title drops the port name.
                this.Caption = title;
            }
        }
    }
}
