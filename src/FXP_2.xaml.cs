/*
 * WPF code-behind for a serial-port test panel that runs single or repeated checks on an
 * FXP_2Class device. Window_Loaded starts Init on a background thread to find a port, trying the
 * last one recorded in a text file first, and hooks WndProc so that unplugging the port in use
 * closes it. The operator must enter a barcode before the panel's controls are enabled; the
 * barcode also names the log file. Each test button calls the device and adds its outcome to the
 * shared TestResult counters. The cycle-test control repeats the selected buttons and prints those
 * counters when stopped.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Threading;
using DaldaRelPrinter;
using DaldaRelPrinter.FXP_2;
using DaldaRelPrinter.Common;
using Common = DaldaRelPrinter.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Controls;

namespace testInterface
{
    /// <summary>
    /// FXP_2.xaml 的交互逻辑
    /// </summary>
    public partial class FXP_2
    {
        /// <summary>
        /// Created only on background threads (Init or OpenCOM) and read by UI handlers; null until
        /// one of them has run.
        /// </summary>
        private FXP_2Class thePrinter;

        /// <summary>
        /// Static, so the last barcode entered is shared by every instance of this window.
        /// </summary>
        private static string strBarCode = string.Empty;

        /// <summary>
        /// Replaced by a barcode-specific name once a barcode is accepted, so logs written before
        /// that go to this default file.
        /// </summary>
        private string logFileName = "FXP_2检测日志.log";
        /// <summary>
        /// 记录上次使用成功的串口的文件名称
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory
            + "FXP_2_LastUsingCom.txt";

        /// <summary>
        /// 窗口标题
        /// </summary>
        private string title= "FXP_2 测试工具 V1.6 ";

        /// <summary>
        /// Cleared by WndProc on the close-child message so that FXP_2_Closing skips its
        /// confirmation dialog.
        /// </summary>
        private bool closeSelf = true;

        /// <summary>
        /// 轮巡测试间隔（毫秒）
        /// </summary>
        public int interval = 3000;
        /// <summary>
        /// 选中要测试的按钮
        /// </summary>
        private List<Button> listSelect = new List<Button>();
        /// <summary>
        /// Replaced with a fresh instance at each cycle-test start, so counters from single clicks
        /// before then are discarded.
        /// </summary>
        private TestResult testRslt = new TestResult();


        /// <summary>
        /// Passed to AutoTestCommon.TestInterface as the target of each test round.
        /// </summary>
        public FXP_2 instance=null;
        /// <summary>
        /// Null until Init has built it, so select-all or unselect-all before then receives null.
        /// </summary>
        private List<Button> listAllBtns=null;
        /// <summary>
        /// 窗体句柄
        /// </summary>
        public IntPtr childHwnd;
        /// <summary>
        /// 窗体初始宽度
        /// </summary>
        public double childWidth;
        /// <summary>
        /// 窗体初始高度
        /// </summary>
        public double childHeight;

        /// <summary>
        /// 关闭子窗体
        /// </summary>
        private static int WM_CLOSE_CHILD = 0xAA;

        /// <summary>
        /// 打印机设备，发生改变后，会产生的消息
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219;
        /// <summary>
        /// 设备连上
        /// </summary>
        public const int DBT_DEVICEARRIVAL = 0x8000;
        /// <summary>
        /// 此设备已被移除
        /// </summary>
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;
        /// <summary>
        /// COM 或 LPT 端口
        /// </summary>
		public const uint DBT_DEVTYP_PORT = 0x00000003;

        /// <summary>
        /// 处理窗口消息
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Any exception is shown in the message area and swallowed, and the hook always
            // returns IntPtr.Zero without setting handled, so WPF still processes every message.
            try
            {
                // Only records the request here; the actual close and the port release happen in
                // FXP_2_Closing.
                if (msg == WM_CLOSE_CHILD)
                {//关闭子窗口的消息
                    closeSelf = false;
                }
                else if (msg == WM_DEVICE_CHANGE)
                {//监测到打印机状态发生改变消息
                    // Device arrival is not handled; reconnecting needs the open-port button.
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                    {//设备已经拔出                      
                        // lParam points to a DEV_BROADCAST_HDR whose device type tells which
                        // broadcast structure follows; only port broadcasts are inspected.
                        DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        if (hdr.dbch_devicetype != DBT_DEVTYP_PORT)
                            return IntPtr.Zero;
                        if (thePrinter == null)
                            return IntPtr.Zero;
                        // The port name follows the three 32-bit header fields, so it starts at
                        // lParam plus 12 bytes and is read as a UTF-16 string, e.g. "COM3".
                        string portName = Marshal.PtrToStringUni(new IntPtr(lParam.ToInt64() +
                            Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                        // Removal of any other port, such as a second adapter, is ignored.
                        if (portName != thePrinter.UsingCOM)
                            return IntPtr.Zero;
                        if (thePrinter.IsFindCOM)
                        {
                            // A running cycle is stopped first so its loop does not keep calling a
                            // closed port; the stop handler ignores its arguments, so nulls are
                            // accepted.
                            if (ctucFXP_2.isCircleTesting)
                            {
                                CtucFXP_2_StopCircleTestEvent(null, null);
                            }
                            Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, "串口设备被拔出，自动关闭串口！");
                            // Puts the panel into the same state as a manual close in
                            // UcbcocFXP_2_SwitchComEvent.
                            thePrinter.CloseCOM();
                            ucbcocFXP_2.btnSwitchCOM.Content = "打开串口";
                            Common.Common.switch_button_state(gbFunc, false);
                            ucbcocFXP_2.btnSwitchCOM.IsEnabled = true;
                            this.Caption = title;
                        }
                        else
                            Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, "串口设备被拔出！");

                    }
                }
            }
            catch (Exception exx)
            {
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, "WndProc处理函数异常：" + exx.Message);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public FXP_2()
        {
            // The close handler is attached here, but the window hook is added only in
            // Window_Loaded, because the HwndSource does not exist before then.
            InitializeComponent();
            this.Closing += new EventHandler<CancelEventArgs>(FXP_2_Closing);
            this.Caption = "自动寻找串口中...";
            // The whole panel stays disabled until a barcode is entered through
            // UcbcocFXP_2_InputBarCodeEvent.
            Common.Common.switch_button_state(gridFXP_2, false);
            // Records whichever window is in the foreground when the constructor runs.
            childHwnd = FXP_2.GetForegroundWindow();
            childWidth = this.Width;
            childHeight = this.Height;


            #region 轮巡测试用
            // These handlers link the cycle-test control to this window's button list, counters
            // and stop summary.
            ctucFXP_2.StartCircleTestEvent += CtucFXP_2_StartCircleTestEvent;
            ctucFXP_2.StopCircleTestEvent += CtucFXP_2_StopCircleTestEvent;
            ctucFXP_2.DoRealWorkEvent += CtucFXP_2_DoRealWorkEvent;
            ctucFXP_2.SelectAllEvent += CtucFXP_2_SelectAllEvent;
            ctucFXP_2.UnSelectAllEvent += CtucFXP_2_UnSelectAllEvent;
            #endregion

            #region 条码输入串口使用

            ucbcocFXP_2.InputBarCodeEvent += UcbcocFXP_2_InputBarCodeEvent;
            ucbcocFXP_2.SwitchComEvent += UcbcocFXP_2_SwitchComEvent;
            #endregion
        }

        #region 串口打开关闭
        private void UcbcocFXP_2_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            // The button caption acts as the state flag: a caption starting with "打开" means the
            // port is closed and the click should open it.
            if (ucbcocFXP_2.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                // The button is disabled while the background search runs, which stops repeated
                // clicks; OpenCOM or AfterInitProcess re-enables it.
                ucbcocFXP_2.btnSwitchCOM.IsEnabled = false;
                ucbcocFXP_2.btnSwitchCOM.Content = "正在打开串口";
                Common.Common.switch_button_state(gbFunc, false);
                Thread thread = new Thread(OpenCOM);
                thread.IsBackground = true;
                thread.Start();
            }
            else
            {
                // Closing runs on the UI thread and disables the function buttons until a port is
                // opened again.
                thePrinter.CloseCOM();
                ucbcocFXP_2.btnSwitchCOM.Content = "打开串口";
                Common.Common.switch_button_state(gbFunc, false);
                ucbcocFXP_2.btnSwitchCOM.IsEnabled = true;
                this.Caption = title;
            }
        }

        #endregion

        /// <summary>
        /// 输入条码事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UcbcocFXP_2_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            // Whitespace is trimmed, so a barcode of only spaces is rejected like an empty one.
            strBarCode = ucbcocFXP_2.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                Common.Common.switch_button_state(gridFXP_2, false);
            }
            else
            {
                Common.Common.switch_button_state(gridFXP_2, true);
                // Example: barcode "A123" gives the log file "FXP_2_条码A123检测日志.log".
                this.logFileName = "FXP_2_条码" + strBarCode + "检测日志.log";
            }
        }

        /// <summary>
        /// 取消全选要测试的按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucFXP_2_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            // listSelect is the list that DoRealWork passes to the cycle runner, so clearing it
            // leaves nothing to run.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }
        /// <summary>
        /// 全选要测试的按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucFXP_2_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }
        /// <summary>
        /// Called once per cycle round; interval is the value in milliseconds set by the start
        /// handler.
        /// </summary>
        private void CtucFXP_2_DoRealWorkEvent()
        {
            // instance is never assigned in this class; the main window sets it when it opens
            // this panel.
            AutoTestCommon.TestInterface<FXP_2>(listSelect, instance, interval);
        }

        private void CtucFXP_2_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // isStop is set before StopCircleTest so that the running loop can see the request.
            ctucFXP_2.isStop = true;
            ctucFXP_2.StopCircleTest();

            // Waiting happens off the UI thread because the cycle may still be inside a device
            // call; isRunning is polled every millisecond until the loop ends.
            Thread stopThread = new Thread(() =>
            {
                while (ctucFXP_2.isRunning)
                {
                    Thread.Sleep(1);
                }
                // Invoke marshals the summary work onto the UI thread and blocks this worker until
                // it finishes.
                Dispatcher.Invoke(new Action(() =>
                {
                    Common.Common.switch_button_state(gridFXP_2, true);
                    // A port closed meanwhile (device unplugged) keeps the function buttons disabled.
                    Common.Common.switch_button_state(gbFunc, thePrinter.IsFindCOM);
                    testRslt.testCount = ctucFXP_2.testCount;
                    testRslt.realTestCount = ctucFXP_2.realTestCount;
                    // The summary is built from the TestResult properties read through reflection,
                    // so any counter added to TestResult appears in it automatically.
                    string msg = ctucFXP_2.PrintTestResult(
                        ReflectCommon.GetClassProperties<TestResult>(testRslt));
                    log.WriteLog(logFileName, msg);
                    ctucFXP_2.btnStopTest.IsEnabled = false;
                    MessageBox.Show(msg);
                }));
            });
            stopThread.IsBackground = true;
            stopThread.Start();
        }

        private void CtucFXP_2_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // thePrinter is created only on a background thread (Init or OpenCOM), so before it
            // exists a cycle is refused like one without a port.
            if (thePrinter == null || !thePrinter.IsFindCOM)
            {
                MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                return;
            }
            if (listSelect.Count <= 0)
            {
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
                return;
            }
            // The combo box holds seconds, so a selected item of "5" gives an interval of 5000 ms;
            // a non-numeric item makes int.Parse throw.
            interval = int.Parse(ctucFXP_2.cbboxTestInterval.SelectedItem.ToString());
            interval = interval * 1000;
            // Counters restart at zero for each cycle, so the summary shown at stop covers only
            // that cycle.
            testRslt = new TestResult();
            // The panel stays disabled during the cycle and is re-enabled by the stop handler.
            Common.Common.switch_button_state(gridFXP_2, false);
            ctucFXP_2.StartCircleTest();
        }

        #region 关闭窗口确认
        private void FXP_2_Closing(object sender, CancelEventArgs e)
        {
            // When the close comes from the close-child message, the confirmation dialog is
            // skipped; the port is still closed and the hook removed.
            if (closeSelf)
            {
                MessageBoxResult mHintResult = MessageBox.Show("确定要关闭FXP_2测试工具?", "提示", MessageBoxButton.YesNo);
                if (mHintResult == MessageBoxResult.No)
                {
                    // Setting Cancel keeps the window open and leaves the port and hook untouched.
                    e.Cancel = true;
                    return;
                }
                else
                    Common.Common.FlushMemory();
            }
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }
            // A new delegate over the same method and target compares equal to the one added in
            // Window_Loaded, so RemoveHook removes that hook.
            HwndSource hs = PresentationSource.FromVisual(this) as HwndSource;
            hs.RemoveHook(new HwndSourceHook(WndProc));
        }
        #endregion

        #region 复位系统测试
        private void btnResetSystem_Click(object sender, RoutedEventArgs e)
        {
            string btnText = "";
            try
            {
                // The trailing "√" is removed so the caption can be used as a label in the error
                // message.
                btnText = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnResetSystem), "√");
                // When SwitchBtn returns true, it has consumed the click, and no device call or
                // count is made.
                if (ctucFXP_2.SwitchBtn(listSelect, btnResetSystem))
                    return;
                // The device call runs synchronously on the UI thread, and its boolean is passed
                // to CalculTestCount with "成功"/"失败" as the labels for true and false; the returned
                // text is what gets displayed.
                string rslt = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetSystem,
                    thePrinter.ResetSystem().TheBool, logFileName, "成功", "失败");
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, rslt + "\r\n");
                // Called after a successful call only; on an exception the catch shows the error
                // but does not update counters here.
                ctucFXP_2.JudgeCirTestingBtnStatus(listSelect, btnResetSystem);

            }
            catch (Exception exx)
            {
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, btnText + "操作异常：" + exx.Message);
            }
        }
        #endregion

        #region 更新窗口标题
        private void UpdateWindowTitle(string msg)
        {
            // Lets background threads set the caption; when called on the UI thread, Invoke runs
            // the action immediately.
            Dispatcher.Invoke(new Action(() =>
            {
                this.Caption = msg;
            }));
        }
        #endregion

        #region 初始化控件
        private void Init()
        {
            try
            {
                // The port recorded by AfterInitProcess is tried first; if no device answers
                // there, the parameterless constructor is used instead.
                string LastCom = Common.Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(LastCom))
                {
                    thePrinter = new FXP_2Class(LastCom);
                    if (!thePrinter.IsFindCOM)
                    {
                        thePrinter = null;
                        thePrinter = new FXP_2Class();
                    }
                }
                else
                    thePrinter = new FXP_2Class();

                // The flag true keeps the function group disabled, because the panel still waits
                // for a barcode.
                AfterInitProcess(true);
                
                // Built after the port search, so select-all has no buttons to act on until Init
                // reaches this point.
                this.listAllBtns = new List<Button>
                {
                    btnResetSystem,
                    btnWastedInkInfo,
                    btnPaperInfo,
                    btnInkInfo,
                    btnSwitchLed1,
                    btnSwitchLed2,
                    btnSwitchLed3,btnIsSomeoneStandFront
                };
                #region 全选
                // Applies the select-all checkbox's state at startup so the selection matches it.
                if (AutoTestCommon.GetCheckBoxValue(ctucFXP_2.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Runs on the background thread, so UI changes go through the dispatcher; the
                // record file is then removed so the next start does not retry a failing port.
                Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.Common.switch_button_state(gridFXP_2, false);
                    ucbcocFXP_2.btnSwitchCOM.IsEnabled = true;
                    ucbcocFXP_2.btnSwitchCOM.Content = "打开串口";
                }));
                MessageBox.Show("初始化异常：" + ex.Message);
                Common.Common.DeleteComRecordFile(LastComPath, ex.Message);
            }
        }
        #endregion
        #region 窗口加载
        /// <summary>
        /// Win32 call returning the handle of the current foreground window.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The port search runs on a background thread so the window is not frozen while ports
            // are probed.
            Thread thread = new Thread(Init);
            thread.IsBackground = true;
            thread.Start();
            // The source only exists once the window is loaded; the hook delivers WM_DEVICECHANGE
            // to WndProc.
            HwndSource hs = PresentationSource.FromVisual(this) as HwndSource;
            hs.AddHook(new HwndSourceHook(WndProc));
        }
        #endregion

        #region 获取纸盒信息
        private void btnPaperInfo_Click(object sender, RoutedEventArgs e)
        {
            // Here the selection toggle is checked before anything else, so a consumed click
            // leaves btnText unset.
            if (ctucFXP_2.SwitchBtn(listSelect, btnPaperInfo))
                return;
            string textRslt = string.Empty;
            string btnText = string.Empty;
            try
            {
                btnText = Common.Common.GetBtnText(btnPaperInfo);
                btnText = AutoTestCommon.RemoveLastChar(btnText, "√");
                // Counters are addressed by the button caption plus a suffix, which corresponds to
                // the Description texts on TestResult; the attempt is counted before the device
                // call, so a throw records one attempt and one failure.
                ReflectCommon.AddClassFieldValue<TestResult>(testRslt, btnText + "测试次数", 1);
                var infos = thePrinter.GetPaperInfo();
                foreach (var pbInfo in infos)
                {
                    // One line per box; for example, box 1 with paper gives "纸盒1:有纸".
                    textRslt += string.Format("纸盒{0}:{1}\r\n", pbInfo.BoxNumber, pbInfo.HasPaper ? "有纸" : "无纸");
                }
                ReflectCommon.AddClassFieldValue<TestResult>(testRslt, btnText + "测试成功次数", 1);
                log.WriteLog(logFileName, textRslt);
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, textRslt + "\r\n");
                ctucFXP_2.JudgeCirTestingBtnStatus(listSelect, btnPaperInfo);
            }
            catch (Exception exx)
            {
                ReflectCommon.AddClassFieldValue<TestResult>(testRslt, btnText + "测试失败次数", 1);
                log.WriteLog(logFileName, btnText + "异常：" + exx.Message);
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, btnText + "异常：" + exx.Message + "\r\n");
            }
        }
        #endregion
        #region 获取墨盒信息
        private void btnInkInfo_Click(object sender, RoutedEventArgs e)
        {
            if (ctucFXP_2.SwitchBtn(listSelect, btnInkInfo))
                return;
            string textRslt = string.Empty;
            string btnText = string.Empty;
            try
            {
                btnText = Common.Common.GetBtnText(btnInkInfo);
                btnText = AutoTestCommon.RemoveLastChar(btnText, "√");
                // Same counting as the paper check: attempt first, success after the loop, failure
                // in the catch.
                ReflectCommon.AddClassFieldValue<TestResult>(testRslt, btnText + "测试次数", 1);
                var infos = thePrinter.GetInkInfo();
                foreach (var inkInfo in infos)
                {
                    // For example, box 2 without ink gives "墨盒2:无墨".
                    textRslt += string.Format("墨盒{0}:{1}\r\n", inkInfo.BoxNumber, inkInfo.HasInk ? "有墨" : "无墨");
                }
                ReflectCommon.AddClassFieldValue<TestResult>(testRslt, btnText + "测试成功次数", 1);
                log.WriteLog(logFileName, textRslt + "\r\n");
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, textRslt);
                ctucFXP_2.JudgeCirTestingBtnStatus(listSelect, btnInkInfo);
            }
            catch (Exception exx)
            {
                ReflectCommon.AddClassFieldValue<TestResult>(testRslt, btnText + "测试失败次数", 1);
                log.WriteLog(logFileName, btnText + "异常：" + exx.Message);
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, btnText + "异常：" + exx.Message + "\r\n");
            }
        }
        #endregion
        #region 废墨信息
        private void btnWastedInkInfo_Click(object sender, RoutedEventArgs e)
        {
            string btnText = "";
            try
            {
                btnText = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnWastedInkInfo), "√");
                if (ctucFXP_2.SwitchBtn(listSelect, btnWastedInkInfo))
                    return;
                // The labels "满"/"未满" describe the returned boolean (waste ink full or not) rather
                // than pass or fail.
                string rslt = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnWastedInkInfo,
                    thePrinter.IsWasteInkFull().TheBool, logFileName,"满","未满");
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, rslt + "\r\n");
                ctucFXP_2.JudgeCirTestingBtnStatus(listSelect, btnWastedInkInfo);
            }
            catch (Exception exx)
            {
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, btnText + "操作异常：" + exx.Message);
            }
        }
        #endregion

        #region 测试结果统计
        /// <summary>
        /// Counters for one test session, reset at each cycle start and read through reflection for
        /// the summary; each Description is the label printed in that summary. Each device test has
        /// a total, success and failure counter, and testCount and realTestCount are copied from
        /// the cycle control when it stops.
        /// </summary>
        public class TestResult
        {
            /// <summary>
            /// 设定测试轮数
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            /// <summary>
            /// 实际测试轮数
            /// </summary>
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }
            /// <summary>
            /// 复位系统测试次数
            /// </summary>
            [Description("复位系统测试次数")]
            public int ResetSystemCount { get; set; }
            /// <summary>
            /// 复位系统测试成功次数
            /// </summary>
            [Description("复位系统测试成功次数")]
            public int ResetSystemSuccessCount { get; set; }
            /// <summary>
            /// 复位系统测试失败次数
            /// </summary>
            [Description("复位系统测试失败次数")]
            public int ResetSystemFailCount { get; set; }
            /// <summary>
            /// 废墨信息测试次数
            /// </summary>
            [Description("废墨信息测试次数")]
            public int WastedInkInfoCount { get; set; }
            /// <summary>
            /// 废墨信息测试成功次数
            /// </summary>
            [Description("废墨信息测试成功次数")]
            public int WastedInkInfoSuccessCount { get; set; }
            /// <summary>
            /// 废墨信息测试失败次数
            /// </summary>
            [Description("废墨信息测试失败次数")]
            public int WastedInkInfoFailCount { get; set; }
            /// <summary>
            /// 纸张信息测试次数
            /// </summary>
            [Description("纸张信息测试次数")]
            public int PaperInfoCount { get; set; }
            /// <summary>
            /// 纸张信息测试成功次数
            /// </summary>
            [Description("纸张信息测试成功次数")]
            public int PaperInfoSuccessCount { get; set; }
            /// <summary>
            /// 纸张信息测试失败次数
            /// </summary>
            [Description("纸张信息测试失败次数")]
            public int PaperInfoFailCount { get; set; }
            /// <summary>
            /// 墨盒信息测试次数
            /// </summary>
            [Description("墨水信息测试次数")]
            public int InkInfoCount { get; set; }
            /// <summary>
            /// 墨盒信息测试成功次数
            /// </summary>
            [Description("墨水信息测试成功次数")]
            public int InkInfoSuccessCount { get; set; }
            /// <summary>
            /// 墨盒信息测试失败次数
            /// </summary>
            [Description("墨水信息测试失败次数")]
            public int InkInfoFailCount { get; set; }
            /// <summary>
            /// led1灯测试次数
            /// </summary>
            [Description("led1灯测试次数")]
            public int SwitchLed1Count { get; set; }
            /// <summary>
            /// led1灯测试成功次数
            /// </summary>
            [Description("led1灯测试成功次数")]
            public int SwitchLed1SuccessCount { get; set; }
            /// <summary>
            /// led1灯测试失败次数
            /// </summary>
            [Description("led1灯测试失败次数")]
            public int SwitchLed1FailCount { get; set; }
            /// <summary>
            /// led2灯测试次数
            /// </summary>
            [Description("led2灯测试次数")]
            public int SwitchLed2Count { get; set; }
            /// <summary>
            /// led2灯测试成功次数
            /// </summary>
            [Description("led2灯测试成功次数")]
            public int SwitchLed2SuccessCount { get; set; }
            /// <summary>
            /// led2灯测试失败次数
            /// </summary>
            [Description("led2灯测试失败次数")]
            public int SwitchLed2FailCount { get; set; }
            /// <summary>
            /// led3灯测试次数
            /// </summary>
            [Description("led3灯测试次数")]
            public int SwitchLed3Count { get; set; }
            /// <summary>
            /// led3灯测试成功次数
            /// </summary>
            [Description("led3灯测试成功次数")]
            public int SwitchLed3SuccessCount { get; set; }
            /// <summary>
            /// led3灯测试失败次数
            /// </summary>
            [Description("led3灯测试失败次数")]
            public int SwitchLed3FailCount { get; set; }

            /// <summary>
            /// 人体感应测试次数
            /// </summary>
            [Description("人体感应测试次数")]
            public int IsSomeoneStandFrontCount { get; set; }
            /// <summary>
            /// 人体感应测试成功次数
            /// </summary>
            [Description("人体感应测试成功次数")]
            public int IsSomeoneStandFrontSuccessCount { get; set; }
            /// <summary>
            /// 人体感应测试失败次数
            /// </summary>
            [Description("人体感应测试失败次数")]
            public int IsSomeoneStandFrontFailCount { get; set; }
        }
        #endregion

        #region 设备广播结构
        /// <summary>
        /// Mirrors the Win32 broadcast header: three 32-bit fields, 12 bytes, read from lParam in
        /// WndProc.
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        /// <summary>
        /// Holds the fixed part of the port broadcast; it is used only for its size, which gives
        /// the offset of the port name.
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }
        #endregion

        #region 打开/关闭LED灯
        /// <summary>
        /// The first character of the caption chooses the action, and the caption is flipped after
        /// the call, e.g. "开灯1" becomes "关灯1"; if the device call throws, the caption is left
        /// unchanged and the exception reaches LightOperate.
        /// </summary>
        private void TurnOnOffLight(Button btn, string  lightNumber)
        {
            string btnText = string.Empty;
            string textRslt = string.Empty;

            btnText = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btn), "√");
            if (btnText.StartsWith("开"))
            {
                // In both branches the IsLight value is passed as the boolean that decides the
                // counted result.
                textRslt = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn,
                    thePrinter.TurnOnLight(lightNumber).IsLight, logFileName, "成功", "失败");
                // The rewritten caption no longer carries the "√" removed above.
                Common.Common.SetBtnText(btn, "关" + btnText.Substring(1));
            }
            else
            {
                textRslt = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn,
                    thePrinter.TurnOffLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.Common.SetBtnText(btn, "开" + btnText.Substring(1));
            }
            Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, textRslt + "\r\n");
        }
        #endregion

        #region 开启/关闭LED灯1

        /// <summary>
        /// 开启/关闭LED灯1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchLed1_Click(object sender, RoutedEventArgs e)
        {
            // All three LED buttons go through LightOperate, and only the button and light number
            // differ.
            LightOperate(btnSwitchLed1,"1");
        }

        /// <summary>
        /// 灯操作
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="lightNumber"></param>
        private void LightOperate(Button btn, string lightNumber)
        {
            string btnText = "";
            try
            {
                btnText = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btn), "√");
                // Same handling as the other test buttons: a click consumed by SwitchBtn returns
                // without calling the device.
                if (ctucFXP_2.SwitchBtn(listSelect, btn))
                    return;
                TurnOnOffLight(btn,lightNumber);
                ctucFXP_2.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception exx)
            {
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, btnText + "操作异常：" + exx.Message);
            }
        }
        #endregion
        #region 开启/关闭LED灯2

        /// <summary>
        /// 开启/关闭LED灯2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchLed2_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchLed2, "2");
        }
        #endregion
        #region 开启/关闭LED灯3

        /// <summary>
        /// 开启/关闭LED灯3
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchLed3_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchLed3, "3");
        }
        #endregion

        #region 让无人感应装置判断是否有人在正面
        private void btnIsSomeoneStandFront_Click(object sender, RoutedEventArgs e)
        {
            string btnText = "";
            try
            {
                btnText = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnIsSomeoneStandFront), "√");
                if (ctucFXP_2.SwitchBtn(listSelect, btnIsSomeoneStandFront))
                    return;
                // The labels "有人"/"无人" report the presence reading instead of pass or fail.
                string rslt = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnIsSomeoneStandFront,
                    thePrinter.IsSomeoneStandFront().TheBool, logFileName,"有人","无人");
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, rslt + "\r\n");
                ctucFXP_2.JudgeCirTestingBtnStatus(listSelect, btnIsSomeoneStandFront);
            }
            catch (Exception exx)
            {
                Common.Common.UpdateMsgTxt(ucsmFXP_2.lbMsg, btnText + "操作异常：" + exx.Message);
            }
        }        
        #endregion

        #region 初始化后处理窗口控件
        /// <summary>
        /// Called from background threads, so all control changes go through the dispatcher. Init
        /// passes true, which keeps the function group disabled until a barcode is entered; OpenCOM
        /// passes false, which enables it once a port is found.
        /// </summary>
        public void AfterInitProcess(bool firstInit)
        {
            if (thePrinter.IsFindCOM)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：" + thePrinter.UsingCOM + "）");
                    if(firstInit)
                        Common.Common.switch_button_state(gbFunc, false);
                    else
                        Common.Common.switch_button_state(gbFunc, true);
                    // A freshly opened port leaves no cycle running, so the stop button starts
                    // disabled.
                    ctucFXP_2.btnStopTest.IsEnabled = false;
                    ucbcocFXP_2.btnStartWork.IsEnabled = true;
                    ucbcocFXP_2.btnSwitchCOM.IsEnabled = true;
                    ucbcocFXP_2.btnSwitchCOM.Content = "关闭串口";
                }));
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {                    
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.Common.switch_button_state(gbFunc, false);
                    ucbcocFXP_2.btnStartWork.IsEnabled = true;
                    ucbcocFXP_2.btnSwitchCOM.IsEnabled = true;
                    ucbcocFXP_2.btnSwitchCOM.Content = "打开串口";
                }));
                // Shown from the calling background thread, with the device object's message
                // explaining why no port was found.
                MessageBox.Show(thePrinter.Msg);
            }
            // Written in both branches, so the next Init or OpenCOM starts from whatever UsingCOM
            // holds now.
            System.IO.File.WriteAllText(LastComPath, thePrinter.UsingCOM);
        }
        #endregion

        #region 打开端口
        private void OpenCOM()
        {
            try
            {
                // Read before the branch because both paths need it: a new object starts from it,
                // while an existing one searches again through FindCOM.
                string LastCom = Common.Common.GetLastCom(LastComPath);
                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(LastCom))
                    {
                        thePrinter = new FXP_2Class(LastCom);
                        if (!thePrinter.IsFindCOM)
                        {
                            thePrinter = null;
                            thePrinter = new FXP_2Class();
                        }
                    }
                    else
                        thePrinter = new FXP_2Class();
                }
                else
                    thePrinter.FindCOM(LastCom);
                // False enables the function buttons once a port is found, undoing the disabling
                // done by the switch handler.
                AfterInitProcess(false);
            }
            catch (Exception exx)
            {
                // Only the open button is restored here; the function group stays disabled from
                // the switch handler.
                Dispatcher.Invoke(new Action(() =>
                {
                    ucbcocFXP_2.btnSwitchCOM.IsEnabled = true;
                    ucbcocFXP_2.btnSwitchCOM.Content = "打开串口";
                }));
                // The record is removed so that the next attempt does not start from a port that
                // just failed, and the error is logged and shown.
                Common.Common.DeleteComRecordFile(LastComPath, exx.Message);
                log.WriteLog(logFileName, "查找串口出错：" + exx.Message);
                MessageBox.Show(exx.Message);
            }
        }
        #endregion
    }
}
