/*
 * A WPF window for testing an SDP_7A_1_0 device over a serial port. When the window loads, a
 * background thread reads the last-used COM port from a record file, builds the device object and
 * updates the title and buttons through the dispatcher. A WndProc hook watches for serial-port
 * removal so the port can be closed and the loop test stopped. Each function button calls the
 * device and adds to the counters in a TestResult. The loop control replays the selected buttons
 * at a chosen interval. Stopping the loop waits for it to finish, writes the tallies to the log
 * and shows them; the log file is named after the entered barcode.
 */
using JuDingPrinter;
using JuDingPrinter.Common;
using JuDingPrinter.Interface;
using JuDingPrinter.SDP_7A_1_0;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Common = JuDingPrinter.Common;

namespace testInterface
{
    /// <summary>
    /// sdp_7a_1_0.xaml 的交互逻辑
    /// </summary>
    public partial class SDP_7A_1_0
    {
        #region 变量定义
        private string logFileName = "SDP_7A_1_0检测日志.log";
        /// <summary>
        /// Record of the last COM port used. Init and OpenCOM read it through GetLastCom, and it is
        /// deleted through DeleteComRecordFile when finding the port throws.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_7A_1_0_UsingCOM.config.bak";
        /// <summary>
        /// Base caption. AfterInitProcess appends the port name or a not-found note, and closing
        /// the port restores this bare text.
        /// </summary>
        private string title = "SDP_7A_1_0 测试工具 V1.0";
        /// <summary>
        /// Static, so every instance of this class shares the same barcode.
        /// </summary>
        private static string strBarCode = string.Empty;
        /// <summary>
        /// WndProc compares incoming message numbers against this value; when it matches, closeSelf
        /// is cleared.
        /// </summary>
        private static int WM_CLOSE_CHILD = 170;

        /// <summary>
        /// While true, closing asks for confirmation and flushes memory first. Once message 170
        /// clears it, the window closes without the prompt.
        /// </summary>
        private bool closeSelf = true;

        private bool isStop = false;
        /// <summary>
        /// Device-change message and its event codes; WndProc only acts on the remove-complete
        /// code.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219;
        public const int DBT_DEVICEARRIVAL = 0X8000;
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0X8004;

        /// <summary>
        /// Milliseconds between loop-test steps. Each start overwrites it with the selected seconds
        /// × 1000.
        /// </summary>
        private int interval = 5000;

        /// <summary>
        /// Records whichever window is in the foreground at construction, plus the initial size.
        /// </summary>
        public IntPtr childHwnd;
        public double childWidth;
        public double childHeight;

        /// <summary>
        /// Buttons chosen for the loop test, shared with AutoTestCommon and the loop control.
        /// Starting a loop is refused while this is empty.
        /// </summary>
        private List<Button> listSelect = new List<Button>();
        /// <summary>
        /// Null until Init runs on its background thread, which fills it with the five function
        /// buttons.
        /// </summary>
        private List<Button> listAllBtns = null;
        /// <summary>
        /// Counters updated by every test click. A new object replaces it at each loop start, so
        /// counts from earlier manual clicks are dropped from that run's report.
        /// </summary>
        private TestResult testRslt = new TestResult();
        /// <summary>
        /// Created by Init or OpenCOM, so it is null until one of them runs; WndProc, Closing and
        /// OpenCOM check for null.
        /// </summary>
        private SDP_7A_1_0Class thePrinter;

        /// <summary>
        /// Matches the common header of a Windows device broadcast (size, device type, reserved).
        /// WndProc marshals it from lParam only to read the device type.
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            public UInt32 dbch_size;
            public UInt32 dbch_devicetype;
            public UInt32 dbch_reserved;
        }

        /// <summary>
        /// Fixed leading part of a port broadcast record. Only its size is used, as the offset of
        /// the port name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }

        /// <summary>
        /// dbch_devicetype must equal this value; other device types are ignored.
        /// </summary>
        public const uint DBT_DEVTYP_PORT = 0x00000003;  // serial or parallel
        /// <summary>
        /// Passed to AutoTestCommon.TestInterface as the object the loop test runs against.
        /// </summary>
        public SDP_7A_1_0 instance = null;
        #endregion

        #region 接收到DLL返回的子窗口句柄
        /// <summary>
        /// Declared for the constructor, which uses it once to record childHwnd.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();
        #endregion

        #region 响应操作系统消息
        /// <summary>
        /// Window-message hook, added in Window_Loaded and removed in Closing. It always returns
        /// IntPtr.Zero and never sets handled, so every message also goes on to normal processing.
        /// It only acts when the removed device is a port whose name equals thePrinter.UsingCOM.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Failures in marshalling or in the UI updates are shown in the message label instead
            // of escaping the hook.
            try
            {
                if (msg == WM_CLOSE_CHILD)
                {
                    closeSelf = false;
                }
                if (msg == WM_DEVICE_CHANGE)
                {
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                    {
                        // The header is read before the name so that non-port devices are filtered
                        // out first.
                        DEV_BROADCAST_HDR pHdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        if (pHdr.dbch_devicetype != DBT_DEVTYP_PORT)
                        {
                            return IntPtr.Zero;
                        }
                        // A null device object means no port has been chosen yet, so there is
                        // nothing to compare against.
                        if(null==thePrinter)
                        {
                            return IntPtr.Zero;
                        }
                        // The port name string follows the fixed three-uint header of the port
                        // broadcast record, so its address is lParam plus the size of
                        // DEV_BROADCAST_PORT_Fixed (12 bytes). lParam is widened with ToInt64, so
                        // the offset arithmetic keeps the whole pointer.
                        String PortName = Marshal.PtrToStringUni((IntPtr)(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                        // If current COM PORT 
                        if (PortName != thePrinter.UsingCOM)
                        {
                            return IntPtr.Zero;
                        }
                        // If the port is open, this mirrors the manual close path in
                        // UcbcocSDP_7A_1_0_SwitchComEvent, after first stopping any running loop.
                        if (thePrinter.IsFindCOM)
                        {
                            // Calls the stop handler directly with null arguments; the handler
                            // waits for the loop on its own thread, then logs and shows the
                            // results.
                            if (ctucSDP_7A_1_0.isCircleTesting)
                            {
                                CtucSDP_7A_1_0_StopCircleTestEvent(null,null);
                            }
                            Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, "串口设备被拔出，自动关闭串口！");
                            thePrinter.CloseCOM();
                            ucbcocSDP_7A_1_0.btnSwitchCOM.Content = "打开串口";
                            Common.Common.switch_button_state(gridFunc, false);
                            ucbcocSDP_7A_1_0.btnSwitchCOM.IsEnabled = true;
                            Caption = title;
                        }
                        else
                        {
                            // The matching port was not open, so the removal is only reported.
                            Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, "串口设备被拔出！");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }
            return IntPtr.Zero;
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Locks the test panel, sets a searching caption and wires the loop-control and
        /// barcode-control events. The port search itself starts in Window_Loaded, not here.
        /// </summary>
        public SDP_7A_1_0()
        {
            InitializeComponent();
            Closing += SDP_7A_1_0_Closing;
            Caption = "自动寻找串口中...";
            // The panel stays disabled until a non-empty barcode is entered.
            Common.Common.switch_button_state(gridSDP_7A_1_0, false);
            childHwnd = GetForegroundWindow();
            childWidth = Width;
            childHeight = Height;
            ctucSDP_7A_1_0.StartCircleTestEvent += CtucSDP_7A_1_0_StartCircleTestEvent;
            ctucSDP_7A_1_0.StopCircleTestEvent += CtucSDP_7A_1_0_StopCircleTestEvent;
            ctucSDP_7A_1_0.DoRealWorkEvent += CtucSDP_7A_1_0_DoRealWorkEvent;
            ctucSDP_7A_1_0.SelectAllEvent += CtucSDP_7A_1_0_SelectAllEvent;
            ctucSDP_7A_1_0.UnSelectAllEvent += CtucSDP_7A_1_0_UnSelectAllEvent;
            ucbcocSDP_7A_1_0.InputBarCodeEvent += UcbcocSDP_7A_1_0_InputBarCodeEvent;
            ucbcocSDP_7A_1_0.SwitchComEvent += UcbcocSDP_7A_1_0_SwitchComEvent;
        }
        #endregion

        #region 切换串口按钮事件
        /// <summary>
        /// The button text holds the port state: a 打开 prefix means the port is closed. Opening runs
        /// OpenCOM on a background thread, and the button stays disabled until AfterInitProcess or
        /// OpenCOM's error path re-enables it.
        /// </summary>
        private void UcbcocSDP_7A_1_0_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            if (ucbcocSDP_7A_1_0.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                ucbcocSDP_7A_1_0.btnSwitchCOM.IsEnabled = false;
                ucbcocSDP_7A_1_0.btnSwitchCOM.Content = "正在打开串口";
                // The function group is disabled while the port search runs.
                Common.Common.switch_button_state(gbFunc, false); 
                Thread OpenCOMThread = new Thread(OpenCOM);
                OpenCOMThread.IsBackground = true;
                OpenCOMThread.Start();
            }
            else
            {
                // The close text is only set by AfterInitProcess after the port was found, so
                // thePrinter is non-null on this branch.
                thePrinter.CloseCOM();
                ucbcocSDP_7A_1_0.btnSwitchCOM.Content = "打开串口";
                Common.Common.switch_button_state(gridFunc, false);
                ucbcocSDP_7A_1_0.btnSwitchCOM.IsEnabled = true;
                Caption = title;
            }
        }
        #endregion

        #region 输入条码事件
        /// <summary>
        /// The barcode is trimmed before the check, so input made only of spaces counts as empty. A
        /// non-empty code enables the panel and renames the log, e.g. "A1" gives
        /// "SDP_7A_1_0_条码A1检测日志.log".
        /// </summary>
        private void UcbcocSDP_7A_1_0_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            strBarCode = ucbcocSDP_7A_1_0.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                // Resets the static barcode so a rejected entry leaves no previous code behind.
                strBarCode = string.Empty;
                Common.Common.switch_button_state(gridSDP_7A_1_0, false);
                return;
            }
            else
            {
                Common.Common.switch_button_state(gridSDP_7A_1_0, true);
                logFileName = "SDP_7A_1_0_条码" + strBarCode + "检测日志.log";
            }
        }
        #endregion

        #region 反选按钮事件
        private void CtucSDP_7A_1_0_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            // Hands the full button list and the selection list to SwitchAllBtnStatus with false;
            // the select-all handler below passes true.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }
        #endregion

        #region 全选按钮事件
        private void CtucSDP_7A_1_0_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }
        #endregion

        #region 执行真正操作的事件
        /// <summary>
        /// Raised by the loop control for each run. It passes the selected buttons, the target and
        /// the interval in milliseconds to TestInterface.
        /// </summary>
        private void CtucSDP_7A_1_0_DoRealWorkEvent()
        {
            AutoTestCommon.TestInterface<SDP_7A_1_0>(listSelect, instance, interval);
        }
        #endregion

        #region 停止自动测试按钮事件
        /// <summary>
        /// Sets the stop flag and asks the loop to stop. A background thread then polls isRunning
        /// every 1 ms so the UI thread is not blocked, and the report is built back on the
        /// dispatcher once the loop has ended.
        /// </summary>
        private void CtucSDP_7A_1_0_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            ctucSDP_7A_1_0.isStop = true;
            ctucSDP_7A_1_0.StopCircleTest();
            Thread stopThread = new Thread(() =>
            {
                while (ctucSDP_7A_1_0.isRunning)
                {
                    Thread.Sleep(1);
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Re-enables the whole test panel before the function buttons are checked
                    // against the port state.
                    Common.Common.switch_button_state(gridSDP_7A_1_0, true);
                    // With the port closed (a removed device, or a loop started after closing it)
                    // the function buttons stay off, as the close itself left them.
                    if (ucbcocSDP_7A_1_0.btnSwitchCOM.Content.ToString().StartsWith("打开"))
                    {
                        Common.Common.switch_button_state(gridFunc, false);
                    }
                    // Round counts come from the loop control, so they are copied in before the
                    // report is printed.
                    testRslt.testCount = ctucSDP_7A_1_0.testCount;
                    testRslt.realTestCount = ctucSDP_7A_1_0.realTestCount;
                    // The report is built from the reflected properties of testRslt.
                    var rslt = ctucSDP_7A_1_0.PrintTestResult(ReflectCommon.GetClassProperties(testRslt));
                    // 将结果保存到日志文件
                    log.WriteLog(logFileName, rslt);
                    // 在执行机器事件末尾，弹出本次测试结果信息
                    ctucSDP_7A_1_0.btnStopTest.IsEnabled = false;
                    MessageBox.Show(rslt);
                }));
            });
            stopThread.IsBackground = true;
            stopThread.Start();
        }
        #endregion

        #region 开始自动测试按钮事件
        /// <summary>
        /// Requires at least one selected button. The interval combo holds seconds, e.g. "3"
        /// becomes 3000 ms. The counters are reset and the panel is locked for the run.
        /// </summary>
        private void CtucSDP_7A_1_0_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            if (listSelect.Count <= 0)
            {
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
                return;
            }
            interval = int.Parse(ctucSDP_7A_1_0.cbboxTestInterval.SelectedItem.ToString());
            interval = interval * 1000;
            testRslt = new TestResult();
            Common.Common.switch_button_state(gridSDP_7A_1_0, false);
            ctucSDP_7A_1_0.StartCircleTest();
        }
        #endregion

        #region 窗体关闭事件
        /// <summary>
        /// The prompt runs only while closeSelf is true, and answering No cancels the close.
        /// Otherwise the port is released and the hook removed.
        /// </summary>
        private void SDP_7A_1_0_Closing(object sender, CancelEventArgs e)
        {
            if (closeSelf)
            {
                MessageBoxResult result = MessageBox.Show("确定要关闭SDP_7A_1_0测试工具?", "提示", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                Common.Common.FlushMemory();
            }
            // The port is released, so a panel opened after this one can open it again.
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }
            // Removes the hook added in Window_Loaded so WndProc no longer receives messages once
            // the window closes.
            HwndSource source = HwndSource.FromVisual(this) as HwndSource;
            source.RemoveHook(WndProc); // 关闭时移除hook
        }
        #endregion

        #region 结果集合类
        /// <summary>
        /// Counters for one test session: planned and actual rounds, then a count, success count
        /// and fail count for each device function. The whole object is passed to
        /// ReflectCommon.GetClassProperties for the stop report and the results button.
        /// </summary>
        public class TestResult
        {
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }

            [Description("7280(1)灯测试次数")]
            public int Switch7280_1LightCount { get; set; }
            [Description("7280(1)灯测试成功次数")]
            public int Switch7280_1LightSuccessCount { get; set; }
            [Description("7280(1)灯测试失败次数")]
            public int Switch7280_1LightFailCount { get; set; }
            [Description("7280(2)灯测试次数")]
            public int Switch7280_2LightCount { get; set; }
            [Description("7280(2)灯测试成功次数")]
            public int Switch7280_2LightSuccessCount { get; set; }
            [Description("7280(2)灯测试失败次数")]
            public int Switch7280_2LightFailCount { get; set; }

            [Description("纸盒7280测试次数")]
            public int paper7280Count { get; set; }
            [Description("纸盒7280测试成功次数")]
            public int paper7280SuccessCount { get; set; }
            [Description("纸盒7280测试失败次数")]
            public int paper7280FailCount { get; set; }

            [Description("机前站人测试次数")]
            public int isSomeStandFrontCount { get; set; }
            [Description("机前站人测试成功次数")]
            public int isSomeStandFrontSuccessCount { get; set; }
            [Description("机前站人测试失败次数")]
            public int isSomeStandFrontFailCount { get; set; }

            [Description("系统复位测试次数")]
            public int resetSystemCount { get; set; }
            [Description("系统复位测试成功次数")]
            public int resetSystemSuccessCount { get; set; }
            [Description("系统复位测试失败次数")]
            public int resetSystemFailCount { get; set; }
        }
        #endregion

        #region 更新Title
        /// <summary>
        /// Sets the caption through the dispatcher, so Init, OpenCOM and the waiting thread can
        /// call it from their background threads.
        /// </summary>
        void UpdateWindowTitle(string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                Caption = msg;
            }));
        }
        #endregion

        #region 初始化过程
        /// <summary>
        /// Runs on the background thread started in Window_Loaded. It builds the button list,
        /// applies the select-all checkbox and creates the device object, passing the recorded port
        /// if there is one. AfterInitProcess(true) then leaves the function buttons disabled even
        /// when a port is found.
        /// </summary>
        private void Init()
        {
            try
            {
                this.listAllBtns = new List<Button>() { btnSwitch7280_1Light, btnSwitch7280_2Light, btnPaper7280, btnIsSomeStandFront , btnResetSystem};
                if (AutoTestCommon.GetCheckBoxValue(ctucSDP_7A_1_0.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }
                // 查找上次的串口
                string lastCOM = Common.Common.GetLastCom(LastComPath);
                // With no record, the parameterless constructor is used.
                if (!string.IsNullOrEmpty(lastCOM))
                {
                    thePrinter = new SDP_7A_1_0Class(lastCOM);
                }
                else
                {
                    thePrinter = new SDP_7A_1_0Class();
                }
                AfterInitProcess(true);
            }
            catch (Exception ex)
            {
                // On failure the caption and port button are reset, the error is shown and the
                // record file is deleted with the error message.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.Common.switch_button_state(gridSDP_7A_1_0, false);
                    ucbcocSDP_7A_1_0.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7A_1_0.btnSwitchCOM.Content = "打开串口";
                }));
                MessageBox.Show("初始化异常：" + ex.Message);
                Common.Common.DeleteComRecordFile(LastComPath, ex.Message);
            }
        }
        #endregion

        #region 窗体Loaded事件
        /// <summary>
        /// Init runs on a background thread so the port search does not hold up the UI. The hook
        /// can be added here because the window's HwndSource exists once it has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Thread initThread = new Thread(Init);
            initThread.IsBackground = true;
            initThread.Start();
            HwndSource source = HwndSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc); // 窗体初始化完成后，安装windows消息回调函数
        }
        #endregion

        #region 7280测试

        #region 纸盒7280
        /// <summary>
        /// Reports whether each paper box has paper and logs the result. When SwitchBtn returns
        /// true, the click ends without querying the device.
        /// </summary>
        private void btnPaper7280_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_7A_1_0.SwitchBtn(listSelect, btnPaper7280))
                {
                    return;
                }
                string btnText = Common.Common.GetBtnText(btnPaper7280);
                // Cuts the √ mark and everything after it, e.g. "纸盒7280√" becomes "纸盒7280".
                if (btnText.EndsWith("√"))
                {
                    btnText = btnText.Substring(0, btnText.IndexOf('√'));
                }
                string strMsg = btnText + "测试：\r\n";  
                // Counted before the query, so a throw still counts as one attempt and then one
                // failure in the catch.
                ++testRslt.paper7280Count;  // 测试次数+1
                List<PaperBoxInfo> listPaperBox = thePrinter.GetPaperInfo();
                // Adds one line per box, e.g. box 1 with paper gives "纸盒1:有纸".
                foreach (PaperBoxInfo item in listPaperBox)
                {
                    strMsg += string.Format("纸盒{0}:{1}\r\n", item.BoxNumber, item.HasPaper ? "有纸" : "无纸");
                }
                log.WriteLog(logFileName, strMsg);
                // Success is counted only after the log write returns.
                ++testRslt.paper7280SuccessCount; // 测试成功次数+1
                Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, strMsg);
                // Runs only on success; the catch path skips it.
                ctucSDP_7A_1_0.JudgeCirTestingBtnStatus(listSelect,btnPaper7280);
            }
            catch (Exception ex)
            {
                ++testRslt.paper7280FailCount;
                log.WriteLog(logFileName, "获取纸盒7280异常：" + ex.Message);
                Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, "获取纸盒7280异常：" + ex.Message);
            }
        }
        #endregion

        #region 是否机前有人?
        /// <summary>
        /// Maps the device's front-presence result to the labels 有人 and 无人 through CalculTestCount.
        /// </summary>
        private void btnIsSomeStandFront_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_7A_1_0.SwitchBtn(listSelect, btnIsSomeStandFront))
                {
                    return;
                }
                // The probe result is read before CalculTestCount is called. A throw from the
                // probe is counted as a failure in the catch.
                var rslt = AutoTestCommon.CalculTestCount(testRslt, btnIsSomeStandFront, thePrinter.IsSomeoneStandFront().TheBool, logFileName, "有人", "无人");
                Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, rslt + "\r\n");
                ctucSDP_7A_1_0.JudgeCirTestingBtnStatus(listSelect, btnIsSomeStandFront);
            }
            catch (Exception ex)
            {
                // Records the exception as a failed attempt, with the error text as its label.
                AutoTestCommon.CalculTestCount(testRslt, btnIsSomeStandFront, false, logFileName, "", "异常：" + ex.Message);
                Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, "红外检测异常：" + ex.Message);
            }
        }
        #endregion

        #region 复位
        /// <summary>
        /// Calls ResetPaper and reports its TheBool as 成功 or 失败 through CalculTestCount.
        /// </summary>
        private void btnResetSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_7A_1_0.SwitchBtn(listSelect, btnResetSystem))
                {
                    return;
                }
                var rslt = AutoTestCommon.CalculTestCount(testRslt, btnResetSystem, thePrinter.ResetPaper().TheBool, logFileName, "成功", "失败");
                Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, rslt + "\r\n");
                ctucSDP_7A_1_0.JudgeCirTestingBtnStatus(listSelect, btnResetSystem);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount(testRslt, btnResetSystem, false, logFileName, "", "异常：" + ex.Message);
                Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, "系统复位异常：" + ex.Message);
            }
        }
        #endregion

        #region 切换灯的状态

        /// <summary>
        /// The button text decides the action. After the √ is stripped, a leading 开 turns the light
        /// on; anything else turns it off. The first character is then flipped so the next click
        /// does the opposite, e.g. "开7280(1)灯" calls TurnOnLight("1") and becomes "关7280(1)灯".
        /// </summary>
        private void TurnOnOffLight(Button btn, string lightNumber)
        {
            string btnText = string.Empty;
            string rslt = string.Empty;
            btnText = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btn), "√");
            if (btnText.StartsWith("开"))
            {
                rslt = AutoTestCommon.CalculTestCount(testRslt, btn, thePrinter.TurnOnLight(lightNumber).IsLight, logFileName, "成功", "失败");
                // The text changes only after the device call returns. If the call throws, the
                // label keeps its old state and the caller's catch counts a failure.
                Common.Common.SetBtnText(btn, "关" + btnText.Substring(1));
            }
            else
            {
                rslt = AutoTestCommon.CalculTestCount(testRslt, btn, thePrinter.TurnOffLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.Common.SetBtnText(btn, "开" + btnText.Substring(1));
            }
            Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, rslt + "\r\n");
        }
        #endregion

        #region 开关（1）灯
        /// <summary>
        /// Toggles light "1". A throw from TurnOnOffLight is counted as a failure and shown in the
        /// message label.
        /// </summary>
        private void btnSwitch7280_1Light_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_7A_1_0.SwitchBtn(listSelect, btnSwitch7280_1Light))
                {
                    return;
                }
                TurnOnOffLight(btnSwitch7280_1Light, "1");
                ctucSDP_7A_1_0.JudgeCirTestingBtnStatus(listSelect,btnSwitch7280_1Light);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount(testRslt, btnSwitch7280_1Light, false, logFileName, "", "异常：" + ex.Message);
                Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, "操作7280(1)灯异常：" + ex.Message);
            }
        }
        #endregion

        #region 开关（2）灯
        /// <summary>
        /// Same as the light 1 handler, for light "2".
        /// </summary>
        private void btnSwitch7280_2Light_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_7A_1_0.SwitchBtn(listSelect, btnSwitch7280_2Light))
                {
                    return;
                }
                TurnOnOffLight(btnSwitch7280_2Light, "2");
                ctucSDP_7A_1_0.JudgeCirTestingBtnStatus(listSelect, btnSwitch7280_2Light);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount(testRslt, btnSwitch7280_2Light, false, logFileName, "", "异常：" + ex.Message);
                Common.Common.UpdateMsgTxt(ucsmSDP_7A_1_0.lbMsg, "操作7280(2)灯异常：" + ex.Message);
            }
        }
        #endregion

        #endregion

        #region 获取结果类字典(property =>结果)按钮
        /// <summary>
        /// Shows every reflected entry of testRslt on its own line.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            string rslt = string.Empty;
            foreach (var item in ReflectCommon.GetClassProperties(testRslt))
            {
                rslt += item + "\r\n";
            }
            MessageBox.Show(rslt);
        }
        #endregion

        #region 连接串口后初始化过程
        /// <summary>
        /// Called from background threads, so all UI changes go through Dispatcher.Invoke. When the
        /// port is found, firstInit true keeps the function buttons disabled and false enables
        /// them. When it is not found, the port button returns to its open state and thePrinter.Msg
        /// is shown.
        /// </summary>
        public void AfterInitProcess(bool firstInit)
        {
            if (thePrinter.IsFindCOM)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：" + thePrinter.UsingCOM + "）");
                    if (firstInit)
                    {
                        Common.Common.switch_button_state(gridFunc, false);
                    }
                    else
                    {
                        Common.Common.switch_button_state(gridFunc, true);
                    }
                    // No loop is running after a (re)connect, so stop is disabled.
                    ctucSDP_7A_1_0.btnStopTest.IsEnabled = false;
                    ucbcocSDP_7A_1_0.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7A_1_0.btnSwitchCOM.Content = "关闭串口";
                    ucbcocSDP_7A_1_0.btnStartWork.IsEnabled = true;
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.Common.switch_button_state(gridFunc, false);
                    ucbcocSDP_7A_1_0.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7A_1_0.btnSwitchCOM.Content = "打开串口";
                }));
                MessageBox.Show(thePrinter.Msg);
            }
        }
        #endregion

        #region 打开串口过程
        /// <summary>
        /// 打开串口过程
        /// </summary>
        private void OpenCOM()
        {
            // Runs on the thread started by the port button. If no device object exists yet it is
            // created (and FindCOM is called when a port is recorded), then the UI is updated at
            // once. If one exists, FindCOM runs again and a waiting thread finishes the update.
            try
            {
                // 查找上次的串口
                string lastCOM = Common.Common.GetLastCom(LastComPath);
                if (null == thePrinter)
                {
                    if (!string.IsNullOrEmpty(lastCOM))
                    {
                        thePrinter = new SDP_7A_1_0Class(lastCOM);
                        thePrinter.FindCOM(lastCOM);
                    }
                    else
                    {
                        thePrinter = new SDP_7A_1_0Class();
                    }
                    AfterInitProcess(false);
                }
                else
                {
                    // A separate thread polls IsStartMultiApp every 10 ms and calls
                    // AfterInitProcess(false) once it turns false.
                    thePrinter.FindCOM(lastCOM);
                    Thread patientWaitForStartDone = new Thread(() =>
                    {
                        while (thePrinter.IsStartMultiApp)
                        {
                            Thread.Sleep(10);
                        }
                        AfterInitProcess(false);
                    });
                    patientWaitForStartDone.IsBackground = true;
                    patientWaitForStartDone.Start();
                }
            }
            catch (Exception ex)
            {
                // On failure the port button is re-enabled in its open state, the record file is
                // deleted, and the error is logged and shown.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ucbcocSDP_7A_1_0.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7A_1_0.btnSwitchCOM.Content = "打开串口";
                }));
                Common.Common.DeleteComRecordFile(LastComPath, ex.Message);
                log.WriteLog(logFileName, "查找串口出错：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

    }
}
