/*
 * Drives a WPF child window that tests a serial-port printer device. It finds and opens the port
 * on a background thread, runs single functions (initialise, paper and ink queries, lamp
 * switching) or a repeated cycle test of selected buttons, and counts attempts, successes and
 * failures per function. Window_Loaded starts Init off the UI thread and hooks WndProc; Init and
 * OpenCOM create or re-search thePrinter, then hand over to AfterInitProcess, which updates the UI
 * through the Dispatcher and saves the port name for the next start. After the first search the
 * function buttons stay disabled until a bar code is entered, and that bar code also names the log
 * file. The cycle-test control calls back through its Start, DoRealWork and Stop events, and the
 * stop handler prints and logs the counts gathered in testRslt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using System.Windows.Interop;

using JuDingPrinter;
using JuDingPrinter.SDP_8B;
using JuDingPrinter.Common;

namespace testInterface
{
    /// <summary>
    /// SDP_8B_2.xaml 的交互逻辑
    /// </summary>
    public partial class SDP_8B_2 : Xceed.Wpf.Toolkit.ChildWindow
    {
        /// <summary>
        /// Called once in the constructor to record whichever window is in the foreground at that
        /// moment as childHwnd.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Static, so it is shared by every instance of this window; set only by
        /// UcbcocSDP_8B_2_InputBarCodeEvent.
        /// </summary>
        static string strBarCode = string.Empty;//条码信息

        /// <summary>
        /// Stays null until Init or OpenCOM finishes on a background thread, so handlers that run
        /// earlier must not assume it exists; WndProc and the Closing handler check for null.
        /// </summary>
        SDP_8B_2_Class thePrinter = null;

        /// <summary>
        /// Replaced once a bar code is entered, so results for one unit go to their own log; before
        /// that, everything is logged under this default name.
        /// </summary>
        string logFileName = "SDP_8B_2检测日志.log";
        /// <summary>
        /// Holds the last port that AfterInitProcess found. Init and OpenCOM read it to try that
        /// port first, and their failure paths delete it through Common.DeleteComRecordFile.
        /// </summary>
        string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_8B_2_LastUsingCom.txt";

        /// <summary>
        /// Hook on this window's HwndSource, added in Window_Loaded and removed in
        /// SDP_8B_2_Closing. It never sets handled, so messages still reach the default processing,
        /// and it always returns IntPtr.Zero.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                if (msg == WM_CLOSE_CHILD)
                {
                    // Clearing this makes SDP_8B_2_Closing skip its confirmation prompt and
                    // Common.FlushMemory, so the window can be closed from outside without asking
                    // the user.
                    closeSelf = false;
                }

                if (msg == WM_DEVICE_CHANGE)
                {
                    // Only complete removals are handled; arrival notifications are not acted on
                    // here.
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                    {
                        // The broadcast header is read first because only port-type notifications
                        // carry a port name after the fixed fields.
                        DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(
                                            lParam, typeof(DEV_BROADCAST_HDR));
                        if (hdr.dbch_devicetype != DBT_DEVTYP_PORT)
                        {
                            return IntPtr.Zero;
                        }
                        if (thePrinter == null)
                        {
                            return IntPtr.Zero;
                        }
                        // The port name starts right after the three uint fields of
                        // DEV_BROADCAST_PORT_Fixed: 3 × 4 = 12 bytes past lParam. It is read as a
                        // Unicode string, for example "COM3".
                        string com = Marshal.PtrToStringUni(
                            (IntPtr)(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                        // Unplugging any other serial device is ignored; only the port this window
                        // is using matters.
                        if (com!=thePrinter.UsingCOM)
                        {
                            return IntPtr.Zero;
                        }
                        // If the port is still open, a running cycle test is stopped first (its
                        // stop handler prints the results). Then the port is closed and the UI is
                        // put back into the 'open port' state that the manual close path in
                        // UcbcocSDP_8B_2_SwitchComEvent also uses.
                        if (thePrinter.IsFindCOM)
                        {
                            if (ctucSDP_8B_2.isCircleTesting)
                            {
                                CtucSDP_8B_2_StopCircleTestEvent(null, null);
                            }
                            Common.UpdateMsgTxt(ucsmSDP_8B_2.lbMsg, "串口设备被拔出，自动关闭串口！");
                            thePrinter.CloseCOM();
                            ucbcocSDP_8B_2.btnSwitchCOM.Content = "打开串口";
                            Common.switch_button_state(gbFunc, false);
                            ucbcocSDP_8B_2.btnSwitchCOM.IsEnabled = true;
                            this.Caption = title;
                        }
                        else
                        {
                            Common.UpdateMsgTxt(ucsmSDP_8B_2.lbMsg, "串口设备被拔出！");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception here is reported in the message label rather than thrown, so the
                // window procedure always returns.
                Common.UpdateMsgTxt(ucsmSDP_8B_2.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }
            return IntPtr.Zero;
        }

        private static int WM_CLOSE_CHILD = 0xAA;
        private string title = "SDP_8B_2测试工具 V1.1 ";//窗口标题
        private bool closeSelf = true;//为TRUE表示确认是用户要自己关闭测试窗口
        /// <summary>
        /// Milliseconds between cycle-test rounds, handed to AutoTestCommon.TestInterface.
        /// CtucSDP_8B_2_StartCircleTestEvent overwrites it with the chosen seconds × 1000, so a
        /// selection of "5" gives 5000.
        /// </summary>
        public int interval = 3000;//间隔时间

        public const int WM_DEVICE_CHANGE = 0x0219;//该消息由PC机上的硬件接入或拔出时发出，也属于一个消息类型
        public const int DBT_DEVICEARRIVAL = 0x8000;//参数，检测到有新设备接入
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;//参数，检测到有设备移除，设备已经被完全移除
        public const uint DBT_DEVTYP_PORT = 0x00000003;//检测到的具体硬件设备类型，这里是串口类型
        /// <summary>
        /// Set from GetForegroundWindow in the constructor, together with the initial width and
        /// height below.
        /// </summary>
        public IntPtr childHwnd;//子窗口句柄
        public double childWidth;//子窗口宽度
        public double childHeight;//子窗口高度

        /// <summary>
        /// Buttons chosen for the cycle test. It is changed through ctucSDP_8B_2.SwitchBtn and
        /// AutoTestCommon.SwitchAllBtnStatus and read by TestInterface and the start handler, which
        /// refuses an empty list.
        /// </summary>
        List<Button> listSelect = new List<Button>();//用于存放选择的按钮
        /// <summary>
        /// Replaced with a fresh object at each cycle-test start, so counts cover one run. Single
        /// clicks outside a run add to whichever object is current.
        /// </summary>
        TestResult testRslt = new TestResult();//轮询测试结果

        /// <summary>
        /// Passed as is to AutoTestCommon.TestInterface on each cycle round.
        /// </summary>
        public SDP_8B_2 instance = null;

        /// <summary>
        /// Null until Init builds it on the background thread. It holds the nine function buttons
        /// that are enabled or disabled together.
        /// </summary>
        List<Button> listAllBtns = null;

        /// <summary>
        /// Mirrors the common header of a device-change broadcast; WndProc reads only
        /// dbch_devicetype from it.
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        /// <summary>
        /// Only its size is used: it marks where the variable-length port name begins in a port
        /// broadcast.
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }

        /// <summary>
        /// Counter set for one test run: an attempt, success and failure count per function, plus
        /// the planned and actual round counts copied from the cycle-test control at stop.
        /// CtucSDP_8B_2_StopCircleTestEvent passes it through ReflectCommon.GetClassProperties to
        /// build the result text, and AutoTestCommon.CalculTestCount updates it per button.
        /// </summary>
        public class TestResult
        {

            //基础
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
            /// 设备初始化测试次数
            /// </summary>
            [Description("设备初始化测试次数")]
            public int InitCount { get; set; }
            /// <summary>
            /// 设备初始化测试成功次数
            /// </summary>

            [Description("设备初始化测试成功次数")]
            public int InitSuccessCount { get; set; }
            /// <summary>
            /// 设备初始化测试失败次数
            /// </summary>
            [Description("设备初始化测试失败次数")]
            public int InitFailCount { get; set; }

            /// <summary>
            /// 查询纸张测试次数
            /// </summary>
            [Description("查询纸张测试次数")]
            public int GetPaperCount { get; set; }
            /// <summary>
            /// 查询纸张测试成功次数
            /// </summary>

            [Description("查询纸张测试成功次数")]
            public int GetPaperSuccessCount { get; set; }
            /// <summary>
            /// 查询纸张测试失败次数
            /// </summary>
            [Description("查询纸张测试失败次数")]
            public int GetPaperFailCount { get; set; }

            /// <summary>
            /// 查询墨水测试次数
            /// </summary>
            [Description("查询墨水测试次数")]
            public int InkCount { get; set; }
            /// <summary>
            /// 查询墨水测试成功次数
            /// </summary>

            [Description("查询墨水测试成功次数")]
            public int InkSuccessCount { get; set; }
            /// <summary>
            /// 查询墨水测试失败次数
            /// </summary>
            [Description("查询墨水测试失败次数")]
            public int InkFailCount { get; set; }

            /// <summary>
            /// 导光板灯测试次数
            /// </summary>
            [Description("导光板灯测试次数")]
            public int SwitchLight1Count { get; set; }
            /// <summary>
            /// 导光板灯测试成功次数
            /// </summary>

            [Description("导光板灯测试成功次数")]
            public int SwitchLight1SuccessCount { get; set; }
            /// <summary>
            /// 导光板灯测试失败次数
            /// </summary>
            [Description("导光板灯测试失败次数")]
            public int SwitchLight1FailCount { get; set; }


            /// <summary>
            /// 7280(1)灯测试次数
            /// </summary>
            [Description("7280(1)灯测试次数")]
            public int SwitchLight2Count { get; set; }
            /// <summary>
            /// 7280(1)灯测试成功次数
            /// </summary>

            [Description("7280(1)灯测试成功次数")]
            public int SwitchLight2SuccessCount { get; set; }
            /// <summary>
            /// 7280(1)灯测试失败次数
            /// </summary>
            [Description("7280(1)灯测试失败次数")]
            public int SwitchLight2FailCount { get; set; }

            /// <summary>
            /// 7280(2)灯测试次数
            /// </summary>
            [Description("7280(2)灯测试次数")]
            public int SwitchLight3Count { get; set; }
            /// <summary>
            /// 7280(2)灯测试成功次数
            /// </summary>

            [Description("7280(2)灯测试成功次数")]
            public int SwitchLight3SuccessCount { get; set; }
            /// <summary>
            /// 7280(2)灯测试失败次数
            /// </summary>
            [Description("7280(2)灯测试失败次数")]
            public int SwitchLight3FailCount { get; set; }

            /// <summary>
            /// 451-UV灯测试次数
            /// </summary>
            [Description("451-UV灯测试次数")]
            public int SwitchLight4Count { get; set; }
            /// <summary>
            /// 451-UV灯测试成功次数
            /// </summary>

            [Description("451-UV灯测试成功次数")]
            public int SwitchLight4SuccessCount { get; set; }
            /// <summary>
            /// 451-UV灯测试失败次数
            /// </summary>
            [Description("451-UV灯测试失败次数")]
            public int SwitchLight4FailCount { get; set; }

            /// <summary>
            /// 身份证指示灯测试次数
            /// </summary>
            [Description("身份证指示灯测试次数")]
            public int SwitchLight7Count { get; set; }
            /// <summary>
            /// 身份证指示灯测试成功次数
            /// </summary>

            [Description("身份证指示灯测试成功次数")]
            public int SwitchLight7SuccessCount { get; set; }
            /// <summary>
            /// 身份证指示灯测试失败次数
            /// </summary>
            [Description("身份证指示灯测试失败次数")]
            public int SwitchLight7FailCount { get; set; }


            /// <summary>
            /// 451纸盒灯测试次数
            /// </summary>
            [Description("451纸盒灯测试次数")]
            public int Switch451PaperBoxLightCount { get; set; }
            /// <summary>
            /// 451纸盒灯测试成功次数
            /// </summary>

            [Description("451纸盒灯测试成功次数")]
            public int Switch451PaperBoxLightSuccessCount { get; set; }
            /// <summary>
            /// 451纸盒灯测试失败次数
            /// </summary>
            [Description("451纸盒灯测试失败次数")]
            public int Switch451PaperBoxLightFailCount { get; set; }


            /// <summary>
            /// 05号灯测试次数
            /// </summary>
            [Description("05号灯测试次数")]
            public int SwitchLight5Count { get; set; }
            /// <summary>
            /// 05号灯测试成功次数
            /// </summary>

            [Description("05号灯测试成功次数")]
            public int SwitchLight5SuccessCount { get; set; }
            /// <summary>
            /// 05号灯测试失败次数
            /// </summary>
            [Description("05号灯测试失败次数")]
            public int SwitchLight5FailCount { get; set; }

            /// <summary>
            /// 08号灯测试次数
            /// </summary>
            [Description("08号灯测试次数")]
            public int SwitchLight8Count { get; set; }
            /// <summary>
            /// 08号灯测试成功次数
            /// </summary>

            [Description("08号灯测试成功次数")]
            public int SwitchLight8SuccessCount { get; set; }
            /// <summary>
            /// 08号灯测试失败次数
            /// </summary>
            [Description("08号灯测试失败次数")]
            public int SwitchLight8FailCount { get; set; }

            /// <summary>
            /// 09号灯测试次数
            /// </summary>
            [Description("09号灯测试次数")]
            public int SwitchLight9Count { get; set; }
            /// <summary>
            /// 09号灯测试成功次数
            /// </summary>

            [Description("09号灯测试成功次数")]
            public int SwitchLight9SuccessCount { get; set; }
            /// <summary>
            /// 09号灯测试失败次数
            /// </summary>
            [Description("09号灯测试失败次数")]
            public int SwitchLight9FailCount { get; set; }

            /// <summary>
            /// 10号灯测试次数
            /// </summary>
            [Description("10号灯测试次数")]
            public int SwitchLight10Count { get; set; }
            /// <summary>
            /// 10号灯测试成功次数
            /// </summary>
            [Description("10号灯测试成功次数")]
            public int SwitchLight10SuccessCount { get; set; }
            /// <summary>
            /// 10号灯测试失败次数
            /// </summary>
            [Description("10号灯测试失败次数")]
            public int SwitchLight10FailCount { get; set; }


            /// <summary>
            /// 11号灯测试次数
            /// </summary>
            [Description("11号灯测试次数")]
            public int SwitchLight11Count { get; set; }
            /// <summary>
            /// 11号灯测试成功次数
            /// </summary>
            [Description("11号灯测试成功次数")]
            public int SwitchLight11SuccessCount { get; set; }
            /// <summary>
            /// 11号灯测试失败次数
            /// </summary>
            [Description("11号灯测试失败次数")]
            public int SwitchLight11FailCount { get; set; }

        }


        /// <summary>
        /// Only wires events and disables the function group here; the port search starts later in
        /// Window_Loaded, so the caption shows the searching text until AfterInitProcess replaces
        /// it.
        /// </summary>
        public SDP_8B_2()
        {

            InitializeComponent();
            this.Closing += this.SDP_8B_2_Closing;
            this.Caption = "正在自动查找串口...";

            Common.switch_button_state(gbFunc, false);

            childHwnd = GetForegroundWindow();
            childWidth = this.Width;
            childHeight = this.Height;
            // The cycle-test control owns the timing and calls back into this window for each
            // step.
            ctucSDP_8B_2.StartCircleTestEvent += CtucSDP_8B_2_StartCircleTestEvent;
            ctucSDP_8B_2.StopCircleTestEvent += CtucSDP_8B_2_StopCircleTestEvent;
            ctucSDP_8B_2.DoRealWorkEvent += CtucSDP_8B_2_DoRealWorkEvent;
            ctucSDP_8B_2.SelectAllEvent += CtucSDP_8B_2_SelectAllEvent;
            ctucSDP_8B_2.UnSelectAllEvent += CtucSDP_8B_2_UnSelectAllEvent;

            ucbcocSDP_8B_2.InputBarCodeEvent += UcbcocSDP_8B_2_InputBarCodeEvent;
            ucbcocSDP_8B_2.SwitchComEvent += UcbcocSDP_8B_2_SwitchComEvent;


        }

        /// <summary>
        /// Runs when the port button is clicked. Its label chooses the action: text starting with
        /// "打开" opens the port, any other text closes it.
        /// </summary>
        private void UcbcocSDP_8B_2_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            // Opening runs OpenCOM on a background thread, and the button is disabled until
            // AfterInitProcess or OpenCOM's error path enables it again, so the user cannot start
            // a second search.
            if (ucbcocSDP_8B_2.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                //开启线程处理初始化，不然容易造成软件假死状态
                ucbcocSDP_8B_2.btnSwitchCOM.IsEnabled = false;
                ucbcocSDP_8B_2.btnSwitchCOM.Content = "正在打开串口";
                Common.switch_button_state(gbFunc, false);
                Thread thrFindCOM = new Thread(new ThreadStart(OpenCOM));
                thrFindCOM.IsBackground = true;
                thrFindCOM.Start();
            }
            else
            {
                // Closing happens on the UI thread and leaves every function button disabled until
                // the port is opened again.
                thePrinter.CloseCOM();
                ucbcocSDP_8B_2.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(gbFunc, false);
                ucbcocSDP_8B_2.btnSwitchCOM.IsEnabled = true;
                this.Caption = title;
            }
        }

        /// <summary>
        /// Runs when a bar code is submitted. The text is trimmed, so input of only spaces counts
        /// as empty and disables all function buttons again.
        /// </summary>
        private void UcbcocSDP_8B_2_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            strBarCode = ucbcocSDP_8B_2.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                Common.switch_button_state(listAllBtns, false);
            }
            else
            {
                // A non-empty bar code enables the function buttons and the start-test, clean and
                // start-work buttons.
                Common.switch_button_state(listAllBtns, true);
                ctucSDP_8B_2.btnStartTest.IsEnabled = true;
                // Example: bar code "A123" gives the log file "SDP_8B_2_条码A123检测日志.log".
                logFileName = "SDP_8B_2_条码" + strBarCode + "检测日志.log";
                ucsmSDP_8B_2.btnClean.IsEnabled = true;
                ucbcocSDP_8B_2.btnStartWork.IsEnabled = true;
            }
        }

        /// <summary>
        /// Both select handlers hand the full button list and the selection list to the same
        /// helper; the bool chooses select or clear.
        /// </summary>
        private void CtucSDP_8B_2_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        private void CtucSDP_8B_2_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }

        /// <summary>
        /// Called by the cycle-test control for each round; it runs the selected buttons' tests
        /// with the current interval.
        /// </summary>
        private void CtucSDP_8B_2_DoRealWorkEvent()
        {
            AutoTestCommon.TestInterface(listSelect, instance, interval);
        }

        /// <summary>
        /// Also called from WndProc with null arguments when the device is unplugged during a run.
        /// </summary>
        private void CtucSDP_8B_2_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // The stop flag is set before StopCircleTest, so the running loop can see it.
            ctucSDP_8B_2.isStop = true;
            ctucSDP_8B_2.StopCircleTest();
            //开启线程是为了设置窗口的控件状态
            Thread thrEnableCtls = new Thread(() =>
            {
                // Waiting on a background thread keeps the UI responsive while the current round
                // finishes; the flag is polled every millisecond.
                while (ctucSDP_8B_2.isRunning)
                {
                    Thread.Sleep(1);
                }
                // Control updates and the message box must run on the UI thread, so the rest is
                // marshalled through the Dispatcher.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The tests are enabled again only while the port is still open.
                    if (thePrinter.IsFindCOM)
                    {
                        Common.switch_button_state(listAllBtns, true);
                    }
                    // The round counts live in the control, so they are copied into testRslt
                    // before formatting.
                    testRslt.testCount = ctucSDP_8B_2.testCount;
                    testRslt.realTestCount = ctucSDP_8B_2.realTestCount;

                    // The result text is built from testRslt's properties, written to the current
                    // log file and then shown to the user.
                    var rslt = ctucSDP_8B_2.PrintTestResult(ReflectCommon.GetClassProperties(testRslt));
                    JuDingPrinter.log.WriteLog(logFileName, rslt);
                    ctucSDP_8B_2.btnStopTest.IsEnabled = false;
                    MessageBox.Show(rslt);
                }));
            });
            thrEnableCtls.IsBackground = true;
            thrEnableCtls.Start();
        }

        /// <summary>
        /// Requires an open port and at least one selected button. Either check failing shows a
        /// message and starts nothing.
        /// </summary>
        private void CtucSDP_8B_2_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            if (!thePrinter.IsFindCOM)
            {
                MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                return;
            }
            if (listSelect.Count <= 0)
            {
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
                return;
            }
            // The combo box holds seconds; multiplying by 1000 gives the milliseconds used by
            // DoRealWork.
            interval = int.Parse(ctucSDP_8B_2.cbboxTestInterval.SelectedItem.ToString());
            interval = interval * 1000;
            // A fresh counter object ensures this run's summary does not include earlier clicks.
            testRslt = new TestResult();
            // Function buttons stay disabled during the run; the stop handler enables them again.
            Common.switch_button_state(listAllBtns, false);
            ctucSDP_8B_2.StartCircleTest();
        }

        /// <summary>
        /// With closeSelf true the user must confirm, and answering No cancels the close. With
        /// closeSelf false (set by WndProc) the window closes without asking.
        /// </summary>
        private void SDP_8B_2_Closing(object sender, CancelEventArgs e)
        {
            if (closeSelf)
            {
                MessageBoxResult result = MessageBox.Show("确定要关闭SDP_8B_2测试工具?", "提示", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                Common.FlushMemory();
            }
            // The port is released, so a panel opened after this one can open it again.
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }
            //去掉窗体事件监听
            HwndSource source = (HwndSource)HwndSource.FromVisual(this);
            // Removing the hook stops device-change messages from reaching this window after it
            // closes.
            source.RemoveHook(WndProc);
        }
        /// <summary>
        /// 设置所有灯的状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchLight_Click(object sender, RoutedEventArgs e)
        {
            // Generic lamp handler; it always switches lamp "1". A true return from SwitchBtn
            // means the click only changed the selection, so no device call is made.
            try
            {
                Button selectedBtn = ((Button)sender);
                string funName = Common.GetBtnText(selectedBtn);
                if (ctucSDP_8B_2.SwitchBtn(listSelect, selectedBtn))
                {
                    return;
                }

                TurnOnOffLight(selectedBtn, "1");

                ctucSDP_8B_2.JudgeCirTestingBtnStatus(listSelect, selectedBtn);
            }
            catch (Exception ex)
            {
                // On an exception the button's failure is still counted and the full exception
                // text is shown.
                AutoTestCommon.CalculTestCount(testRslt, (Button)sender, false, logFileName, "", "异常：" + ex.Message);
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// The button label carries the state. A leading "开" turns the lamp on and relabels the
        /// button "关…"; any other label turns it off and relabels it "开…". Example: "开导光板灯√" →
        /// funName "开导光板灯" → TurnOnLight, label "关导光板灯". The label flips whenever the call returns,
        /// and IsLight is what is counted as success in both directions. If the device call throws,
        /// the label stays unchanged and the caller counts a failure.
        /// </summary>
        private void TurnOnOffLight(Button btn,string lightNumber)
        {
            string funName = string.Empty;
            string rslt = string.Empty;
            funName = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btn), "√");
            if (funName.StartsWith("开"))
            {
                rslt = AutoTestCommon.CalculTestCount(testRslt, btn, thePrinter.TurnOnLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "关" + funName.Substring(1));
            }
            else
            {
                rslt = AutoTestCommon.CalculTestCount(testRslt, btn, thePrinter.TurnOffLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "开" + funName.Substring(1));
            }
            Common.UpdateMsgTxt(ucsmSDP_8B_2.lbMsg, rslt + "\r\n");
        }

        /// <summary>
        /// 设备初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInit_Click(object sender, RoutedEventArgs e)
        {
            // funName is taken before the try can fail, so the error message can name the
            // function.
            string funName = "";
            try
            {
                funName = Common.RemoveLastChar(Common.GetBtnText(btnInit), "√");
                if (ctucSDP_8B_2.SwitchBtn(listSelect, btnInit))
                {
                    return;
                }

                // Success is taken from the TheBool field of Init's result, and CalculTestCount
                // updates the counters for btnInit and builds the message text.
                String rslt = AutoTestCommon.CalculTestCount(testRslt, btnInit, thePrinter.Init().TheBool, logFileName, "成功", "失败");
                Common.UpdateMsgTxt(ucsmSDP_8B_2.lbMsg, rslt + "\r\n");

                ctucSDP_8B_2.JudgeCirTestingBtnStatus(listSelect, btnInit);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount(testRslt, btnInit, false, logFileName, "", "异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_8B_2.lbMsg, funName + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 查询墨盒信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInk_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the lamp and init handlers, this one updates the ink counters directly
            // instead of calling AutoTestCommon.CalculTestCount.
            try
            {
                if (ctucSDP_8B_2.SwitchBtn(listSelect, btnInk))
                {
                    return;
                }

                // The attempt is counted before the device call, so a thrown query shows up in
                // both InkCount and InkFailCount.
                testRslt.InkCount++;
                List<JuDingPrinter.Interface.InkBoxInfo> listInk = thePrinter.GetInkInfo();
                string rslt = "墨水情况测试：\r\n";
                int theLen = listInk.Count;
                string boxName = "";
                for (int i = 1; i <= theLen; i++)
                {
                    // Box numbers map to colours in repeating groups: 1/5/10 → C, 2/6/11 → M,
                    // 3/7/12 → Y, 4/8/13 → BK, and 9/14 → MBK. For example, box "6" with ink gives
                    // "墨盒M：有墨". Unknown numbers are still listed with a placeholder name.
                    switch (listInk[i - 1].BoxNumber)
                    {
                        case "1":
                        case "5":
                        case "10":
                            boxName = "C";
                            break;
                        case "2":
                        case "6":
                        case "11":
                            boxName = "M";
                            break;
                        case "3":
                        case "7":
                        case "12":
                            boxName = "Y";
                            break;
                        case "4":
                        case "8":
                        case "13":
                            boxName = "BK";
                            break;
                        case "9":
                        case "14":
                            boxName = "MBK";
                            break;
                        default:
                            boxName = "未识别墨盒编号";
                            break;
                    }
                    rslt += string.Format("墨盒{0}：{1}  ", boxName, listInk[i - 1].HasInk ? "有墨" : "无墨") + "\r\n";
                }

                JuDingPrinter.log.WriteLog(logFileName, rslt);

                // Success means the query returned, whatever the ink levels; an empty list still
                // counts as a success and logs only the heading.
                testRslt.InkSuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_8B_2.lbMsg, rslt);
                ctucSDP_8B_2.JudgeCirTestingBtnStatus(listSelect, btnInk);
            }
            catch (Exception ex)
            {
                testRslt.InkFailCount++;
                string funName = Common.RemoveLastChar(Common.GetBtnText(btnInk), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B_2.lbMsg, funName + "操作异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "查询墨水异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Wraps the caption change in Dispatcher.Invoke so background threads can call it. When it
        /// is called on the UI thread, Invoke runs the action directly.
        /// </summary>
        private void UpdateWindowTitle(string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Caption = msg;
            }));
        }
        /// <summary>
        /// Runs on the background thread started by Window_Loaded.
        /// </summary>
        private void Init()
        {
            try
            {
                // Only these nine buttons are switched together by the bar-code, start, stop and
                // port handlers.
                listAllBtns = new List<Button>() { btnInit,btnGetPaper,btnInk,btnSwitchLGPLight,btnSwitch7280_1Light,btnSwitch7280_2Light,btnSwitch451_UVLight,btnSwitchIDCardLight,btnSwitch451PaperBoxLight};

                // If select-all is already ticked, every button is put into the cycle-test
                // selection before any run.
                if (AutoTestCommon.GetCheckBoxValue(ctucSDP_8B_2.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }

                // Constructing with the saved port is tried first. If that port is not found, the
                // object is replaced by one built with the parameterless constructor.
                string lastCom = Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(lastCom))
                {
                    thePrinter = new SDP_8B_2_Class(lastCom);
                    if (!thePrinter.IsFindCOM)
                    {
                        thePrinter = null;
                        thePrinter = new SDP_8B_2_Class();
                    }
                }
                else
                {
                    thePrinter = new SDP_8B_2_Class();
                }
                // true keeps the function buttons disabled after a successful search, so a bar
                // code must be entered first.
                AfterInitProcess(true);

            }
            catch (Exception ex)
            {
                // On failure, the whole grid is disabled except the port button, so opening the
                // port is the only way forward.
                this.Dispatcher.Invoke(new Action(() => {
                    UpdateWindowTitle(title + "（串口：未找到）");

                    Common.switch_button_state(this.gridSDP_8B_2, false);

                    ucbcocSDP_8B_2.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8B_2.btnSwitchCOM.Content = "打开串口";

                }));
                // The saved port record is deleted, so the next start does not try the same port
                // first.
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                MessageBox.Show("初始化异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "初始化异常：" + ex.Message);
            }
        }

        /// <summary>
        /// The port search runs off the UI thread so the window stays responsive. The hook is added
        /// here because the window's HwndSource exists only once it is loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //开启线程处理初始化，不然容易造成软件假死状态
            Thread thrFindCOM = new Thread(new ThreadStart(Init));
            thrFindCOM.IsBackground = true;
            thrFindCOM.Start();

            var source = HwndSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// 查询纸张
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGetPaper_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_8B_2.SwitchBtn(listSelect, btnGetPaper))
                {
                    return;
                }
                
                // The attempt is counted before the device call, as in btnInk_Click. A thrown query
                // therefore shows up in both GetPaperCount and GetPaperFailCount.
                testRslt.GetPaperCount++;
                List<JuDingPrinter.Interface.PaperBoxInfo> listPapers = thePrinter.GetPaperInfo();
                string rslt = "查询纸张测试：\r\n";

                // Boxes are numbered from 1 in list order, so the second entry is reported as
                // "纸盒2".
                for (int i = 0; i < listPapers.Count; i++)
                {
                    rslt += string.Format("纸盒{0}：{1}  ", (i + 1), listPapers[i].HasPaper ? "有纸" : "无纸") + "\r\n";
                }

                testRslt.GetPaperSuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_8B_2.lbMsg, rslt);
                JuDingPrinter.log.WriteLog(logFileName, rslt);

                ctucSDP_8B_2.JudgeCirTestingBtnStatus(listSelect, btnGetPaper);
            }
            catch (Exception ex)
            {
                testRslt.GetPaperFailCount++;
                string funName = Common.RemoveLastChar(Common.GetBtnText(btnGetPaper), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B_2.lbMsg, funName + "操作异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "查询纸张异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 查找串口初始化后要做的处理
        /// </summary>
        /// <param name="firstInit">true：程序开启时打开查找串口，false：点击性打开全部查找串口</param>
        public void AfterInitProcess(bool firstInit)
        {
            // Called from Init or OpenCOM on a background thread, so every UI change goes through
            // the Dispatcher.
            if (thePrinter.IsFindCOM)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：" + thePrinter.UsingCOM + "）");

                    // After the first search, buttons wait for a bar code; after a manual open
                    // they are enabled at once.
                    if (firstInit)
                    {
                        Common.switch_button_state(listAllBtns, false);
                    }
                    else
                    {
                        //打开普通功能按钮
                        Common.switch_button_state(listAllBtns, true);
                    }

                    ctucSDP_8B_2.btnStopTest.IsEnabled = false;

                    ucbcocSDP_8B_2.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8B_2.btnSwitchCOM.Content = "关闭串口";
                    ucbcocSDP_8B_2.btnStartWork.IsEnabled = true;
                    
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");

                    //关闭测试窗口的功能按键
                    Common.switch_button_state(this.gbFunc, false);

                    ucbcocSDP_8B_2.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8B_2.btnSwitchCOM.Content = "打开串口";
                    ucbcocSDP_8B_2.btnStartWork.IsEnabled = true;
                }));
                // Shows the reason the printer object gives for not finding a port.
                MessageBox.Show(thePrinter.Msg);
            }
            // Runs in both branches, so the file always holds the printer's current UsingCOM value
            // for the next Init or OpenCOM.
            System.IO.File.WriteAllText(LastComPath, thePrinter.UsingCOM);
        }

        /// <summary>
        /// Background worker for the open-port button. It creates the printer the same way Init
        /// does, or reuses an existing one.
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                string thelastCom = Common.GetLastCom(LastComPath);
                if (thePrinter == null)
                {
                    if (string.IsNullOrEmpty(thelastCom))
                    {
                        thePrinter = new SDP_8B_2_Class();
                    }
                    else
                    {
                        thePrinter = new SDP_8B_2_Class(thelastCom);
                        if (!thePrinter.IsFindCOM)
                        {
                            thePrinter = null;
                            thePrinter = new SDP_8B_2_Class();
                        }
                    }
                }
                else
                {
                    // An existing printer object is kept and searched again, starting from the
                    // saved port name.
                    thePrinter.FindCOM(thelastCom);
                }

                // false enables the function buttons straight away, because the user chose to open
                // the port.
                AfterInitProcess(false);

            }
            catch (Exception ex)
            {
                // Only the port and start-work buttons are restored here; the function buttons
                // keep the state set when opening began.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ucbcocSDP_8B_2.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8B_2.btnSwitchCOM.Content = "打开串口";
                    ucbcocSDP_8B_2.btnStartWork.IsEnabled = true;
                }));
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "查找串口出错：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Shared by the six lamp buttons. It works like btnSwitchLight_Click but takes the lamp
        /// number from the caller and reports errors in the message label instead of a dialog.
        /// </summary>
        private void LightOperate(Button btn, string lightNumber)
        {
            string funName = "";
            try
            {
                funName = Common.RemoveLastChar(Common.GetBtnText(btn), "√");
                // SwitchBtn returning true means the click only toggled this button's cycle-test
                // selection, so the lamp is not switched.
                if (ctucSDP_8B_2.SwitchBtn(listSelect, btn))
                {
                    return;
                }

                TurnOnOffLight(btn, lightNumber);

                ctucSDP_8B_2.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount(testRslt, btn, false, logFileName, "", "异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_8B_2.lbMsg, funName + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 导光板灯控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchLGPLight_Click(object sender, RoutedEventArgs e)
        {
            // Each lamp button passes its own lamp number: light guide plate "1", 7280 (1) "2",
            // 7280 (2) "3", 451 UV "4", ID card "7", 451 paper box "6".
            LightOperate(btnSwitchLGPLight, "1");
        }

        /// <summary>
        /// 7280_1灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitch7280_1Light_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitch7280_1Light, "2");
        }

        /// <summary>
        /// 7280_2灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitch7280_2Light_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitch7280_2Light, "3");
        }

        /// <summary>
        /// 451灯_紫外灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitch451_UVLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitch451_UVLight, "4");
        }

        /// <summary>
        /// 身份证指示灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchIDCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchIDCardLight, "7");
        }

        /// <summary>
        /// 451纸盒灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitch451PaperBoxLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitch451PaperBoxLight, "6");
        }
    }
}
