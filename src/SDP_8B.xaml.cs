/*
 * Runs a WPF child window that tests a printer reached over an ink serial port and a paper serial
 * port, both by hand and in a timed loop, counting each test's attempts, successes and failures in
 * a TestResult. Window_Loaded starts Init on a background thread. Init tries the ports saved in
 * the last-port file before falling back to the parameterless printer constructor, then calls
 * AfterInitProcess, which sets the caption, saves the ports and shows only the buttons that fit
 * the variant and the ports found. Entering a barcode enables the function buttons and names the
 * log file. Each test button's handler queries thePrinter, updates testRslt, shows the result and
 * logs it. A window-message hook closes the ports and stops the loop when a port in use is
 * unplugged, and the Closing handler removes that hook.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Xceed.Wpf.Toolkit;
using System.Runtime.InteropServices;

using JuDingPrinter;
using JuDingPrinter.Common;
using JuDingPrinter.Interface;
using System.Windows.Interop;
using System.IO;
using System.Windows.Controls;
using JuDingPrinter.SDP_8B;
using MessageBox = System.Windows.MessageBox;

namespace testInterface
{
    /// <summary>
    /// SDP_8B.xaml 的交互逻辑
    /// </summary>
    public partial class SDP_8B : ChildWindow
    {
        /// <summary>
        /// The printer object shared by every handler. It is null until Init or OpenCOM creates it,
        /// and it is used both on the UI thread and on the background threads that run Init,
        /// OpenCOM and AfterInitProcess.
        /// </summary>
        JuDingPrinter.SDP_8B.SDP_8B_Class thePrinter;
        /// <summary>
        /// Static, so one trimmed barcode is shared by every instance of this window. A blank entry
        /// resets it to empty.
        /// </summary>
        private static string strBarCode = string.Empty;    //进行测试的条码
        /// <summary>
        /// Default log name until a barcode is entered. The barcode handler then replaces it, so
        /// each barcode gets its own log. For example, barcode A1 on a non-2.0 printer gives
        /// SDP_8B_条码A1检测日志.log.
        /// </summary>
        private string logFileName = "SDP_8B检测日志.log"; 
        /// <summary>
        /// Text file in the application folder holding the last ports as "ink|paper".
        /// AfterInitProcess writes it, and Init and OpenCOM read it and split it on the bar in that
        /// same order.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_8B_LastUsingCom.txt"; 

        /// <summary>
        /// Base caption. Init changes the prefix to SDP_8B_2 for a 2.0 printer, and
        /// AfterInitProcess appends the port details in brackets.
        /// </summary>
        private string title = "SDP_8B 测试工具 V1.5";

        /// <summary>
        /// Stays true unless WndProc sees WM_CLOSE_CHILD. When it is false, the Closing handler
        /// skips the confirmation question and Common.FlushMemory, but it still closes the ports
        /// and removes the hook.
        /// </summary>
        private bool closeSelf = true;
        /// <summary>
        /// Pause handed to the loop routine, in milliseconds. The start handler sets it from the
        /// interval combo box in seconds times 1000, so 3 becomes 3000, the same as this default.
        /// </summary>
        public int interval = 3000;

        /// <summary>
        /// 选中的测试项
        /// </summary>
        List<Button> listSelect = new List<Button>();
        ///测试结果
        TestResult testRslt = new TestResult();  

        /// <summary>
        /// Window handed to AutoTestCommon.TestInterface on each loop pass. This class reads it but
        /// does not assign it anywhere.
        /// </summary>
        public SDP_8B instance = null;
   
        /// <summary>
        /// One session's counters, three per test: attempts, successes and failures, each labelled
        /// by a Description attribute. The start handler replaces the whole object, so every loop
        /// begins from zero. The stop handler passes the property list from
        /// ReflectCommon.GetClassProperties to PrintTestResult to build the summary. Some handlers
        /// change the counters directly; others hand this object and their button to
        /// AutoTestCommon.CalculTestCount.
        /// </summary>
        public class TestResult
        {
            /// <summary>
            /// 计划测试总数
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            /// <summary>
            /// 实际测试总数
            /// </summary>
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }

            /// <summary>
            /// 墨水451测试次数
            /// </summary>
            [Description("墨水451测试次数")]
            public int Ink451Count { get; set; }
            /// <summary>
            /// 墨水451测试成功次数
            /// </summary>
            [Description("墨水451测试成功次数")]
            public int Ink451SuccessCount { get; set; }
            /// <summary>
            /// 墨水451测试失败次数
            /// </summary>
            [Description("墨水451测试失败次数")]
            public int Ink451FailCount { get; set; }

            /// <summary>
            /// 墨水7280(1)测试次数
            /// </summary>
            [Description("墨水7280(1)测试次数")]
            public int Ink7280_1Count { get; set; }
            /// <summary>
            /// 墨水7280(1)测试成功次数
            /// </summary>
            [Description("墨水7280(1)测试成功次数")]
            public int Ink7280_1SuccessCount { get; set; }
            /// <summary>
            /// 墨水7280(1)测试失败次数
            /// </summary>
            [Description("墨水7280(1)测试失败次数")]
            public int Ink7280_1FailCount { get; set; }

            /// <summary>
            /// 墨水7280(2)测试次数
            /// </summary>
            [Description("墨水7280(2)测试次数")]
            public int Ink7280_2Count { get; set; }
            /// <summary>
            /// 墨水7280(2)测试成功次数
            /// </summary>
            [Description("墨水7280(2)测试成功次数")]
            public int Ink7280_2SuccessCount { get; set; }
            /// <summary>
            /// 墨水7280(2)测试失败次数
            /// </summary>
            [Description("墨水7280(2)测试失败次数")]
            public int Ink7280_2FailCount { get; set; }

            /// <summary>
            /// 废墨测试次数
            /// </summary>
            [Description("废墨测试次数")]
            public int WastedInkCount { get; set; }
            /// <summary>
            /// 废墨测试成功次数
            /// </summary>
            [Description("废墨测试成功次数")]
            public int WastedInkSuccessCount { get; set; }
            /// <summary>
            /// 废墨测试失败次数
            /// </summary>
            [Description("废墨测试失败次数")]
            public int WastedInkFailCount { get; set; }


            /// <summary>
            /// 加墨故障测试次数
            /// </summary>
            [Description("加墨故障测试次数")]
            public int AddInkFaultCount { get; set; }
            /// <summary>
            /// 加墨故障测试成功次数
            /// </summary>
            [Description("加墨故障测试成功次数")]
            public int AddInkFaultSuccessCount { get; set; }
            /// <summary>
            /// 加墨故障测试失败次数
            /// </summary>
            [Description("加墨故障测试失败次数")]
            public int AddInkFaultFailCount { get; set; }

            /// <summary>
            /// 复位墨系统测试次数
            /// </summary>
            [Description("复位墨系统测试次数")]
            public int ResetInkSystemCount { get; set; }
            /// <summary>
            /// 复位墨系统测试成功次数
            /// </summary>
            [Description("复位墨系统测试成功次数")]
            public int ResetInkSystemSuccessCount { get; set; }
            /// <summary>
            /// 复位墨系统测试失败次数
            /// </summary>
            [Description("复位墨系统测试失败次数")]
            public int ResetInkSystemFailCount { get; set; }

            /// <summary>
            /// 纸盒7280(1)测试次数
            /// </summary>
            [Description("纸盒7280(1)测试次数")]
            public int Paper7280_1Count { get; set; }
            /// <summary>
            /// 纸盒7280(1)测试成功次数
            /// </summary>
            [Description("纸盒7280(1)测试成功次数")]
            public int Paper7280_1SuccessCount { get; set; }
            /// <summary>
            /// 纸盒7280(1)测试失败次数
            /// </summary>
            [Description("纸盒7280(1)测试失败次数")]
            public int Paper7280_1FailCount { get; set; }

            /// <summary>
            /// 纸盒7280(2)测试次数
            /// </summary>
            [Description("纸盒7280(2)测试次数")]
            public int Paper7280_2Count { get; set; }
            /// <summary>
            /// 纸盒7280(2)测试成功次数
            /// </summary>
            [Description("纸盒7280(2)测试成功次数")]
            public int Paper7280_2SuccessCount { get; set; }
            /// <summary>
            /// 纸盒7280(2)测试失败次数
            /// </summary>
            [Description("纸盒7280(2)测试失败次数")]
            public int Paper7280_2FailCount { get; set; }

            /// <summary>
            /// 纸盒451(1)测试次数
            /// </summary>
            [Description("纸盒451(1)测试次数")]
            public int Paper451_1Count { get; set; }
            /// <summary>
            /// 纸盒451(1)测试成功次数
            /// </summary>
            [Description("纸盒451(1)测试成功次数")]
            public int Paper451_1SuccessCount { get; set; }
            /// <summary>
            /// 纸盒451(1)测试失败次数
            /// </summary>
            [Description("纸盒451(1)测试失败次数")]
            public int Paper451_1FailCount { get; set; }

            /// <summary>
            /// 纸盒451(2)测试次数
            /// </summary>
            [Description("纸盒451(2)测试次数")]
            public int Paper451_2Count { get; set; }
            /// <summary>
            /// 纸盒451(2)测试成功次数
            /// </summary>
            [Description("纸盒451(2)测试成功次数")]
            public int Paper451_2SuccessCount { get; set; }
            /// <summary>
            /// 纸盒451(2)测试失败次数
            /// </summary>
            [Description("纸盒451(2)测试失败次数")]
            public int Paper451_2FailCount { get; set; }

            /// <summary>
            /// 机前站人测试次数
            /// </summary>
            [Description("机前站人测试次数")]
            public int IsSomeStandFrontCount { get; set; }
            /// <summary>
            /// 机前站人测试成功次数
            /// </summary>
            [Description("机前站人测试成功次数")]
            public int IsSomeStandFrontSuccessCount { get; set; }
            /// <summary>
            /// 机前站人测试失败次数
            /// </summary>
            [Description("机前站人测试失败次数")]
            public int IsSomeStandFrontFailCount { get; set; }

            /// <summary>
            /// 复位纸系统测试次数
            /// </summary>
            [Description("复位纸系统测试次数")]
            public int ResetPaperSystemCount { get; set; }
            /// <summary>
            /// 复位纸系统测试成功次数
            /// </summary>
            [Description("复位纸系统测试成功次数")]
            public int ResetPaperSystemSuccessCount { get; set; }
            /// <summary>
            /// 复位纸系统测试失败次数
            /// </summary>
            [Description("复位纸系统测试失败次数")]
            public int ResetPaperSystemFailCount { get; set; }

            /// <summary>
            /// LED1灯测试次数
            /// </summary>
            [Description("LED1灯测试次数")]
            public int LED1Count { get; set; }
            /// <summary>
            /// LED1灯测试成功次数
            /// </summary>
            [Description("LED1灯测试成功次数")]
            public int LED1SuccessCount { get; set; }
            /// <summary>
            /// LED1灯测试失败次数
            /// </summary>
            [Description("LED1灯测试失败次数")]
            public int LED1FailCount { get; set; }

            /// <summary>
            /// LED2灯测试次数
            /// </summary>
            [Description("LED2灯测试次数")]
            public int LED2Count { get; set; }
            /// <summary>
            /// LED2灯测试成功次数
            /// </summary>
            [Description("LED2灯测试成功次数")]
            public int LED2SuccessCount { get; set; }
            /// <summary>
            /// LED2灯测试失败次数
            /// </summary>
            [Description("LED2灯测试失败次数")]
            public int LED2FailCount { get; set; }

            /// <summary>
            /// LED3灯测试次数
            /// </summary>
            [Description("LED3灯测试次数")]
            public int LED3Count { get; set; }
            /// <summary>
            /// LED3灯测试成功次数
            /// </summary>
            [Description("LED3灯测试成功次数")]
            public int LED3SuccessCount { get; set; }
            /// <summary>
            /// LED3灯测试失败次数
            /// </summary>
            [Description("LED3灯测试失败次数")]
            public int LED3FailCount { get; set; }

            /// <summary>
            /// 开451纸灯测试次数
            /// </summary>
            [Description("开451纸灯测试次数")]
            public int Open451PaperLightCount { get; set; }
            /// <summary>
            /// 开451纸灯测试成功次数
            /// </summary>
            [Description("开451纸灯测试成功次数")]
            public int Open451PaperLightSuccessCount { get; set; }
            /// <summary>
            /// 开451纸灯测试失败次数
            /// </summary>
            [Description("开451纸灯测试失败次数")]
            public int Open451PaperLightFailCount { get; set; }

            /// <summary>
            /// 关451纸灯测试次数
            /// </summary>
            [Description("关451纸灯测试次数")]
            public int Close451PaperLightCount { get; set; }
            /// <summary>
            /// 关451纸灯测试成功次数
            /// </summary>
            [Description("关451纸灯测试成功次数")]
            public int Close451PaperLightSuccessCount { get; set; }
            /// <summary>
            /// 关451纸灯测试失败次数
            /// </summary>
            [Description("关451纸灯测试失败次数")]
            public int Close451PaperLightFailCount { get; set; }

            /// <summary>
            /// 导光板切换测试次数
            /// </summary>
            [Description("导光板切换测试次数")]
            public int SwitchLightCount { get; set; }
            /// <summary>
            /// 导光板切换测试成功次数
            /// </summary>
            [Description("导光板切换测试成功次数")]
            public int SwitchLightSuccessCount { get; set; }
            /// <summary>
            /// 导光板切换测试失败次数
            /// </summary>
            [Description("导光板切换测试失败次数")]
            public int SwitchLightFailCount { get; set; }

        }


        #region 控制关闭和热拔插
        /// <summary>
        /// Message number that WndProc checks. When it arrives, closeSelf is cleared so the next
        /// close happens without the question.
        /// </summary>
        private static int WM_CLOSE_CHILD = 170;
        /// <summary>
        /// Win32 call that returns the handle of the window currently in the foreground. The
        /// constructor stores its result in childHwnd.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Foreground window handle taken when the constructor runs. This class stores it but does
        /// not read it again.
        /// </summary>
        public IntPtr childHwnd;
        /// <summary>
        /// Width and height as they stand in the constructor, after InitializeComponent has applied
        /// the XAML values. This class stores them but does not use them afterwards.
        /// </summary>
        public double childWidth;
        public double childHeight;
        /// <summary>
        /// Fixed head of the Win32 DEV_BROADCAST_PORT record. Only its size is used here, as the
        /// offset where the port name string starts after the three 32-bit fields.
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }

        /// <summary>
        /// The Win32 WM_DEVICECHANGE message. WndProc acts on it only when wParam is the
        /// remove-complete event.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219;
        /// <summary>
        /// Arrival event, declared but not checked anywhere. After plugging a device back in, the
        /// user reopens the ports with the switch button.
        /// </summary>
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;

        /// <summary>
        /// Device type that the broadcast header reports for a serial or parallel port. Every other
        /// device type is ignored.
        /// </summary>
        public const UInt32 DBT_DEVTYP_PORT = 0x00000003;

        /// <summary>
        /// Common header at the start of every device-change broadcast. It is read first so
        /// non-port devices can be dropped before the name is read.
        /// </summary>
        struct DEV_BROADCAST_HDR
        {
            public UInt32 dbch_size;
            public UInt32 dbch_devicetype;
            public UInt32 dbch_reserved;
        }
        /// <summary>
        /// Hook added in Window_Loaded and removed in Closing. It returns IntPtr.Zero on every path
        /// and never sets handled, so every message still reaches normal processing. Any exception
        /// is caught and shown in lbMsg instead of escaping into the message loop.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {

                // This only flips the flag. The close itself comes from elsewhere, and Closing
                // then skips the question.
                if (msg == WM_CLOSE_CHILD)
                {
                    closeSelf = false;
                }

                #region 串口被拔出

                if (msg == WM_DEVICE_CHANGE)
                {
                    // Only a completed removal is acted on. An arrival or any other device event
                    // passes straight through to the final return.
                    if ((int)wParam == DBT_DEVICE_REMOVE_COMPLETE)
                    {
                       // lParam points at the broadcast record. Its header gives the device type
                       // before anything port-specific is read.
                       DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                       if (hdr.dbch_devicetype != DBT_DEVTYP_PORT)
                       {
                           return IntPtr.Zero;
                       }
                       
                        // Before Init or OpenCOM has made a printer there is no port to compare
                        // against, so the removal is ignored.
                        if (thePrinter == null)
                            return IntPtr.Zero;

                       // The UTF-16 port name follows the fixed head, so it is read 12 bytes past
                       // lParam, the size of three 32-bit fields. The result is a name such as
                       // COM3, compared next with the printer's ports.
                       string port = Marshal.PtrToStringUni((IntPtr)(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));

                       // Unplugging some unrelated port leaves this window untouched. Only the ink
                       // port or the paper port in use triggers the shutdown below.
                       if (port != thePrinter.UsingInkCOM && port != thePrinter.UsingPaperCOM)
                       {
                           return IntPtr.Zero;
                       }
                        // With at least one port marked found, a running loop is stopped first,
                        // then the ports are closed. The switch button is relabelled and the
                        // function buttons are disabled, the same end state as pressing the close
                        // button.
                        if (thePrinter.IsFindInkCOM || thePrinter.IsFindPaperCOM)
                        {
                            if (ctucSDP_8B.isCircleTesting)
                            {
                                // Takes the same path as the stop button: it waits on a background
                                // thread for the loop to finish, then logs and shows the totals.
                                CtucSDP_8B_StopCircleTestEvent(null, null);
                            }
                            
                            Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, "串口设备被拔出，自动关闭串口！");
                            thePrinter.CloseCOM();
                            ucbcocSDP_8B.btnSwitchCOM.Content = "打开串口";
                            // Function buttons go off while the switch button is re-enabled, so
                            // reopening the port is the only action left.
                            Common.switch_button_state(gbFunc, false);
                            ucbcocSDP_8B.btnSwitchCOM.IsEnabled = true;
                            // The caption goes back to the bare title, dropping the port names
                            // that AfterInitProcess appended.
                            this.Caption = title;

                        }
                        else
                        {
                            // Neither port is marked found, so nothing is closed and only the
                            // notice is shown.
                            Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, "串口设备被拔出！");
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception text is shown in lbMsg, and the method still reaches the final
                // return of zero.
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, "WndProc处理函数异常：" +  ex.Message);
            }
            return IntPtr.Zero;
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public SDP_8B()
        {
            // Must run first, because every handler attached below belongs to a control that it
            // creates.
            InitializeComponent();
            // The Closing handler asks for confirmation, closes the ports and removes the message
            // hook.
            this.Closing += new System.EventHandler<System.ComponentModel.CancelEventArgs>(SDP_8B_Closing);
            // Placeholder caption while Init searches. UpdateWindowTitle replaces it once
            // AfterInitProcess runs.
            this.Caption = "自动寻找串口中...";

            // Everything in the window grid is switched off while the ports are being searched.
            // The stop handler is the place that switches the grid back on.
            Common.switch_button_state(gridSDP_8B, false);
            childHwnd = GetForegroundWindow();
            childWidth = this.Width;
            childHeight = this.Height;

            //开始循环测试
            ctucSDP_8B.StartCircleTestEvent += new CircleTestUsrCtl.StartCircleTestDele(CtucSDP_8B_StartCircleTestEvent);
            //停止循环测试
            ctucSDP_8B.StopCircleTestEvent += new CircleTestUsrCtl.StopCircleTestDele(CtucSDP_8B_StopCircleTestEvent);
            //执行任务
            ctucSDP_8B.DoRealWorkEvent += new CircleTestUsrCtl.DoRealWorkDele(CtucSDP_8B_DoRealWorkEvent);
            //全选
            ctucSDP_8B.SelectAllEvent += new CircleTestUsrCtl.SelectAllDele(CtucSDP_8B_SelectAllEvent);
            // Each event of the looping control is routed to a handler in this window. The control
            // decides when to raise them.
            ctucSDP_8B.UnSelectAllEvent += new CircleTestUsrCtl.UnSelectAllDele(CtucSDP_8B_UnSelectAllEvent);

            //处理扫描枪录入条码事件
            ucbcocSDP_8B.InputBarCodeEvent += new UsrCtlBarCodeOpenCom.InputBarCodeDele(UcbcocSDP_8B_InputBarCodeEvent);
            //处理打开串口事件
            ucbcocSDP_8B.SwitchComEvent += new UsrCtlBarCodeOpenCom.SwitchComDele(UcbcocSDP_8B_SwitchComEvent);
        }

        #region 串口打开，条码输入操作处理事件

        /// <summary>
        /// 打开或关闭串口处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UcbcocSDP_8B_SwitchComEvent(object sender, RoutedEventArgs e)
        {

            // The button caption doubles as the state. A caption starting with 打开 means the ports
            // are closed and this click opens them; any other caption means they are open and this
            // click closes them.
            if (ucbcocSDP_8B.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                // The button is disabled and relabelled for the duration of the search, so a
                // second click cannot start a second OpenCOM thread.
                ucbcocSDP_8B.btnSwitchCOM.IsEnabled = false;
                ucbcocSDP_8B.btnSwitchCOM.Content = "正在打开串口";
                Common.switch_button_state(gbFunc, false);

                // The port search runs on a background thread so the window stays responsive.
                // OpenCOM and AfterInitProcess push their control changes back through the
                // Dispatcher. IsBackground keeps the thread from holding the process open on exit.
                Thread t = new Thread(OpenCOM);
                t.IsBackground = true;
                t.Start();

            }
            else
            {
                // The close path runs entirely on the UI thread. It leaves the window in the same
                // state as an unplugged port: closed ports, function buttons off, switch button
                // offering 打开串口, bare title.
                thePrinter.CloseCOM();
                ucbcocSDP_8B.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(gbFunc, false);
                ucbcocSDP_8B.btnSwitchCOM.IsEnabled = true;
                this.Caption = title;
            }
        }

        /// <summary>
        /// 录入条码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UcbcocSDP_8B_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            // Trimmed so that a barcode made only of spaces counts as empty.
            strBarCode = ucbcocSDP_8B.txtBarCode.Text.Trim();
            // With no barcode the function buttons stay off and the stored barcode is cleared, but
            // the start button is still enabled.
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                Common.switch_button_state(gbFunc, false);
                ucbcocSDP_8B.btnStartWork.IsEnabled = true;
            }
            else
            {
                Common.switch_button_state(gbFunc, true);
                //放开循环开始测试
                ucbcocSDP_8B.btnStartWork.IsEnabled = true;
                // The log name carries the variant and the barcode. For example, barcode X9 on a
                // 2.0 printer gives SDP_8B_2_条码X9检测日志.log. With no printer yet, the SDP_8B prefix
                // is used.
                logFileName = (thePrinter != null && thePrinter.IsVerson_2_0 == true ? "SDP_8B_2" : "SDP_8B") + "_条码" + strBarCode + "检测日志.log";
            }
        }
        #endregion

        #region 自动测试处理

        /// <summary>
        /// 取消全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CtucSDP_8B_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            // Passes the full button list and the selection to the shared helper with false.
            // listAllBtns is null until Init has filled it.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CtucSDP_8B_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            // Same helper with true, applied to every button in listAllBtns and to listSelect.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }

        /// <summary>
        /// 在测试过程中执行对应的接口操作
        /// </summary>
        void CtucSDP_8B_DoRealWorkEvent()
        {
            //不是2.0版本的，如果没有找到墨水串口，把相关的按键摘除
            if (thePrinter.IsVerson_2_0 == false)
            {
                // Not reached for a 2.0 printer. Without the ink port, the six ink buttons are
                // unmarked and taken out of listSelect. They stay out until select-all or
                // AddOrDelButtons rebuilds the selection, so later passes skip them as well.
                if (thePrinter.IsFindInkCOM == false)
                {
                    List<Button> inkBtns = new List<Button>();
                    inkBtns.Add(btnInk451);
                    inkBtns.Add(btnInk7280_1);
                    inkBtns.Add(btnInk7280_2);
                    inkBtns.Add(btnWastedInk);
                    inkBtns.Add(btnAddInkFault);
                    inkBtns.Add(btnResetInkSystem);

                    foreach (Button btn in inkBtns)
                    {
                        AutoTestCommon.UnSelectBtn(btn);
                        this.listSelect.Remove(btn);
                    }
                    Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, "未能找到墨水串口，不进行墨水相关接口测试！！！" + "\r\n");
                }

                // The same pruning for the paper port. The LED, 451 paper light and light-guide
                // buttons count as paper tests here, eleven buttons in all.
                if (thePrinter.IsFindPaperCOM == false)
                {
                    List<Button> paperBtns = new List<Button>();
                    paperBtns.Add(btnPaper7280_1);
                    paperBtns.Add(btnPaper7280_2);
                    paperBtns.Add(btnPaper451_1);
                    paperBtns.Add(btnPaper451_2);
                    paperBtns.Add(btnIsSomeStandFront);
                    paperBtns.Add(btnResetPaperSystem);
                    paperBtns.Add(btnLED1);
                    paperBtns.Add(btnLED2);
                    paperBtns.Add(btnLED3);
                    paperBtns.Add(btnSwitch451PaperLight);
                    paperBtns.Add(btnSwitchLight);

                    foreach (Button btn in paperBtns)
                    {
                        AutoTestCommon.UnSelectBtn(btn);
                        this.listSelect.Remove(btn);
                    }
                    Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, "未能找到纸张串口，不进行纸张相关接口测试！！！" + "\r\n");
                }
            }

            // Hands the pruned selection, instance and the interval in milliseconds to the shared
            // loop routine. This handler runs once for each pass the looping control raises.
            AutoTestCommon.TestInterface<SDP_8B>(listSelect, instance, interval);
        }

        /// <summary>
        /// 停止所有循环测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CtucSDP_8B_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            ctucSDP_8B.isStop = true;
            // The control is told to stop, but the pass in progress may still be running. The
            // thread below therefore waits on isRunning before touching the UI or reading the
            // counters.
            ctucSDP_8B.StopCircleTest();
     
            // The wait runs off the UI thread, so the window keeps processing messages while the
            // loop winds down. It is a background thread, so it does not keep the application
            // alive.
            Thread t = new Thread(() =>
            {
                // Polls every millisecond until the looping control reports that it has stopped
                // running.
                while (ctucSDP_8B.isRunning)
                {
                    Thread.Sleep(1);
                }

                // Every UI change and the summary build are marshalled to the window's thread.
                // Invoke blocks this waiting thread until they have finished.
                this.Dispatcher.Invoke
                (
                    new Action
                    (
                        delegate()
                        {
                            // The grid that the start handler disabled for the run is switched
                            // back on.
                            Common.switch_button_state(gridSDP_8B, true);
                            // A port closed meanwhile (device unplugged) keeps the function
                            // buttons disabled.
                            Common.switch_button_state(gbFunc, thePrinter.IsFindInkCOM || thePrinter.IsFindPaperCOM);

                            // The planned and actual round counts come from the looping control.
                            // They are copied in just before the summary, so they match the end of
                            // the run.
                            testRslt.testCount = ctucSDP_8B.testCount;
                            testRslt.realTestCount = ctucSDP_8B.realTestCount;

                            // The summary text is built from the property list that
                            // ReflectCommon.GetClassProperties returns for testRslt, including the
                            // two round counts just set.
                            string rslt = ctucSDP_8B.PrintTestResult(ReflectCommon.GetClassProperties<TestResult>(testRslt));

                            // The same text is logged under the barcode's log file and then shown
                            // in a blocking message box.
                            log.WriteLog(logFileName, rslt);
                            // The stop button is disabled, because the loop it controls has ended.
                            ctucSDP_8B.btnStopTest.IsEnabled = false;
                            MessageBox.Show(rslt);
                        }
                    )
                );
            });

            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// 开始循环测试
        /// </summary>
        void CtucSDP_8B_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // Either port alone is enough to start. The loop prunes the tests of the missing side
            // on every pass.
            if (thePrinter.IsFindPaperCOM == false &&
               thePrinter.IsFindInkCOM == false)
            {
                MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                return;
            }

            // An empty selection would give the loop nothing to run, so the start is refused with
            // a message.
            if (listSelect.Count <= 0)
            {
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
                return;
            }

            // The combo box items hold whole seconds as text. For example, an item of 5 gives an
            // interval of 5000 ms.
            interval = int.Parse(ctucSDP_8B.cbboxTestInterval.SelectedItem.ToString());
            interval = interval * 1000;

            // A fresh TestResult for each session, so counts from an earlier run never mix into
            // this summary.
            testRslt = new TestResult();

            // The grid stays disabled for the whole run. Only the stop handler switches it back
            // on.
            Common.switch_button_state(gridSDP_8B, false);
            ctucSDP_8B.StartCircleTest();
        }
        #endregion

        #region 窗口关闭处理
        /// <summary>
        /// 窗口关闭事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDP_8B_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A close that follows WM_CLOSE_CHILD skips both the question and the memory flush.
            if (this.closeSelf)
            {
                // The prompt names the variant found; without a printer object it names SDP_8B.
                MessageBoxResult result = MessageBox.Show("确定要关闭" + (thePrinter != null && thePrinter.IsVerson_2_0 == true ? "SDP_8B_2" : "SDP_8B") + "测试工具?", "提示", MessageBoxButton.YesNo);
                // Answering No cancels the close and leaves the ports open and the hook in place.
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }

                Common.FlushMemory();
            }
            // The ports are released, so a panel opened after this one can open them again.
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }

            (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).RemoveHook(WndProc);

        }
        #endregion

        #endregion

        #region 初始化窗口相关
       
      /// <summary>
        /// 更新窗口标题
        /// </summary>
        /// <param name="msg"></param>
        private void UpdateWindowTitle(string msg)
        {
            // Dispatcher.Invoke lets Init and OpenCOM, which run on background threads, set the
            // caption. It blocks the caller until the UI thread has applied it, so captions appear
            // in call order.
            this.Dispatcher.Invoke
            (
                new Action
                (
                    delegate()
                    {
                        this.Caption = msg;
                    }
                )
            );
        }

      /// <summary>
      /// Every test button this window may offer. Init fills it with seventeen buttons, and
      /// AddOrDelButtons rebuilds it for the detected variant. The select-all helpers and the
      /// loop's selection both start from it.
      /// </summary>
      List<Button> listAllBtns = null; 
        /// <summary>
        /// 实例化打印机
        /// </summary>
        private void Init()
        {
            // Runs on the background thread started by Window_Loaded. Any exception, including one
            // from a printer constructor, falls to the catch at the end, which resets the switch
            // button and reports the error.
            try
            {
                // Built before any printer exists, so the select-all setting can be applied at
                // once. AddOrDelButtons replaces this list after the port search.
                listAllBtns = new List<Button>();
                listAllBtns.Add(btnInk451);
                listAllBtns.Add(btnInk7280_1);
                listAllBtns.Add(btnInk7280_2);
                listAllBtns.Add(btnWastedInk);
                listAllBtns.Add(btnAddInkFault);
                listAllBtns.Add(btnResetInkSystem);
                listAllBtns.Add(btnPaper7280_1);
                listAllBtns.Add(btnPaper7280_2);
                listAllBtns.Add(btnPaper451_1);
                listAllBtns.Add(btnPaper451_2);
                listAllBtns.Add(btnIsSomeStandFront);
                listAllBtns.Add(btnResetPaperSystem);
                listAllBtns.Add(btnLED1);
                listAllBtns.Add(btnLED2);
                listAllBtns.Add(btnLED3);
                listAllBtns.Add(btnSwitch451PaperLight);
                listAllBtns.Add(btnSwitchLight);

                //判断是否默认全选
                if (AutoTestCommon.GetCheckBoxValue(ctucSDP_8B.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }

                //先尝试重记录文件中获取上次使用的串口
                string strLastPort = string.Empty;
                // A one-slot placeholder, replaced by the result of Split whenever the record file
                // can be read.
                string[] comPorts = new string[1];
                try
                {
                    // Any failure reading the record, such as a missing file, is treated as having
                    // no saved ports.
                    strLastPort = Common.GetLastCom(LastComPath);

                    // The record is "ink|paper". For example, COM3|COM4 gives comPorts[0] = COM3
                    // for ink and comPorts[1] = COM4 for paper, the order AfterInitProcess writes.
                    comPorts = strLastPort.Split('|');
                }
                catch
                {
                    strLastPort = string.Empty;
                }

                //先尝试上次使用的串口，用于更新界面信息
                if (string.IsNullOrEmpty(strLastPort) == false)
                {
                    // Either saved port is enough to try the two-port constructor first.
                    if (string.IsNullOrEmpty(comPorts[0]) == false || string.IsNullOrEmpty(comPorts[1]) == false)
                    {
                        // The saved ports are tried first. If the object finds neither of them, it
                        // is discarded and the parameterless constructor is used instead.
                        thePrinter = new JuDingPrinter.SDP_8B.SDP_8B_Class(comPorts[0], comPorts[1]);
                        if (thePrinter.IsFindInkCOM == false && thePrinter.IsFindPaperCOM == false)
                        {
                            thePrinter = null;
                            thePrinter = new JuDingPrinter.SDP_8B.SDP_8B_Class();
                        }
                    }
                    else
                    {
                        // Both saved names are empty, so the parameterless constructor is used
                        // directly.
                        thePrinter = new JuDingPrinter.SDP_8B.SDP_8B_Class();
                    }
                }
                else
                {
                    thePrinter = new JuDingPrinter.SDP_8B.SDP_8B_Class();
                }

                if (thePrinter != null)
                {
                    // The caption prefix follows the detected variant, and the V1.5 suffix is kept
                    // for both.
                    title = (thePrinter.IsVerson_2_0 == true ? "SDP_8B_2" : "SDP_8B") + " 测试工具 V1.5";

                    // Passes true for the first start. AfterInitProcess then keeps the function
                    // buttons off until a barcode is entered.
                    AfterInitProcess(true);
                }
                else
                {
                    this.Dispatcher.Invoke
                    (
                        new Action
                        (
                            delegate()
                            {
                                UpdateWindowTitle(title + "（串口：未找到）");
                                Common.switch_button_state(gridSDP_8B, false);
                                ucbcocSDP_8B.btnSwitchCOM.IsEnabled = true;
                                ucbcocSDP_8B.btnSwitchCOM.Content = "打开串口";
                            }
                        )
                    );

                    MessageBox.Show("实例化失败");
                }
            }
            catch (Exception ex)
            {
                // Same reset as a failed search: the caption says no port was found, the grid is
                // switched off, and the switch button offers 打开串口 again.
                this.Dispatcher.Invoke
                (
                    new Action
                    (
                        delegate()
                        {
                            UpdateWindowTitle(title + "（串口：未找到）");
                            Common.switch_button_state(gridSDP_8B, false);
                            ucbcocSDP_8B.btnSwitchCOM.IsEnabled = true;
                            ucbcocSDP_8B.btnSwitchCOM.Content = "打开串口";
                        }
                    )
                );

                // The error message is shown, and then the record path and the error text are
                // passed to Common.DeleteComRecordFile.
                MessageBox.Show("初始化异常：" + ex.Message);
                Common.DeleteComRecordFile(LastComPath, ex.Message);
            }
        }

        /// <summary>
        /// 窗口初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The port search runs on a background thread so loading does not wait for it. The
            // hook after this needs the window's HwndSource, which PresentationSource.FromVisual
            // returns once the window is shown. That is why the hook is added in Loaded rather
            // than in the constructor.
            Thread t = new Thread(Init);
            t.IsBackground = true;
            t.Start();

            //添加事件处理，捕获设备移除事件
            (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).AddHook(WndProc);
        } 
        #endregion

        #region 获取相关信息

        /// <summary>
        /// 获取墨盒名称
        /// </summary>
        private string GetInkBoxName(string no)
        {
            // Maps a box number string to a colour label for the ink messages. It returns an empty
            // string when there is no printer yet.
            string rslt = "";

            if (thePrinter == null)
            {
                return rslt;
            }

            //不是 2.0和2.0 Plus版本的盒子名称按照下面来
            if (thePrinter.IsVerson_2_0 == false)
            {
                //默认彩色盒
                if (int.Parse(no) < 5)
                {
                    // Non-2.0 numbers below 5 use this order, so "3" gives BK. "0" or a negative
                    // number also lands here and gives 未识别墨盒编号. The int.Parse just above throws on
                    // a non-numeric number, and the calling handler's catch counts that as a
                    // failure.
                    switch (no)
                    {
                        case "1":
                            rslt = "C";
                            break;
                        case "2":
                            rslt = "Y";
                            break;
                        case "3":
                            rslt = "BK";
                            break;
                        case "4":
                            rslt = "M";
                            break;
                        default:
                            rslt = "未识别墨盒编号";
                            break;

                    }
                }
                else
                {
                    // Numbers 5 to 9 and 10 to 14 repeat the same colour pattern five apart: 5 and
                    // 10 give PK, 8 and 13 give M. Anything else from 5 upward, such as 15, gives
                    // 未识别墨盒编号.
                    switch (no)
                    {
                        case "8":
                        case "13":
                            rslt = "M";
                            break;
                        case "6":
                        case "11":
                            rslt = "BK";
                            break;
                        case "5":
                        case "10":
                            rslt = "PK";
                            break;
                        case "7":
                        case "12":
                            rslt = "Y";
                            break;
                        case "9":
                        case "14":
                            rslt = "C";
                            break;
                        default:
                            rslt = "未识别墨盒编号";
                            break;

                    }
                }
            }
            else
            {
                // The 2.0 variant has its own order for 1 to 4, so "1" gives BK where the other
                // variant gives C. No number is parsed on this branch, and every other string
                // gives 未识别墨盒编号.
                switch (no)
                {
                    case "1":
                        rslt = "BK";
                        break;
                    case "2":
                        rslt = "Y";
                        break;
                    case "3":
                        rslt = "M";
                        break;
                    case "4":
                        rslt = "C";
                        break;
                    default:
                        rslt = "未识别墨盒编号";
                        break;

                }
            }
            return rslt;
        }

        #endregion

        #region 测试函数
        /// <summary>
        /// 墨水451测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInk451_Click(object sender, RoutedEventArgs e)
        {
            // Sets the pattern most test handlers follow. If SwitchBtn returns true the handler
            // ends before any counter changes. Otherwise the printer is queried, testRslt is
            // updated, and the text is shown and logged, with JudgeCirTestingBtnStatus last.
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnInk451))
                {
                    return;
                }

                // The caption may end with a √ selection mark, so everything from the first √
                // onward is cut. For example, 墨水451√ becomes 墨水451.
                string btnText = Common.GetBtnText(btnInk451);
                //去掉打勾标记
                if (btnText.EndsWith("√"))
                {
                    btnText = btnText.Substring(0, btnText.IndexOf('√'));
                }
                // The attempt is counted before the printer call. If GetInkInfo or GetInkBoxName
                // throws, both the attempt and the failure are recorded.
                testRslt.Ink451Count++;

                // GetInkInfo returns every box the printer reports. This test keeps only boxes 1
                // to 4.
                List<InkBoxInfo> lsInks = thePrinter.GetInkInfo();

                string msg = btnText + "：" + "\r\n";
                foreach (InkBoxInfo ink in lsInks)
                {
                    // Each matching box adds one line with its colour label from GetInkBoxName and
                    // 有墨 or 无墨 from HasInk.
                    if (ink.BoxNumber == "1" || ink.BoxNumber == "2" || ink.BoxNumber == "3" || ink.BoxNumber == "4")
                    {
                        msg += string.Format("墨盒{0}：{1}\r\n", GetInkBoxName(ink.BoxNumber), ink.HasInk == true ? "有墨" : "无墨");
                    }
                }

                // The no-box note is added only when the list is empty. Boxes present but none
                // numbered 1 to 4 leave just the heading line.
                if (!(lsInks.Count > 0))
                {
                    msg += "无墨盒信息" + "\r\n";
                }
                // Success means the query returned without throwing, whatever the ink levels of
                // the boxes.
                testRslt.Ink451SuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg);
                log.WriteLog(logFileName, msg);

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnInk451);
            }
            catch (Exception ex)
            {

                // On a throw only the failure count, the log and the message change.
                // JudgeCirTestingBtnStatus is not reached on this path.
                testRslt.Ink451FailCount++;
                log.WriteLog(logFileName, "墨水451异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, "墨水451异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 墨水7280(1)测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInk7280_1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnInk7280_1))
                {
                    return;
                }
                string btnText = Common.GetBtnText(btnInk7280_1);
                //去掉打勾标记
                if (btnText.EndsWith("√"))
                {
                    btnText = btnText.Substring(0, btnText.IndexOf('√'));
                }

                testRslt.Ink7280_1Count++;

                // The same full query as the 451 test, filtered to a different range of box
                // numbers below.
                List<InkBoxInfo> lsInks = thePrinter.GetInkInfo();

                string msg = btnText + "：" + "\r\n";
                foreach (InkBoxInfo ink in lsInks)
                {
                    // Boxes 5 to 9 belong to this test and go through the second table of
                    // GetInkBoxName. On a 2.0 printer these numbers map to 未识别墨盒编号, and
                    // AddOrDelButtons hides this button there.
                    if (ink.BoxNumber == "5" || ink.BoxNumber == "6" || ink.BoxNumber == "7" || ink.BoxNumber == "8" || ink.BoxNumber == "9")
                    {
                        msg += string.Format("墨盒{0}：{1}\r\n", GetInkBoxName(ink.BoxNumber), ink.HasInk == true ? "有墨" : "无墨");
                    }
                }

                if (!(lsInks.Count > 0))
                {
                    msg += "无墨盒信息" + "\r\n";
                }
                testRslt.Ink7280_1SuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg);
                log.WriteLog(logFileName, msg);

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnInk7280_1);
            }
            catch (Exception ex)
            {
                testRslt.Ink7280_1FailCount++;
                log.WriteLog(logFileName, "墨水7280(1)异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, "墨水7280(1)异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 墨水7280(2)测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInk7280_2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnInk7280_2))
                {
                    return;
                }
                string btnText = Common.GetBtnText(btnInk7280_2);
                //去掉打勾标记
                if (btnText.EndsWith("√"))
                {
                    btnText = btnText.Substring(0, btnText.IndexOf('√'));
                }
                testRslt.Ink7280_2Count++;

                List<InkBoxInfo> lsInks = thePrinter.GetInkInfo();

                string msg = btnText + "：" + "\r\n";
                foreach (InkBoxInfo ink in lsInks)
                {
                    // Boxes 10 to 14, the second group with the same colour pattern as 5 to 9.
                    if (ink.BoxNumber == "10" || ink.BoxNumber == "11" || ink.BoxNumber == "12" || ink.BoxNumber == "13" || ink.BoxNumber == "14")
                    {
                        msg += string.Format("墨盒{0}：{1}\r\n", GetInkBoxName(ink.BoxNumber), ink.HasInk == true ? "有墨" : "无墨");
                    }
                }
                // As in the other ink tests, the note appears only when the printer returned no
                // boxes at all.
                if (!(lsInks.Count > 0))
                {
                    msg += "无墨盒信息" + "\r\n";
                }

                testRslt.Ink7280_2SuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg);
                log.WriteLog(logFileName, msg);

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnInk7280_2);
            }
            catch (Exception ex)
            {
                testRslt.Ink7280_2FailCount++;
                log.WriteLog(logFileName, "墨水7280(2)异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, "墨水7280(2)异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 废墨测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnWastedInk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnWastedInk))
                {
                    return;
                }

                // The counters for this button in testRslt are handled by CalculTestCount, which
                // also builds the text shown.
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnWastedInk, thePrinter.IsWasteInkFull().TheBool, logFileName,"满", "未满");

                // IsWasteInkFull is called inline as an argument, so a throw there skips the
                // helper and goes to the catch below.
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg + "\r\n");

                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnWastedInk);
            }
            catch (Exception ex)
            {
                // The exception path calls the same helper with false, an empty first label and
                // the error text as the second label, the slot that holds 未满 for a normal false
                // reading.
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnWastedInk, false, logFileName, "", "异常：" + ex.Message);
                // Common.RemoveLastChar strips the √ mark here, in place of the Substring cut used
                // by the ink and paper handlers.
                string btnTxt = Common.RemoveLastChar(Common.GetBtnText(btnWastedInk), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 加墨故障测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddInkFault_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnAddInkFault))
                {
                    return;
                }

                // The printer's TheBool goes straight to the helper with a label for true and one
                // for false: 有 when a fault is reported, 无 when none is.
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnAddInkFault, thePrinter.IsAddInkFault().TheBool, logFileName, "有", "无");

                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg + "\r\n");

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnAddInkFault);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnAddInkFault, false, logFileName, "", "异常：" + ex.Message);
                string btnTxt = Common.RemoveLastChar(Common.GetBtnText(btnAddInkFault), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 复位墨系统测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnResetInkSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnResetInkSystem))
                {
                    return;
                }


                // ResetInk's flag picks between the labels 成功 and 失败.
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetInkSystem, thePrinter.ResetInk().TheBool, logFileName,"成功", "失败");

                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg + "\r\n");

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnResetInkSystem);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetInkSystem, false, logFileName, "", "异常：" + ex.Message);
                string btnTxt = Common.RemoveLastChar(Common.GetBtnText(btnResetInkSystem), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 纸盒7280(1)测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPaper7280_1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnPaper7280_1))
                {
                    return;
                }
                string btnText = Common.GetBtnText(btnPaper7280_1);
                //去掉打勾标记
                if (btnText.EndsWith("√"))
                {
                    btnText = btnText.Substring(0, btnText.IndexOf('√'));
                }
                testRslt.Paper7280_1Count++;

                // GetPaperInfo returns every paper position. Only position 1 is reported by this
                // test.
                List<PaperBoxInfo> lsPapers = thePrinter.GetPaperInfo();

                // The heading has no line break. The loop stops at the first match. If no position
                // matches, only the label and colon are shown and logged, and the attempt still
                // counts as a success.
                string msg = btnText + "：";
                foreach (PaperBoxInfo pb in lsPapers)
                {
                    //判断是不是要检测的On line干涉模组
                    if (pb.Pos == "1")
                    {
                        msg += string.Format("{0}\r\n", pb.HasPaper == true ? "有纸" : "无纸");
                        break;
                    }
                }

                testRslt.Paper7280_1SuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg);
                log.WriteLog(logFileName, msg);

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnPaper7280_1);
            }
            catch (Exception ex)
            {
                // A throw from GetPaperInfo is counted as this test's failure and logged under the
                // fixed test name.
                testRslt.Paper7280_1FailCount++;
                log.WriteLog(logFileName, "纸盒7280(1)异常：" + ex.Message);
                string btnTxt = Common.RemoveLastChar(Common.GetBtnText(btnPaper7280_1), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 纸盒7280(2)测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPaper7280_2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnPaper7280_2))
                {
                    return;
                }

                string btnText = Common.GetBtnText(btnPaper7280_2);
                //去掉打勾标记
                if (btnText.EndsWith("√"))
                {
                    btnText = btnText.Substring(0, btnText.IndexOf('√'));
                }

                testRslt.Paper7280_2Count++;

                List<PaperBoxInfo> lsPapers = thePrinter.GetPaperInfo();

                string msg = btnText + "：";
                foreach (PaperBoxInfo pb in lsPapers)
                {
                    // Position 2, matched the same way. Only the first entry with that position is
                    // used.
                    if (pb.Pos == "2")
                    {
                        msg += string.Format("{0}\r\n", pb.HasPaper == true ? "有纸" : "无纸");
                        break;
                    }
                }
                testRslt.Paper7280_2SuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg);
                log.WriteLog(logFileName, msg);

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnPaper7280_2);
            }
            catch (Exception ex)
            {
                testRslt.Paper7280_2FailCount++;
                log.WriteLog(logFileName, "纸盒7280(2)异常：" + ex.Message);
                string btnTxt = Common.RemoveLastChar(Common.GetBtnText(btnPaper7280_2), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 纸盒451(1)测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPaper451_1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnPaper451_1))
                {
                    return;
                }

                string btnText = Common.GetBtnText(btnPaper451_1);
                //去掉打勾标记
                if (btnText.EndsWith("√"))
                {
                    btnText = btnText.Substring(0, btnText.IndexOf('√'));
                }

                testRslt.Paper451_1Count++;

                List<PaperBoxInfo> lsPapers = thePrinter.GetPaperInfo();

                string msg = btnText + "：";
                foreach (PaperBoxInfo pb in lsPapers)
                {
                    // Position 3 holds more than one box, so both Pos and BoxNumber must match.
                    // This test takes box 1 and the next test takes box 2.
                    if (pb.Pos == "3" && pb.BoxNumber == "1")
                    {
                        msg += string.Format("{0}\r\n", pb.HasPaper == true ? "有纸" : "无纸");

                        break;
                    }
                }

                testRslt.Paper451_1SuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg);
                log.WriteLog(logFileName, msg);

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnPaper451_1);
            }
            catch (Exception ex)
            {
                testRslt.Paper451_1FailCount++;
                log.WriteLog(logFileName, "纸盒451(1)异常：" + ex.Message);
                string btnTxt = Common.RemoveLastChar(Common.GetBtnText(btnPaper451_1), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 纸盒451(2)测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPaper451_2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnPaper451_2))
                {
                    return;
                }
                string btnText = Common.GetBtnText(btnPaper451_2);
                //去掉打勾标记
                if (btnText.EndsWith("√"))
                {
                    btnText = btnText.Substring(0, btnText.IndexOf('√'));
                }
                testRslt.Paper451_2Count++;

                List<PaperBoxInfo> lsPapers = thePrinter.GetPaperInfo();

                string msg = btnText + "：";
                foreach (PaperBoxInfo pb in lsPapers)
                {
                    if (pb.Pos == "3" && pb.BoxNumber == "2")
                    {
                        msg += string.Format("{0}\r\n", pb.HasPaper == true ? "有纸" : "无纸");
                        break;
                    }
                }

                testRslt.Paper451_2SuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg);
                log.WriteLog(logFileName, msg);

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnPaper451_2);
            }
            catch (Exception ex)
            {
                testRslt.Paper451_2FailCount++;
                log.WriteLog(logFileName, "纸盒451(2)异常：" + ex.Message);
                string btnTxt = Common.RemoveLastChar(Common.GetBtnText(btnPaper451_2), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 机前站人测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIsSomeStandFront_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnIsSomeStandFront))
                {
                    return;
                }

                // 有人 is shown when the printer reports someone standing in front, 无人 otherwise.
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnIsSomeStandFront, thePrinter.IsSomeoneStandFront().TheBool, logFileName,"有人","无人");
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg + "\r\n");

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnIsSomeStandFront);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnIsSomeStandFront, false, logFileName, "", "异常：" + ex.Message);
                string btnTxt = Common.RemoveLastChar(Common.GetBtnText(btnIsSomeStandFront), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 复位纸系统测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnResetPaperSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnResetPaperSystem))
                {
                    return;
                }

                // ResetPaper's flag picks between 成功 and 失败, the same as the ink system reset.
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetPaperSystem, thePrinter.ResetPaper().TheBool, logFileName, "成功", "失败");

                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg + "\r\n");

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnResetPaperSystem);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetPaperSystem, false, logFileName, "", "异常：" + ex.Message);
                string btnTxt = Common.RemoveLastChar(Common.GetBtnText(btnResetPaperSystem), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }




        /// <summary>
        /// 更改灯状态
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="lightNumber"></param>
        private void TurnOnOffLight(Button btn, string lightNumber)
        {
            // The toggle is driven by the button caption. A caption starting with 开 turns the
            // light on, anything else turns it off. The first character is then flipped whatever
            // the result, so the next press always goes the other way.
            string txt = string.Empty;
            string msg = string.Empty;

            //去掉打勾标记
            txt = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btn), "√");

            // For example, 开LED1√ is stripped to 开LED1, TurnOnLight is called, and the caption
            // becomes 关LED1 without the √ mark.
            if (txt.StartsWith("开"))
            {
                // For both the on and the off call, the IsLight field of the returned LightInfo is
                // the value judged as 成功 or 失败.
                msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn, thePrinter.TurnOnLight(lightNumber).IsLight, logFileName,"成功", "失败");
                Common.SetBtnText(btn, "关" + txt.Substring(1));
            }
            else
            {
                msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn, thePrinter.TurnOffLight(lightNumber).IsLight, logFileName,"成功", "失败");
                Common.SetBtnText(btn, "开" + txt.Substring(1));
            }

            Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg + "\r\n");
        }

        /// <summary>
        /// 第一个灯板测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLED1_Click(object sender, RoutedEventArgs e)
        {

            // All three LED buttons go through LightOperate and differ only in the light number
            // passed.
            LightOperate(btnLED1, "1");
        }
        /// <summary>
        /// Wraps TurnOnOffLight with the selection check, the loop status call and the failure
        /// path. The label is read first, so the catch can name the button even when the printer
        /// call throws.
        /// </summary>
        private void LightOperate(System.Windows.Controls.Button btn, string lightNumber)
        {
            string btnText = "";

            try
            {
                btnText = Common.RemoveLastChar(Common.GetBtnText(btn), "√");

                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btn))
                {
                    return;
                }

                TurnOnOffLight(btn, lightNumber);

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn, false, logFileName, "", "异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 第二个灯板测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLED2_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnLED2, "2");
        }

        /// <summary>
        /// 第三个灯板测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLED3_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnLED3, "3");
        }

        /// <summary>
        /// 打开或者关闭451纸灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitch451PaperLight_Click(object sender, RoutedEventArgs e)
        {
            // Declared outside the try so the catch can tell from the caption whether an open or a
            // close failed. If the throw comes before the caption is read, btnText is empty and
            // the close failure counter is the one incremented.
            string btnText = string.Empty;
            string msg = string.Empty;

            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnSwitch451PaperLight))
                {
                    return;
                }

                btnText = Common.GetBtnText(btnSwitch451PaperLight);
                //去掉打勾标记
                if (btnText.EndsWith("√"))
                {
                    btnText = btnText.Substring(0, btnText.IndexOf('√'));
                }


                // Light number 4 is used for this button, with its own open and close counters.
                // Unlike TurnOnOffLight, the caption flips only on success, so a failed attempt is
                // repeated in the same direction on the next press.
                if (btnText.StartsWith("开"))
                {

                    testRslt.Open451PaperLightCount++;
                    LightInfo light = thePrinter.TurnOnLight("4");

                    if (light.IsLight)
                    {
                        msg = btnText + "：成功";
                        Common.SetBtnText(btnSwitch451PaperLight, "关" + btnText.Substring(1));
                        testRslt.Open451PaperLightSuccessCount++;
                    }
                    else
                    {
                        msg = btnText + "：失败";
                        testRslt.Open451PaperLightFailCount++;
                    }
                }
                else
                {
                    testRslt.Close451PaperLightCount++;
                    LightInfo light = thePrinter.TurnOffLight("4");
                    // The off call is also counted as a success when the reply's IsLight is true,
                    // the same test as for the on call.
                    if (light.IsLight)
                    {
                        msg = btnText + "：成功";
                        Common.SetBtnText(btnSwitch451PaperLight, "开" + btnText.Substring(1));
                        testRslt.Close451PaperLightSuccessCount++;
                    }
                    else
                    {
                        msg = btnText + "：失败";
                        testRslt.Close451PaperLightFailCount++;
                    }
                }

                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg + "\r\n");
                log.WriteLog(logFileName, msg);
                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnSwitch451PaperLight);
            }
            catch (Exception ex)
            {
                // The caption decides which failure counter is charged, matching the branch that
                // was about to run.
                if (btnText.StartsWith("开"))
                {
                    testRslt.Open451PaperLightFailCount++;

                }
                else
                {
                    testRslt.Close451PaperLightFailCount++;
                }
                log.WriteLog(logFileName, btnText + "异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 切换导光板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchLight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //执行是否有错，如果有错则不执行
                if (ctucSDP_8B.SwitchBtn(listSelect, btnSwitchLight))
                {
                    return;
                }

                // SwitchLight is called with "1" on every press, and its TheBool picks between 成功
                // and 失败.
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnSwitchLight, thePrinter.SwitchLight("1").TheBool, logFileName, "成功", "失败");

                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, msg + "\r\n");

                //如果是循环测试状态，判断是否停止
                ctucSDP_8B.JudgeCirTestingBtnStatus(listSelect, btnSwitchLight);
            }
            catch (Exception ex)
            {
                // Failures go through the helper in the same form as the other single-value tests.
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnSwitchLight, false, logFileName, "", "异常：" + ex.Message);
                string btnTxt = Common.RemoveLastChar(Common.GetBtnText(btnSwitchLight), "√");
                Common.UpdateMsgTxt(ucsmSDP_8B.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 按版本和串口情况显示或隐藏按键
        /// </summary>
        private void AddOrDelButtons()
        {
            //判断是否新版本，如果是新版本的话，隐藏新版本不支持的按键
            if (thePrinter.IsVerson_2_0)
            {
                // Runs on the UI thread inside AfterInitProcess. For a 2.0 printer these six
                // buttons are hidden, and listAllBtns is rebuilt from the other eleven, all made
                // visible. The order of this list is the order select-all copies into listSelect.
                List<Button> delBtns = new List<Button>() {
                    btnInk7280_1,
                    btnInk7280_2,
                    btnWastedInk,
                    btnAddInkFault, 
                    btnIsSomeStandFront,
                    btnResetPaperSystem};

                listAllBtns = new List<Button>() {  btnInk451, btnResetInkSystem, 
                    btnPaper451_1, btnPaper7280_1, btnPaper7280_2,btnPaper451_2,btnLED1, 
                    btnLED2, btnLED3, btnSwitch451PaperLight, btnSwitchLight };

                foreach (Button btn in delBtns)
                {
                    btn.Visibility = Visibility.Hidden;
                }

                foreach (Button btn in listAllBtns)
                {
                    btn.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // Non-2.0: the nine buttons that a 2.0 session hides are made visible again, but
                // only those that are children of GridBtns.
                List<Button> showBtn = new List<Button>() {
                    btnInk7280_1,
                    btnInk7280_2,
                    btnWastedInk,
                    btnAddInkFault, 
                    btnPaper7280_1,
                    btnPaper7280_2,
                    btnPaper451_2,
                    btnIsSomeStandFront,
                    btnResetPaperSystem};

                foreach (Button btn in showBtn)
                {
                    if (this.GridBtns.Children.Contains(btn))
                    {
                        btn.Visibility = Visibility.Visible;
                    }
                }

                // The full list of seventeen buttons. It keeps the ink and paper buttons even when
                // their port is missing, because below only their visibility changes. The loop
                // handler removes them from the selection on each pass.
                listAllBtns = new List<Button>() {  btnInk451, btnInk7280_1, btnInk7280_2,
                    btnWastedInk, btnAddInkFault, btnResetInkSystem, btnPaper7280_1, btnPaper7280_2,btnPaper451_1,
                    btnPaper451_2,btnIsSomeStandFront, btnResetPaperSystem, btnLED1, btnLED2, btnLED3, btnSwitch451PaperLight,
                    
                    btnSwitchLight};

                //没找到墨水串口就去掉测试按键
                if (thePrinter.IsFindInkCOM == false)
                {
                    List<Button> inkBtns = new List<Button>() { btnInk451, btnInk7280_1, btnInk7280_2,
                    btnWastedInk, btnAddInkFault, btnResetInkSystem };
                    foreach (Button btn in inkBtns)
                    {
                        // The buttons are hidden but left in listAllBtns, so select-all still
                        // marks them.
                        btn.Visibility = Visibility.Hidden;
                    }
                }

                //没找到纸张串口就去掉测试按键
                if (thePrinter.IsFindPaperCOM == false)
                {
                    List<Button> paperBtns = new List<Button>() { btnPaper7280_1, btnPaper7280_2,
                    btnPaper451_1,
                    btnPaper451_2, btnIsSomeStandFront, btnResetPaperSystem, btnLED1, 
                    btnLED2, btnLED3, btnSwitch451PaperLight,  btnSwitchLight 
                };
                    foreach (Button btn in paperBtns)
                    {
                        // The same for the paper side, including the LED, 451 paper light and
                        // light-guide buttons.
                        btn.Visibility = Visibility.Hidden;
                    }
                }


            }

            if (AutoTestCommon.GetCheckBoxValue(ctucSDP_8B.chbSelectAll))
            {
                // A copy, so taking buttons out of the selection leaves listAllBtns whole.
                listSelect = new List<Button>(listAllBtns);
            }
            else
            {
                // Without select-all, the selection starts empty and the user picks the tests.
                listSelect.Clear();
            }
        }
        /// <summary>
        /// 初始化后执行的处理
        /// </summary>
        /// <param name="firstInit"></param>
        public void AfterInitProcess(bool firstInit)
        {

            // Called from Init with firstInit true and from OpenCOM with false, both on background
            // threads. Captions go through UpdateWindowTitle, and control changes go through the
            // Dispatcher.
            if (thePrinter.IsFindPaperCOM == true && thePrinter.IsFindInkCOM == true)
            {
                UpdateWindowTitle(title + "（纸张串口：" + thePrinter.UsingPaperCOM + "， 墨水串口：" + thePrinter.UsingInkCOM + "）");
            }
            else if (thePrinter.IsFindPaperCOM == true)
            {
                UpdateWindowTitle(title + "（纸张串口：" + thePrinter.UsingPaperCOM + " 墨水串口：未找到）");
            }
            else if (thePrinter.IsFindInkCOM == true)
            {
                // With only the ink port found on a 2.0 printer, the caption lists that single
                // port as 串口, without the paper and ink wording.
                if (thePrinter.IsVerson_2_0)
                {
                    UpdateWindowTitle(title + "（串口：" + thePrinter.UsingInkCOM + "）");
                }
                else
                {
                    UpdateWindowTitle(title + "（纸张串口：未找到， 墨水串口：" + thePrinter.UsingInkCOM + "）");
                }
            }
            else
            {
                if (thePrinter.IsVerson_2_0)
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                }
                else
                {
                    UpdateWindowTitle(title + "（纸张串口：未找到， 墨水串口：未找到）");
                }
            }

            //记录上次使用的串口到文件中
            File.WriteAllText(LastComPath, thePrinter.UsingInkCOM + "|" + thePrinter.UsingPaperCOM);


            // The ports have just been saved as "ink|paper" even if neither was found. Init and
            // OpenCOM read them back in that order on the next search.
            if (thePrinter.IsFindPaperCOM == true || thePrinter.IsFindInkCOM == true)
            {
                this.Dispatcher.Invoke(
                                new Action(
                                delegate()
                                {
                                    //去掉对应的按键
                                    AddOrDelButtons();

                                    //是否第一次初始化
                                    if (firstInit)
                                    {
                                        // A first start keeps the function buttons off until a
                                        // barcode is entered. A reopen through OpenCOM enables
                                        // them at once.
                                        Common.switch_button_state(gbFunc, false);
                                    }
                                    else
                                    {
                                        Common.switch_button_state(gbFunc, true);
                                    }

                                    ctucSDP_8B.btnStopTest.IsEnabled = false;


                                    //串口可以正常打开的情况进下面的处理
                                    ucbcocSDP_8B.btnSwitchCOM.IsEnabled = true;
                                    // Relabelled for closing, so the next click on the switch
                                    // button takes the close branch.
                                    ucbcocSDP_8B.btnSwitchCOM.Content = "关闭串口";
                                    ucbcocSDP_8B.btnStartWork.IsEnabled = true;
                                }
                                )
                            );
            }
            else
            {
                this.Dispatcher.Invoke
                (
                    new Action
                    (
                        delegate()
                        {
                            Common.switch_button_state(gbFunc, false);
                            ucbcocSDP_8B.btnSwitchCOM.IsEnabled = true;
                            ucbcocSDP_8B.btnSwitchCOM.Content = "打开串口";
                            ucbcocSDP_8B.btnStartWork.IsEnabled = true;
                        }
                    )
                );
                // Neither port was found. The printer's own Msg text is shown from this background
                // thread after the switch button is reset.
                MessageBox.Show(thePrinter.Msg);
            }
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        private void OpenCOM()
        {
            // Runs on the thread started by the switch button. With no printer object it builds
            // one the same way Init does. With an existing object it calls FindCOM again. Either
            // way it ends in AfterInitProcess with firstInit false.
            try
            {
                string strLastUsingCOM = string.Empty;
                string[] comPorts = new string[1];
                try
                {
                    strLastUsingCOM = Common.GetLastCom(LastComPath);
                    comPorts = strLastUsingCOM.Split('|');
                }
                catch
                {
                    strLastUsingCOM = string.Empty;
                }

                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(strLastUsingCOM))
                    {
                        if (string.IsNullOrEmpty(comPorts[0]) == false || string.IsNullOrEmpty(comPorts[1]) == false)
                        {

                            // The saved ports are tried first, with the same fallback to the
                            // parameterless constructor when neither is found.
                            thePrinter = new JuDingPrinter.SDP_8B.SDP_8B_Class(comPorts[0], comPorts[1]);
                            if (thePrinter.IsFindInkCOM == false && thePrinter.IsFindPaperCOM == false)
                            {
                                thePrinter = null;
                                thePrinter = new JuDingPrinter.SDP_8B.SDP_8B_Class();
                            }
                        }
                        else
                        {
                            thePrinter = new JuDingPrinter.SDP_8B.SDP_8B_Class();
                        }
                    }
                    else
                    {
                        thePrinter = new JuDingPrinter.SDP_8B.SDP_8B_Class();
                    }
                }
                else
                {
                    // The existing printer object is reused. FindCOM receives the saved ink and
                    // paper ports, or two empty strings when there is no record.
                    if (!string.IsNullOrEmpty(strLastUsingCOM))
                    {
                        thePrinter.FindCOM(comPorts[0], comPorts[1]);
                    }
                    else
                    {
                        thePrinter.FindCOM("", "");
                    }
                }

                AfterInitProcess(false);
            }
            catch (Exception ex)
            {
                // Any failure re-enables the switch button with the 打开串口 caption, so the user can
                // try again.
                this.Dispatcher.Invoke
                (
                    new Action
                    (
                        delegate()
                        {
                            ucbcocSDP_8B.btnSwitchCOM.IsEnabled = true;
                            ucbcocSDP_8B.btnSwitchCOM.Content = "打开串口";
                            ucbcocSDP_8B.btnStartWork.IsEnabled = true;
                        }
                    )
                );
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                // The search error is logged under the current log file name and then shown in a
                // message box.
                log.WriteLog(logFileName, "查找串口出错：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

    }
}
