/*
 * Runs a serial-port test tool for a device inside an Xceed ChildWindow. When the window loads, a
 * background thread builds an SDP_2D_Class, trying first the COM name saved in a text file, and
 * AfterInitProcess updates the UI through the Dispatcher. After a barcode is entered, each
 * function button calls one device operation on thePrinter, counts the outcome in the shared
 * TestResult, and shows and logs a message. The circle-test control replays the buttons in
 * listSelect at a chosen interval and prints a TestResult summary when stopped. A window hook
 * (WndProc), added on Loaded and removed on Closing, closes the port when that serial device is
 * unplugged.
 */
using JuDingPrinter;
using JuDingPrinter.Common;
using JuDingPrinter.Interface;
using JuDingPrinter.SDP_2D;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace testInterface
{
    public partial class SDP_2D : Xceed.Wpf.Toolkit.ChildWindow
    {
        #region 一般性变量

        /// <summary>
        /// Static, so one barcode is shared by every SDP_2D window; AfterInitProcess enables the
        /// function buttons only when it is non-empty, so a barcode from an earlier window unlocks
        /// them straight away.
        /// </summary>
        private static string strBarCode = string.Empty;

        /// <summary>
        /// When WndProc receives this message id it clears closeSelf, so the next close skips the
        /// confirmation prompt and the memory flush in SDP_2D_Closing.
        /// </summary>
        private static int WM_CLOSE_CHILD = 170;

        #endregion

        #region 特殊变量
        /// <summary>
        /// Device wrapper shared by every handler; it is created on a background thread (Init or
        /// OpenCOM), so it is null until that thread assigns it.
        /// </summary>
        private SDP_2D_Class thePrinter;
        /// <summary>
        /// Replaced with a name that contains the barcode once one is entered, so each barcode's
        /// results go to their own log file.
        /// </summary>
        private string logFileName = "SDP_2D检测日志.log";
        /// <summary>
        /// Holds the last COM name that was used. Init and OpenCOM read it, AfterInitProcess writes
        /// it, and it is deleted when opening the port throws.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + @"SDP_2D_LastUsingCom.txt";
        /// <summary>
        /// 窗口标题
        /// </summary>
        private string title = "SDP_2D测试工具 V1.6 ";

        /// <summary>
        /// 主动退出标志
        /// </summary>
        private bool closeSelf = true;

        /// <summary>
        /// 为拔出设备消息
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219;

        /// <summary>
        /// These are the Windows WM_DEVICECHANGE event codes for arrival and removal-complete;
        /// WndProc only acts on removal.
        /// </summary>
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;

        //DEV_BROADCAST结构体中dbcc_devicetype参数的值
        public const uint DBT_DEVTYP_PORT = 0x00000003;

        /// <summary>
        /// Mirrors the three fixed DWORD fields of the Windows DEV_BROADCAST_PORT structure. Its
        /// marshalled size (3 × 4 = 12 bytes) is the offset in lParam where the null-terminated
        /// Unicode port name starts, which is how WndProc reads the name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }

        /// <summary>
        /// Mirrors the common header at the start of every device broadcast. WndProc only reads
        /// dbch_devicetype, to drop events that are not for ports before reading the port-specific
        /// name.
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        //获取一个焦点窗口的句柄
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();
        /// <summary>
        /// Handle and size captured in the constructor. The handle is whatever window is in the
        /// foreground at that moment, because the window has not been shown yet.
        /// </summary>
        public IntPtr childHwnd;
        public double childWidth;
        public double childHeight;

        /// <summary>
        /// 接收系统消息函数
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every exception is caught and written to the message label, because an exception
            // thrown from a window hook would otherwise escape into the WPF message loop.
            try
            {
                // This only sets a flag; the message is not marked handled, so the window still
                // processes it normally.
                if (msg == WM_CLOSE_CHILD)
                {
                    closeSelf = false;
                }
                // handled is never set, so device-change messages also reach the default
                // processing after this code.
                if (msg == WM_DEVICE_CHANGE)
                {
                    // A DBT_DEVICEARRIVAL or any other wParam falls through and returns
                    // IntPtr.Zero without doing anything.
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                    {
                        //将消息传递过来的第二个参数IParam转换为想要的结构体类型
                        DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        //判断消息类型,只接收COM口类型的消息(串口被拔出)
                        if (hdr.dbch_devicetype != DBT_DEVTYP_PORT)
                        {
                            // Non-port broadcasts (such as volume or interface events) have a
                            // different layout, so the port name must not be read from them.
                            return IntPtr.Zero;
                        }

                        // Checked before the string is read because the device may be unplugged
                        // while Init is still building the wrapper on its background thread.
                        if (thePrinter == null)
                            return IntPtr.Zero;

                        //转换为字符串，得出被拔出的COM口号
                        string comString = Marshal.PtrToStringUni((IntPtr)(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                        //判断是否是使用的COM口
                        if (comString != thePrinter.UsingCOM)
                            return IntPtr.Zero;

                        // IsFindCOM tells whether the removed port is currently open. Only an open
                        // port needs the loop stopped and the UI reset; otherwise the removal is
                        // just reported.
                        if (thePrinter.IsFindCOM)
                        {
                            // The running loop is stopped first so it does not keep calling
                            // thePrinter after CloseCOM. The stop handler ignores its arguments,
                            // so null is passed.
                            if (ctucSDP_2D.isCircleTesting)
                                CtucSDP_2D_StopCircleTestEvent(null, null);

                            Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, "串口设备被拔出，自动关闭串口！");
                            thePrinter.CloseCOM();
                            // Resets the UI to the same state as a manual close, so the user can
                            // reopen the port once the device is plugged back in.
                            ucbcocSDP_2D.btnSwitchCOM.Content = "打开串口";
                            Common.switch_button_state(gbFunc, false);
                            ucbcocSDP_2D.btnSwitchCOM.IsEnabled = true;
                            Caption = title;
                        }
                        else
                            Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, "串口设备被拔出！");
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only displayed; the method still falls through and returns
                // IntPtr.Zero.
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Pause between circle-test steps, in milliseconds. The start handler overwrites it from
        /// the interval combo box in seconds, e.g. "5" becomes 5000.
        /// </summary>
        public int interval = 3000;
        /// <summary>
        /// Buttons chosen for the circle test. SwitchAllBtnStatus and SwitchBtn change it, and
        /// TestInterface replays it.
        /// </summary>
        List<Button> listSelect = new List<Button>();
        /// <summary>
        /// Counters filled by the click handlers. It is replaced with a new instance when a circle
        /// test starts, so each run's summary counts only that run.
        /// </summary>
        private TestResult testRslt = new TestResult();
        public SDP_2D instance = null;

        /// <summary>
        /// Plain counter bag. Each property's Description text becomes its label when
        /// ReflectCommon.GetClassProperties feeds the stop summary, so renaming or adding a
        /// property changes that printed report.
        /// </summary>
        public class TestResult
        {
            #region 基本成员

            /// <summary>
            /// 测试轮数
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount { get; set; }

            /// <summary>
            /// 真实测试次数
            /// </summary>
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }

            #endregion

            #region 功能成员

            /// <summary>
            /// 切换电动门   
            /// </summary>
            [Description("电动门测试次数")]
            public int SwitchDoorCount { get; set; }

            /// <summary>
            /// 切换电动门 成功
            /// </summary>
            [Description("电动门测试成功次数")]
            public int SwitchDoorSuccessCount { get; set; }

            /// <summary>
            /// 切换电动门 失败
            /// </summary>
            [Description("电动门测试失败次数")]
            public int SwitchDoorFailCount { get; set; }

            /// <summary>
            /// 门开状态   
            /// </summary>
            [Description("门开状态测试次数")]
            public int IsDoorOpenCount { get; set; }

            /// <summary>
            /// 门开状态 成功
            /// </summary>
            [Description("门开状态测试成功次数")]
            public int IsDoorOpenSuccessCount { get; set; }

            /// <summary>
            /// 门开状态 失败
            /// </summary>
            [Description("门开状态测试失败次数")]
            public int IsDoorOpenFailCount { get; set; }

            /// <summary>
            /// 人手感应1
            /// </summary>
            [Description("人手感应1测试次数")]
            public int IsTakeAwayScrollCount { get; set; }

            /// <summary>
            /// 人手感应1 成功
            /// </summary>
            [Description("人手感应1测试成功次数")]
            public int IsTakeAwayScrollSuccessCount { get; set; }

            /// <summary>
            /// 人手感应1 失败
            /// </summary>
            [Description("人手感应1测试失败次数")]
            public int IsTakeAwayScrollFailCount { get; set; }

            /// <summary>
            /// 人手感应2
            /// </summary>
            [Description("人手感应2测试次数")]
            public int IsTakeAwayScroll_2Count { get; set; }

            /// <summary>
            /// 人手感应2 成功
            /// </summary>
            [Description("人手感应2测试成功次数")]
            public int IsTakeAwayScroll_2SuccessCount { get; set; }

            /// <summary>
            /// 人手感应2 失败
            /// </summary>
            [Description("人手感应2测试失败次数")]
            public int IsTakeAwayScroll_2FailCount { get; set; }

            /// <summary>
            /// 胶片状态1     
            /// </summary>
            [Description("胶片状态1测试次数")]
            public int IsHasScroll_1Count { get; set; }

            /// <summary>
            /// 胶片状态1  成功
            /// </summary>
            [Description("胶片状态1测试成功次数")]
            public int IsHasScroll_1SuccessCount { get; set; }

            /// <summary>
            /// 胶片状态1  失败
            /// </summary>
            [Description("胶片状态1测试失败次数")]
            public int IsHasScroll_1FailCount { get; set; }

            /// <summary>
            /// 胶片状态2
            /// </summary>
            [Description("胶片状态2测试次数")]
            public int IsHasScroll_2Count { get; set; }

            /// <summary>
            /// 胶片状态2  成功
            /// </summary>
            [Description("胶片状态2测试成功次数")]
            public int IsHasScroll_2SuccessCount { get; set; }

            /// <summary>
            /// 胶片状态2   失败
            /// </summary>
            [Description("胶片状态2测试失败次数")]
            public int IsHasScroll_2FailCount { get; set; }

            /// <summary>
            /// 门关状态    
            /// </summary>
            [Description("门关状态测试次数")]
            public int IsDoorBlockCount { get; set; }

            /// <summary>
            /// 门关状态  成功
            /// </summary>
            [Description("门关状态测试成功次数")]
            public int IsDoorBlockSuccessCount { get; set; }

            /// <summary>
            /// 门关状态  失败
            /// </summary>
            [Description("门关状态测试失败次数")]
            public int IsDoorBlockFailCount { get; set; }

            /// <summary>
            /// 报告灯     
            /// </summary>
            [Description("报告灯测试次数")]
            public int SwitchReportLightCount { get; set; }

            /// <summary>
            /// 报告灯   成功
            /// </summary>
            [Description("报告灯测试成功次数")]
            public int SwitchReportLightSuccessCount { get; set; }

            /// <summary>
            /// 报告灯   失败
            /// </summary>
            [Description("报告灯测试失败次数")]
            public int SwitchReportLightFailCount { get; set; }

            /// <summary>
            /// 热敏机照明灯      
            /// </summary>
            [Description("热敏机照明灯测试次数")]
            public int SwitchThermalMachineLightCount { get; set; }

            /// <summary>
            /// 热敏机照明灯    成功
            /// </summary>
            [Description("热敏机照明灯测试成功次数")]
            public int SwitchThermalMachineLightSuccessCount { get; set; }

            /// <summary>
            /// 热敏机照明灯    失败
            /// </summary>
            [Description("热敏机照明灯测试失败次数")]
            public int SwitchThermalMachineLightFailCount { get; set; }

            /// <summary>
            /// 指示牌效果灯     
            /// </summary>
            [Description("指示牌效果灯测试次数")]
            public int SwitchEffectLightCount { get; set; }

            /// <summary>
            /// 指示牌效果灯   成功
            /// </summary>
            [Description("指示牌效果灯测试成功次数")]
            public int SwitchEffectLightSuccessCount { get; set; }

            /// <summary>
            /// 指示牌效果灯    失败
            /// </summary>
            [Description("指示牌效果灯测试失败次数")]
            public int SwitchEffectLightFailCount { get; set; }

            /// <summary>
            /// 墨水情况        
            /// </summary>
            [Description("墨水情况测试次数")]
            public int GetInkInfoCount { get; set; }

            /// <summary>
            /// 墨水情况       成功
            /// </summary>
            [Description("墨水情况测试成功次数")]
            public int GetInkInfoSuccessCount { get; set; }

            /// <summary>
            /// 墨水情况    失败
            /// </summary>
            [Description("墨水情况测试失败次数")]
            public int GetInkInfoFailCount { get; set; }

            /// <summary>
            /// 纸张情况        
            /// </summary>
            [Description("纸张情况测试次数")]
            public int GetPaperInfoCount { get; set; }

            /// <summary>
            /// 纸张情况       成功
            /// </summary>
            [Description("纸张情况测试成功次数")]
            public int GetPaperInfoSuccessCount { get; set; }

            /// <summary>
            /// 纸张情况   失败
            /// </summary>
            [Description("纸张情况测试失败次数")]
            public int GetPaperInfoFailCount { get; set; }

            /// <summary>
            /// 人体感应     
            /// </summary>
            [Description("人体感应测试次数")]
            public int IsSomeoneStandCount { get; set; }

            /// <summary>
            /// 人体感应   成功
            /// </summary>
            [Description("人体感应测试成功次数")]
            public int IsSomeoneStandSuccessCount { get; set; }

            /// <summary>
            /// 人体感应   失败
            /// </summary>
            [Description("人体感应测试失败次数")]
            public int IsSomeoneStandFailCount { get; set; }

            /// <summary>
            /// 废墨查询     
            /// </summary>
            [Description("废墨查询测试次数")]
            public int IsWasteInkFullCount { get; set; }

            /// <summary>
            /// 废墨查询   成功
            /// </summary>
            [Description("废墨查询测试成功次数")]
            public int IsWasteInkFullSuccessCount { get; set; }

            /// <summary>
            /// 废墨查询   失败
            /// </summary>
            [Description("废墨查询测试失败次数")]
            public int IsWasteInkFullFailCount { get; set; }

            /// <summary>
            /// 复位墨水        
            /// </summary>
            [Description("复位墨水测试次数")]
            public int ResetInkCount { get; set; }

            /// <summary>
            /// 复位墨水       成功
            /// </summary>
            [Description("复位墨水测试成功次数")]
            public int ResetInkSuccessCount { get; set; }

            /// <summary>
            /// 复位墨水    失败
            /// </summary>
            [Description("复位墨水测试失败次数")]
            public int ResetInkFailCount { get; set; }

            #endregion
        }
        #endregion

        /// <summary>
        /// Builds the window in a locked state: the function group is disabled and the caption says
        /// the port is being searched for, until Init finishes on Loaded. The handlers for the
        /// circle-test control and the barcode/COM control are also attached here.
        /// </summary>
        public SDP_2D()
        {
            InitializeComponent();
            //窗口完全关闭前事件
            this.Closing += new System.EventHandler<System.ComponentModel.CancelEventArgs>(SDP_2D_Closing);

            //窗口初始化显示未选择窗口
            Caption = "正在自动查找串口...";

            //关闭所有的功能按键
            Common.switch_button_state(gbFunc, false);

            //获取一个焦点窗口的句柄
            childHwnd = GetForegroundWindow();
            // Width and Height read here are the values set in XAML, since layout has not run yet.
            childWidth = this.Width;
            childHeight = this.Height;

            //注册循环测试事件
            ctucSDP_2D.StartCircleTestEvent += new CircleTestUsrCtl.StartCircleTestDele(CtucSDP_2D_StartCircleTestEvent);
            // Stop is also called directly from WndProc when the port disappears, not only from
            // this control event.
            ctucSDP_2D.StopCircleTestEvent += new CircleTestUsrCtl.StopCircleTestDele(CtucSDP_2D_StopCircleTestEvent);
            ctucSDP_2D.DoRealWorkEvent += new CircleTestUsrCtl.DoRealWorkDele(CtucSDP_2D_DoRealWorkEvent);
            ctucSDP_2D.SelectAllEvent += new CircleTestUsrCtl.SelectAllDele(CtucSDP_2D_SelectAllEvent);
            ctucSDP_2D.UnSelectAllEvent += new CircleTestUsrCtl.UnSelectAllDele(CtucSDP_2D_UnSelectAllEvent);

            // The barcode event is what unlocks gbFunc for manual use. Without a non-empty barcode
            // the function buttons stay disabled.
            ucbcocSDP_2D.InputBarCodeEvent += new UsrCtlBarCodeOpenCom.InputBarCodeDele(UcbcocSDP_2D_InputBarCodeEvent);

            ucbcocSDP_2D.SwitchComEvent += new UsrCtlBarCodeOpenCom.SwitchComDele(UcbcocSDP_2D_SwitchComEvent);
        }

        /// <summary>
        /// Open or close is chosen from the button's current text, which AfterInitProcess, OpenCOM
        /// and WndProc keep in step with the port state.
        /// </summary>
        private void UcbcocSDP_2D_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            if (ucbcocSDP_2D.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                // The button is disabled and relabelled before the thread starts, so a second
                // click cannot begin a parallel open. AfterInitProcess or the OpenCOM catch block
                // re-enables it.
                ucbcocSDP_2D.btnSwitchCOM.IsEnabled = false;
                ucbcocSDP_2D.btnSwitchCOM.Content = "正在打开串口";
                Common.switch_button_state(gbFunc, false);
                // Opening runs on a background thread because probing the port can block; OpenCOM
                // marshals its UI changes back through the Dispatcher.
                System.Threading.Thread th = new System.Threading.Thread(OpenCOM);
                th.IsBackground = true;
                th.Start();
            }
            else
            {
                // Closing runs synchronously on the UI thread; the button's close label is only
                // set once a wrapper with a found port exists.
                thePrinter.CloseCOM();
                ucbcocSDP_2D.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(gbFunc, false);
                ucbcocSDP_2D.btnSwitchCOM.IsEnabled = true;
                Caption = title;
            }
        }

        /// <summary>
        /// Trimmed text decides the state: whitespace-only input counts as empty and relocks the
        /// function group. The start button stays enabled in both branches.
        /// </summary>
        private void UcbcocSDP_2D_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            strBarCode = ucbcocSDP_2D.txtBarCode.Text.Trim();

            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                Common.switch_button_state(gbFunc, false);
                ucbcocSDP_2D.btnStartWork.IsEnabled = true;
            }
            else
            {
                // switch_button_state enables every button in gbFunc, so btnIsTakeAwayScroll is
                // turned off again on the next line. That button is also kept out of listAllBtns.
                Common.switch_button_state(gbFunc, true);
                ucbcocSDP_2D.btnStartWork.IsEnabled = true;
                btnIsTakeAwayScroll.IsEnabled = false;

                // For example, barcode A1 gives SDP_2D_条码A1检测日志.log, so each barcode's results go
                // to their own log file.
                logFileName = "SDP_2D_条码" + strBarCode + "检测日志.log";
            }
        }

        private void CtucSDP_2D_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            // listAllBtns is assigned in Init on a background thread, so this depends on Init
            // having completed.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        private void CtucSDP_2D_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }

        /// <summary>
        /// Called by the circle-test control for each round. It hands over the selected buttons and
        /// the interval, already converted to milliseconds.
        /// </summary>
        private void CtucSDP_2D_DoRealWorkEvent()
        {
            AutoTestCommon.TestInterface(listSelect, instance, interval);
        }

        /// <summary>
        /// Stop is asynchronous: the flag and StopCircleTest ask the loop to end, and a background
        /// thread waits for it before the summary is built, so the UI thread never blocks on the
        /// loop.
        /// </summary>
        private void CtucSDP_2D_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            ctucSDP_2D.isStop = true;
            ctucSDP_2D.StopCircleTest();
            System.Threading.Thread th = new System.Threading.Thread(() =>
            {
                // Polls every 1 ms until the control reports that the loop has exited, so the
                // counters are final before they are read.
                while (ctucSDP_2D.isRunning)
                {
                    System.Threading.Thread.Sleep(1);
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    // The whole grid is re-enabled, undoing the disable done at loop start; a port
                    // closed meanwhile (device unplugged) keeps the function buttons disabled.
                    Common.switch_button_state(gridSDP_2D, true);
                    Common.switch_button_state(gbFunc, thePrinter.IsFindCOM);

                    // Round counts live on the control, so they are copied into testRslt here,
                    // before reflection, so they appear in the summary with the per-function
                    // counters.
                    testRslt.testCount = ctucSDP_2D.testCount;
                    testRslt.realTestCount = ctucSDP_2D.realTestCount;

                    // Every TestResult property is read through reflection with its Description
                    // label; the same text goes to the log file and to the message box.
                    string tstRslt = ctucSDP_2D.PrintTestResult(ReflectCommon.GetClassProperties<TestResult>(testRslt));
                    log.WriteLog(logFileName, tstRslt);

                    MessageBox.Show(tstRslt);
                }));
            });
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// The port check comes before the selection check, so with no port open the user is told
        /// about the port even if nothing is selected.
        /// </summary>
        private void CtucSDP_2D_StartCircleTestEvent(object sender, RoutedEventArgs e)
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

            // The combo box items are whole numbers of seconds, so int.Parse reads the item's text
            // before it is scaled to milliseconds.
            interval = int.Parse(ctucSDP_2D.cbboxTestInterval.SelectedItem.ToString());
            interval = interval * 1000;

            // A fresh TestResult is made, so the counts from manual clicks before the run are not
            // part of this run's summary.
            testRslt = new TestResult();
            // The whole grid is disabled for the run; only the stop handler's Dispatcher callback
            // enables it again.
            Common.switch_button_state(gridSDP_2D, false);
            //循环测试启动前的初始化
            ctucSDP_2D.StartCircleTest();
        }
        /// <summary>
        /// A user-started close asks for confirmation and can be cancelled. A close that follows
        /// the WM_CLOSE_CHILD message skips the prompt, and in both cases the port is closed and
        /// the hook removed.
        /// </summary>
        private void SDP_2D_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (closeSelf)
            {
                MessageBoxResult msgRslt = MessageBox.Show("确定要关闭SDP_2D测试工具?", "提示", MessageBoxButton.YesNo);
                if (msgRslt == MessageBoxResult.No)
                {
                    // Cancelling returns before the port is closed and the hook removed, so the
                    // window stays fully working.
                    e.Cancel = true;
                    return;
                }
                Common.FlushMemory();
            }
            // thePrinter is still null if the window closes before Init's background thread has
            // assigned it.
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }
            (PresentationSource.FromVisual(this) as HwndSource).RemoveHook(WndProc);
        }

        /// <summary>
        /// Dispatcher.Invoke lets the background threads (Init, OpenCOM) set the caption. When it
        /// is called on the UI thread, Invoke runs the action inline.
        /// </summary>
        private void UpdateWindowTitle(string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Caption = msg;
            }));
        }

        /// <summary>
        /// Runs on the background thread started in Window_Loaded. A saved port is tried first,
        /// then the parameterless constructor is used as a fallback; the UI is updated after that,
        /// and only then is the button list built.
        /// </summary>
        private void Init()
        {
            try
            {
                // GetLastCom reads the file written by AfterInitProcess; an empty result skips
                // straight to the parameterless constructor.
                string lastCom = Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(lastCom))
                {
                    thePrinter = new SDP_2D_Class(lastCom);
                    //如果上次存储的COM号，二次打开串口失败，则重新创建对象
                    if (!thePrinter.IsFindCOM)
                    {
                        thePrinter = null;
                        // The failed wrapper is dropped rather than reused; the parameterless
                        // constructor is the fallback path.
                        thePrinter = new SDP_2D_Class();
                    }
                }
                else
                    thePrinter = new SDP_2D_Class();

                // This runs before listAllBtns is built, so a select-all event during this window
                // of time finds the list still null.
                AfterInitProcess();

                // Candidate buttons for select-all. btnIsTakeAwayScroll is left out, in line with
                // it being disabled whenever the function group is enabled.
                listAllBtns = new List<Button>()
                {   btnOpenDoor,
                    btnIsDoorOpen,
                    btnIsHasScroll_1,
                    btnIsHasScroll_2,
                    btnIsTakeAwayScroll_2,
                    btnCloseDoor,
                    btnIsDoorBlock,
                    btnSwitchReportLight,
                    btnSwitchThermalMachineLight,
                    btnSwitchEffectLight,
                    btnGetInkInfo,
                    btnGetPaperInfo,
                    btnIsSomeoneStand,
                    btnIsWasteInkFull,
                    btnResetInk };

                //如果选择全部按钮的复选框选中，则选中所有测试按钮
                if (AutoTestCommon.GetCheckBoxValue(ctucSDP_2D.chbSelectAll))
                {
                    // This carries over the checkbox state already set on the control, so the
                    // selection matches it without a new click.
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }
            }
            catch (Exception err)
            {
                // The controls are touched through the Dispatcher because Init runs off the UI
                // thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(gbFunc, false);
                    ucbcocSDP_2D.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_2D.btnSwitchCOM.Content = "打开串口";
                }));
                // The stored COM record is deleted after the message, so the next start does not
                // try the same port again.
                MessageBox.Show("初始化异常：" + err.Message);
                //删除串口记录文件
                Common.DeleteComRecordFile(LastComPath, err.Message);
            }
        }

        /// <summary>
        /// Stays null until Init reaches the list initializer; SelectAll and UnSelectAll pass it as
        /// it stands.
        /// </summary>
        List<Button> listAllBtns = null;

        /// <summary>
        /// The hook is added here rather than in the constructor because
        /// PresentationSource.FromVisual only finds the hosting HwndSource once the window is
        /// connected to it. It is the host window's source, so the hook sees that window's
        /// messages.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //启动一个仪器初始化线程
            System.Threading.Thread th = new System.Threading.Thread(Init);
            // A background thread does not keep the process alive if the window closes while Init
            // is still probing the port.
            th.IsBackground = true;
            th.Start();

            (PresentationSource.FromVisual(this) as HwndSource).AddHook(WndProc);
        }

        /// <summary>
        /// This pattern is shared by all the click handlers. If SwitchBtn returns true, the handler
        /// stops without touching the device. Otherwise it runs the operation, counts the result,
        /// shows the message, and calls JudgeCirTestingBtnStatus.
        /// </summary>
        private void btnOpenDoor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnOpenDoor))
                    return;

                // OpenDoor gives back nothing to check, so the line below always records success.
                // Only a thrown exception takes the catch path, which shows the error without
                // updating a counter.
                thePrinter.OpenDoor();

                string msg = AutoTestCommon.CalculTestCount(testRslt, btnOpenDoor, true, logFileName, "成功", "失败");

                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnOpenDoor);
            }
            catch (Exception err)
            {
                // A trailing √ is stripped from the button text so the error message shows only
                // the function name.
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnOpenDoor), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }

        private void btnCloseDoor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnCloseDoor))
                    return;

                // Like OpenDoor, a call that returns normally is counted as a success.
                thePrinter.CloseDoor();

                string msg = AutoTestCommon.CalculTestCount(testRslt, btnCloseDoor, true, logFileName, "成功", "失败");

                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnCloseDoor);
            }
            catch (Exception err)
            {
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnCloseDoor), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }

        private void btnIsDoorOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnIsDoorOpen))
                    return;

                // Door-open state is read from IsDoorBlock with index 1, while btnIsDoorBlock uses
                // index 2 of the same call. TheBool picks which of the two message texts is used.
                string msg = AutoTestCommon.CalculTestCount(testRslt, btnIsDoorOpen, thePrinter.IsDoorBlock(1).TheBool, logFileName, "门开状态正常", "门开状态异常");

                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnIsDoorOpen);
            }
            catch (Exception err)
            {
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnIsDoorOpen), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }
        private void btnIsSomeoneStand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnIsSomeoneStand))
                    return;

                // The bool from IsSomeoneStandFront goes to CalculTestCount with the messages for
                // person present and no one present.
                string msg = AutoTestCommon.CalculTestCount(testRslt, btnIsSomeoneStand, thePrinter.IsSomeoneStandFront().TheBool, logFileName, "有人", "无人");

                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnIsSomeoneStand);
            }
            catch (Exception err)
            {
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnIsSomeoneStand), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }

        /// <summary>
        /// Unlike the CalculTestCount handlers, this one updates its counters itself. Count is
        /// incremented first, success after the whole report is built, and failure in catch, so a
        /// thrown GetInkInfo counts as one attempt and one failure.
        /// </summary>
        private void btnGetInkInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnGetInkInfo))
                    return;

                string fname = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnGetInkInfo), "√");
                testRslt.GetInkInfoCount++;
                List<InkBoxInfo> listInkInfo = thePrinter.GetInkInfo();
                string strMsg = fname + "测试：\r\n";
                // One line per ink box that is returned. If the list is empty, only the heading is
                // shown and logged, and it still counts as a success.
                foreach (var ink in listInkInfo)
                {
                    strMsg += string.Format("墨盒{0}：{1}\r\n", ink.BoxNumber, ink.HasInk ? "有墨" : "无墨");
                }
                testRslt.GetInkInfoSuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, strMsg);
                log.WriteLog(logFileName, strMsg);

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnGetInkInfo);
            }
            catch (Exception err)
            {
                testRslt.GetInkInfoFailCount++;
                log.WriteLog(logFileName, "墨水情况异常：" + err.Message);

                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnGetInkInfo), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }

        private void btnSwitchReportLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchReportLight, "2");
        }

        /// <summary>
        /// Shared by the three light buttons; they differ only in the light number string passed
        /// in. The name is read before SwitchBtn, so the catch message can include it.
        /// </summary>
        private void LightOperate(Button btn, string lightNumber)
        {
            string funcName = "";
            try
            {
                funcName = Common.RemoveLastChar(Common.GetBtnText(btn), "√");
                if (ctucSDP_2D.SwitchBtn(listSelect, btn))
                    return;

                TurnOnOffLight(btn, lightNumber);

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception err)
            {
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, funcName + "操作异常：" + err.Message);
            }
        }

        /// <summary>
        /// The light's state is kept in the button text: text starting with 开 turns the light on
        /// and relabels the button with 关, and the reverse turns it off. For example, 开报告灯 calls
        /// TurnOnLight and becomes 关报告灯.
        /// </summary>
        private void TurnOnOffLight(Button btn, string lightNumber)
        {
            string btnContent = string.Empty;
            string msg = string.Empty;
            btnContent = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btn), "√");

            // Substring(1) swaps only the first character. If the call above throws, the label is
            // left unchanged, so the next click retries the same direction.
            if (btnContent.StartsWith("开"))
            {
                msg = AutoTestCommon.CalculTestCount(testRslt, btn, thePrinter.TurnOnLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "关" + btnContent.Substring(1));
            }
            else
            {
                msg = AutoTestCommon.CalculTestCount(testRslt, btn, thePrinter.TurnOffLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "开" + btnContent.Substring(1));
            }

            Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");
        }
        /// <summary>
        /// Same counter pattern as the ink handler, this time over the returned paper boxes. An
        /// empty list is still counted as a success.
        /// </summary>
        private void btnGetPaperInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnGetPaperInfo))
                    return;

                string fname = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnGetPaperInfo), "√");
                testRslt.GetPaperInfoCount++;
                List<PaperBoxInfo> listPaperInfo = thePrinter.GetPaperInfo();
                string strMsg = fname + "测试：\r\n";
                foreach (var paper in listPaperInfo)
                {
                    strMsg += string.Format("纸盒{0}：{1}\r\n", paper.BoxNumber, paper.HasPaper ? "有纸" : "无纸");
                }
                testRslt.GetPaperInfoSuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, strMsg);
                log.WriteLog(logFileName, strMsg);

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnGetPaperInfo);
            }
            catch (Exception err)
            {
                testRslt.GetPaperInfoFailCount++;
                log.WriteLog(logFileName, "纸张情况异常：" + err.Message);
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnGetPaperInfo), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }
        /// <summary>
        /// The bool from IsWasteInkFull goes straight to CalculTestCount, with the messages for
        /// full and not full.
        /// </summary>
        private void btnIsWasteInkFull_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnIsWasteInkFull))
                    return;

                string msg = AutoTestCommon.CalculTestCount(testRslt, btnIsWasteInkFull, thePrinter.IsWasteInkFull().TheBool, logFileName, "满", "未满");

                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnIsWasteInkFull);
            }
            catch (Exception err)
            {
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnIsWasteInkFull), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }

        /// <summary>
        /// Sensor 1 of IsTakeAwayScroll; btnIsTakeAwayScroll_2 reads sensor 2. This button is
        /// disabled whenever gbFunc is enabled and is not in listAllBtns.
        /// </summary>
        private void btnIsTakeAwayScroll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnIsTakeAwayScroll))
                    return;

                string msg = AutoTestCommon.CalculTestCount(testRslt, btnIsTakeAwayScroll, thePrinter.IsTakeAwayScroll(1).TheBool, logFileName, "不存在手臂遮挡", "存在手臂遮挡");

                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnIsTakeAwayScroll);
            }
            catch (Exception err)
            {
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnIsTakeAwayScroll), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }

        private void btnSwitchThermalMachineLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchThermalMachineLight, "3");
        }

        /// <summary>
        /// The BoolInfo is kept in a variable so that both its bool and its LogString can be shown.
        /// </summary>
        private void btnResetInk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnResetInk))
                    return;

                BoolInfo boolInfo = thePrinter.ResetInk();
                string msg = AutoTestCommon.CalculTestCount(testRslt, btnResetInk, boolInfo.TheBool, logFileName, "成功", "失败");

                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");
                // A second line shows the raw LogString from the device reply below the pass/fail
                // message.
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, "返回值：" + boolInfo.LogString + "\r\n");

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnResetInk);
            }
            catch (Exception err)
            {
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnResetInk), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }

        private void btnSwitchEffectLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchEffectLight, "1");
        }

        /// <summary>
        /// Sensor 2 of IsTakeAwayScroll, with the same messages as sensor 1.
        /// </summary>
        private void btnIsTakeAwayScroll_2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnIsTakeAwayScroll_2))
                    return;

                string msg = AutoTestCommon.CalculTestCount(testRslt, btnIsTakeAwayScroll_2, thePrinter.IsTakeAwayScroll(2).TheBool, logFileName, "不存在手臂遮挡", "存在手臂遮挡");

                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnIsTakeAwayScroll_2);
            }
            catch (Exception err)
            {
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnIsTakeAwayScroll_2), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }

        /// <summary>
        /// Film sensor 1; btnIsHasScroll_2 queries index 2 of the same call.
        /// </summary>
        private void btnIsHasScroll_1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnIsHasScroll_1))
                    return;

                string msg = AutoTestCommon.CalculTestCount(testRslt, btnIsHasScroll_1, thePrinter.IsHasScroll(1).TheBool, logFileName, "有胶片", "无胶片");

                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnIsHasScroll_1);
            }
            catch (Exception err)
            {
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnIsHasScroll_1), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }

        /// <summary>
        /// Index 2 of IsDoorBlock gives the door-closed state; index 1 is used by btnIsDoorOpen.
        /// </summary>
        private void btnIsDoorBlock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnIsDoorBlock))
                    return;

                string msg = AutoTestCommon.CalculTestCount(testRslt, btnIsDoorBlock, thePrinter.IsDoorBlock(2).TheBool, logFileName, "门关状态正常", "门关状态异常");

                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnIsDoorBlock);
            }
            catch (Exception err)
            {
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnIsDoorBlock), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }

        private void btnIsHasScroll_2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2D.SwitchBtn(listSelect, btnIsHasScroll_2))
                    return;

                string msg = AutoTestCommon.CalculTestCount(testRslt, btnIsHasScroll_2, thePrinter.IsHasScroll(2).TheBool, logFileName, "有胶片", "无胶片");

                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, msg + "\r\n");

                ctucSDP_2D.JudgeCirTestingBtnStatus(listSelect, btnIsHasScroll_2);
            }
            catch (Exception err)
            {
                string btnContent = Common.RemoveLastChar(Common.GetBtnText(btnIsHasScroll_2), "√");
                Common.UpdateMsgTxt(ucsmSDP_2D.lbMsg, btnContent + "操作异常：" + err.Message);
            }
        }
        /// <summary>
        /// Called from background threads (Init and OpenCOM), so all control changes go through
        /// Dispatcher.Invoke. The port name is saved in both branches, so the next start tries it
        /// first.
        /// </summary>
        public void AfterInitProcess()
        {
            if (thePrinter.IsFindCOM)
            {
                // The stop button starts disabled and the function group depends on the barcode,
                // so opening the port alone does not unlock testing.
                Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：" + thePrinter.UsingCOM + "）");
                    ctucSDP_2D.btnStopTest.IsEnabled = false;
                    // The function buttons open once a barcode has been entered.
                    Common.switch_button_state(gbFunc, !string.IsNullOrEmpty(strBarCode));
                    // Re-disabled because the previous line may have enabled the whole group.
                    btnIsTakeAwayScroll.IsEnabled = false;

                    ucbcocSDP_2D.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_2D.btnSwitchCOM.Content = "关闭串口";
                    ucbcocSDP_2D.btnStartWork.IsEnabled = true;
                }));
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(gbFunc, false);
                    ucbcocSDP_2D.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_2D.btnSwitchCOM.Content = "打开串口";

                    ucbcocSDP_2D.btnStartWork.IsEnabled = true;
                }));
                // The wrapper's Msg is shown from the calling background thread, after the UI has
                // been reset to its closed-port state.
                MessageBox.Show(thePrinter.Msg);
            }

            // The port name is written whether or not the port was found.
            System.IO.File.WriteAllText(LastComPath, thePrinter.UsingCOM);
        }

        /// <summary>
        /// Runs on the thread started by the open-port button. A wrapper that already exists is
        /// reused through FindCOM with the saved name; otherwise one is built the same way Init
        /// does it.
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                string lastCom = Common.GetLastCom(LastComPath);
                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(lastCom))
                    {
                        thePrinter = new SDP_2D_Class(lastCom);
                        //如果上次存储的COM号，二次打开串口失败，则重新创建对象
                        if (!thePrinter.IsFindCOM)
                        {
                            thePrinter = null;
                            thePrinter = new SDP_2D_Class();
                        }
                    }
                    else
                        thePrinter = new SDP_2D_Class();
                }
                else
                    thePrinter.FindCOM(lastCom);

                // AfterInitProcess re-enables the switch button and sets its label from IsFindCOM,
                // which undoes the opening state set by the click handler.
                AfterInitProcess();
            }
            catch (Exception err)
            {
                // Only the switch button is restored here; gbFunc stays disabled from the click
                // handler.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ucbcocSDP_2D.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_2D.btnSwitchCOM.Content = "打开串口";
                }));
                // The saved port name is removed, so the next attempt does not try that port
                // first.
                Common.DeleteComRecordFile(LastComPath, err.Message);
                log.WriteLog(logFileName, "查找串口出错：" + err.Message);

                MessageBox.Show(err.Message);
            }
        }
    }
}
