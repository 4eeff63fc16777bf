/*
 * Hosts a WPF child window that drives a serial-connected main control board through
 * thePrinter_Independ. An operator can switch lights, query ink and paper boxes, the shake alarm
 * and the bill entry light, and reset the board, either by hand or in a repeating cycle run by
 * ctucMainCtlBoard. The port is opened on a background thread at load (Init) or on demand
 * (OpenCOM), and both end in AfterInitProcess, which sets the port button, the command group box
 * and the title on the UI thread. Each command updates counters in a MainCtlBoardTestRsltClass
 * instance, which a stopped cycle turns into a report that is logged and shown. A Win32 hook,
 * added at load and removed on closing, watches for the open port being unplugged and tears the
 * session down; commands stay disabled until a bar code is entered, which also names the log file.
 */
using System;
using System.Windows;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Controls;
using DaldaRelPrinter;
using DaldaRelPrinter.Interface;
using DaldaRelPrinter.Common;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.ComponentModel;
using Common = DaldaRelPrinter.Common;
namespace testInterface
{
    public partial class Bejing_Obrorio_Independ_TestHW : Xceed.Wpf.Toolkit.ChildWindow
    {
        /// <summary>
        /// Device object for the board; it is null until Init or OpenCOM creates it on a background
        /// thread, which is why WndProc and the closing handler test it for null before use.
        /// </summary>
        private DaldaRelPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ thePrinter_Independ;
        /// <summary>
        /// Holds the counters for one test session: a total, a success and a fail counter per
        /// device. The cycle start handler replaces it with a fresh instance so each run starts
        /// from zero, and the stop handler passes its properties, with their Description texts, to
        /// the result report.
        /// </summary>
        public class MainCtlBoardTestRsltClass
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
            /// 451打印口灯
            /// </summary>
            /// 
            [Description("451打印口灯测试次数")]
            public int The451PrintPortLightCount { get; set; }

            [Description("451打印口灯测试成功次数")]
            public int The451PrintPortLightSuccessCount { get; set; }

            [Description("451打印口灯测试失败次数")]
            public int The451PrintPortLightFailCount { get; set; }
            /// <summary>
            /// 证卡打印机灯
            /// </summary>
            /// 
            [Description("证卡打印机灯测试次数")]
            public int LicenceCardPrinterLightCount { get; set; }

            [Description("证卡打印机灯测试成功次数")]
            public int LicenceCardPrinterLightSuccessCount { get; set; }

            [Description("证卡打印机灯测试失败次数")]
            public int LicenceCardPrinterLightFailCount { get; set; }

            /// <summary>
            /// 社保卡灯
            /// </summary>
            /// 
            [Description("社保卡灯测试次数")]
            public int SocialSecurityCardLightCount { get; set; }

            [Description("社保卡灯测试成功次数")]
            public int SocialSecurityCardLightSuccessCount { get; set; }

            [Description("社保卡灯测试失败次数")]
            public int SocialSecurityCardLightFailCount { get; set; }

            /// <summary>
            /// 就诊卡灯
            /// </summary>
            /// 
            [Description("就诊卡灯测试次数")]
            public int PatientIDCardLightCount { get; set; }

            [Description("就诊卡灯测试成功次数")]
            public int PatientIDCardLightSuccessCount { get; set; }

            [Description("就诊卡灯测试失败次数")]
            public int PatientIDCardLightFailCount { get; set; }

            /// <summary>
            /// 银联卡灯
            /// </summary>
            /// 
            [Description("银联卡灯测试次数")]
            public int UnionPayCardLightCount { get; set; }

            [Description("银联卡灯测试成功次数")]
            public int UnionPayCardLightSuccessCount { get; set; }

            [Description("银联卡灯测试失败次数")]
            public int UnionPayCardLightFailCount { get; set; }

            /// <summary>
            /// 身份证刷卡灯
            /// </summary>
            /// 
            [Description("身份证刷卡灯测试次数")]
            public int IDCardLightCount { get; set; }

            [Description("身份证刷卡灯测试成功次数")]
            public int IDCardLightSuccessCount { get; set; }

            [Description("身份证刷卡灯测试失败次数")]
            public int IDCardLightFailCount { get; set; }

            /// <summary>
            /// 凭条口灯
            /// </summary>
            /// 
            [Description("凭条口灯测试次数")]
            public int ReceiptExportLightCount { get; set; }

            [Description("凭条口灯测试成功次数")]
            public int ReceiptExportLightSuccessCount { get; set; }

            [Description("凭条口灯测试失败次数")]
            public int ReceiptExportLightFailCount { get; set; }

            /// <summary>
            /// 入钞口灯
            /// </summary>
            /// 
            [Description("入钞口灯测试次数")]
            public int MoneyEntryCameraLightCount { get; set; }

            [Description("入钞口灯测试成功次数")]
            public int MoneyEntryCameraLightSuccessCount { get; set; }

            [Description("入钞口灯测试失败次数")]
            public int MoneyEntryCameraLightFailCount { get; set; }

            /// <summary>
            /// 451取纸口灯
            /// </summary>
            /// 
            [Description("451取纸口灯测试次数")]
            public int The451GetPaperExportLightCount { get; set; }

            [Description("451取纸口灯测试成功次数")]
            public int The451GetPaperExportLightSuccessCount { get; set; }

            [Description("451取纸口灯测试失败次数")]
            public int The451GetPaperExportLightFailCount { get; set; }

            /// <summary>
            /// 导光板
            /// </summary>
            /// 


            [Description("导光板灯测试次数")]
            public int OpenLGPLightCount { get; set; }

            [Description("导光板灯测试成功次数")]
            public int OpenLGPLightSuccessCount { get; set; }

            [Description("导光板灯测试失败次数")]
            public int OpenLGPLightFailCount { get; set; }

            /// <summary>
            /// 451纸盒状态
            /// </summary>
            [Description("451纸盒状态测试次数")]
            public int The451PaperBoxInfoCount { get; set; }

            /// <summary>
            /// The paper and ink box counters are raised directly in their click handlers, the
            /// total before the device call and success or fail after it, rather than through
            /// CalculTestCount.
            /// </summary>
            [Description("451纸盒状态测试成功次数")]
            public int The451PaperBoxInfoSuccessCount { get; set; }

            [Description("451纸盒状态测试失败次数")]
            public int The451PaperBoxInfoFailCount { get; set; }

            /// <summary>
            /// 451墨盒状态
            /// </summary>
            [Description("451墨盒状态测试次数")]
            public int The451InkBoxInfoCount { get; set; }

            [Description("451墨盒状态测试成功次数")]
            public int The451InkBoxInfoSuccessCount { get; set; }

            [Description("451墨盒状态测试失败次数")]
            public int The451InkBoxInfoFailCount { get; set; }

            /// <summary>
            /// 获取震动报警器状态
            /// </summary>
            /// 

            [Description("震动报警器状态测试次数")]
            public int ShakeAlarmStatusCount { get; set; }

            [Description("震动报警器状态测试成功次数")]
            public int ShakeAlarmStatusSuccessCount { get; set; }

            [Description("震动报警器状态测试失败次数")]
            public int ShakeAlarmStatusFailCount { get; set; }

            /// <summary>
            /// 获取入钞口灯状态
            /// </summary>
            /// 

            [Description("入钞口灯状态测试次数")]
            public int MoneyEntryLightStateCount { get; set; }

            [Description("入钞口灯状态测试成功次数")]
            public int MoneyEntryLightStateSuccessCount { get; set; }

            [Description("入钞口灯状态测试失败次数")]
            public int MoneyEntryLightStateFailCount { get; set; }

            /// <summary>
            /// 打开震动报警器
            /// </summary>
            /// 

            [Description("震动报警器测试次数")]
            public int ShakeAlarmCount { get; set; }

            [Description("震动报警器测试成功次数")]
            public int ShakeAlarmSuccessCount { get; set; }

            [Description("震动报警器测试失败次数")]
            public int ShakeAlarmFailCount { get; set; }
            /// <summary>
            /// 主控板复位
            /// </summary>
            /// 

            [Description("主控板复位测试次数")]
            public int ResetSystemCount { get; set; }

            [Description("主控板复位测试成功次数")]
            public int ResetSystemSuccessCount { get; set; }

            [Description("主控板复位测试失败次数")]
            public int ResetSystemFailCount { get; set; }
        }

        #region 成员

        /// <summary>
        /// 主窗口句柄
        /// </summary>
        public IntPtr childHwnd;

        /// <summary>
        /// 子窗口宽度
        /// </summary>
        public double childWidth;
        /// <summary>
        /// 子窗口高度
        /// </summary>
        public double childHeight;

        /// <summary>
        /// Called once in the constructor; it returns whichever window is in the foreground at that
        /// moment, and that handle is kept in childHwnd.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();//得到前台窗体句柄
        #endregion 成员

        //定义捕获USB插拔消息处理函数中用到的常量
        public const int WM_DEVICE_CHANGE = 0x219;
        public const int DBT_DEVICEARRIVAL = 0x8000;
        /// <summary>
        /// Windows device-change values: WndProc reacts only when wParam equals the
        /// removal-complete value and the header reports the port device type.
        /// </summary>
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;
        public const uint DBT_DEVTYP_PORT = 0x0003;
        //传递消息ID
        private static string strBarCode = string.Empty;
        /// <summary>
        /// Private message id that WndProc treats as a close request from the host; on receipt it
        /// clears closeSelf, so the Closing handler shuts down without asking for confirmation.
        /// </summary>
        private static int WM_CLOSE_CHILD = 170;

        #region Windows消息处理

        /// <summary>
        /// Mirrors the common header Windows places at lParam for device-change broadcasts; only
        /// dbch_devicetype is read, to filter out devices that are not ports.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }
        /// <summary>
        /// Fixed part of the port broadcast record, three 32-bit fields (12 bytes with sequential
        /// layout). Its size is the offset at which the null-terminated port name begins, so adding
        /// a field here would shift that offset and break name matching.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;

            public uint dbcp_devicetype;

            public uint dbcp_reserved;

        };



        /// <summary>
        /// SDP_7D消息处理
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // All work is wrapped so that a failure while reading lParam or updating the UI is
            // written to the message label instead of escaping the hook.
            try
            {
                //自定义关闭窗口消息
                if (msg == WM_CLOSE_CHILD)
                {
                    // A close that follows this message skips the confirmation prompt; the message
                    // itself still counts as unhandled, since handled is not set.
                    closeSelf = false;
                }
                if (msg == WM_DEVICE_CHANGE) // 设备改变
                {
                    // Only complete removals are handled; arrivals and other device-change events
                    // fall through to the final return.
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE) //拔出设备
                    {
                        DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(
                        lParam, typeof(DEV_BROADCAST_HDR));
                        // Devices of other types are ignored, since only a port name is compared
                        // below.
                        if (hdr.dbch_devicetype != DBT_DEVTYP_PORT)
                        {
                            return IntPtr.Zero;
                        }
                        // Before Init or OpenCOM has created the device object there is no port to
                        // compare against.
                        if (this.thePrinter_Independ == null)
                        {
                            return IntPtr.Zero;
                        }
                        // The port name follows the 12-byte fixed part; e.g. a broadcast for a
                        // port named COM3 yields "COM3", which must equal UsingCOM exactly for the
                        // window to react.
                        string deviceName = Marshal.PtrToStringUni((IntPtr)(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                        if (deviceName != thePrinter_Independ.UsingCOM)
                        {
                            return IntPtr.Zero;
                        }
                        // IsFindCOM tells whether the session still holds the port: if so, the
                        // cycle is stopped, the port closed and the UI put back to its closed-port
                        // state; otherwise only a notice is shown.
                        if (this.thePrinter_Independ.IsFindCOM)
                        {
                            // A running cycle is stopped through the same handler as the Stop
                            // button; passing null sender and args works because that handler
                            // reads neither.
                            if (ctucMainCtlBoard.isCircleTesting)
                            {
                                CtucMainCtlBoard_StopCircleTestEvent(null, null);
                            }
                            Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, "串口设备被拔出，自动关闭串口！");
                            this.thePrinter_Independ.CloseCOM();
                            this.ucbcocSDP_7D.btnSwitchCOM.Content = "打开串口";
                            // The command group is disabled and the title loses its port suffix,
                            // matching the state after a manual close.
                            Common.Common.switch_button_state(gbboxNorvaTra_Independ, false);
                            this.ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;
                            base.Caption = this.title;
                        }
                        else
                        {
                            Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, "串口设备被拔出！");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DaldaRelPrinter.Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }

            // Returning zero with handled left untouched lets WPF pass every message on to its
            // default processing.
            return IntPtr.Zero;
        }

        #endregion SDP_7D消息处理




        #region 成员

        /// <summary>
        /// Default log file name; it is replaced with one that embeds the bar code once a bar code
        /// is entered.
        /// </summary>
        private string logFileName = "SDP_7D_HW检测日志.log";
        /// <summary>
        /// File in the application folder holding the last used port name; Init and OpenCOM read
        /// it, and DeleteComRecordFile removes it when opening fails.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_7D_UsingCOM.config.bak";//上次使用串口
        /// <summary>
        /// Base window title; AfterInitProcess appends the port name or a not-found marker to it.
        /// </summary>
        private string title = "SDP_7D_HW 配合治具测试工具 V1.0 ";

        #endregion 成员

        #region 构造函数


        /// <summary>
        /// 构造函数
        /// </summary>
        public Bejing_Obrorio_Independ_TestHW()
        {
            // The controls must exist before the handlers below are attached to them.
            InitializeComponent();

            // Confirmation, port close and hook removal all happen in this handler.
            this.Closing += new EventHandler<CancelEventArgs>(Bejing_Obrorio_Independ_TestHW_Closing);
            //自动查找USB驱动设备
            base.Caption = "自动寻找串口中...";
            // Commands stay disabled until a port is open and a bar code is entered.
            Common.Common.switch_button_state(this.gbboxNorvaTra_Independ, false);


            // Taken in the constructor, before the window is shown, so it records whichever window
            // was in front at construction time.
            childHwnd = GetForegroundWindow();

            // Width and Height as they stand at construction are stored in public fields.
            childWidth = this.Width;
            childHeight = this.Height;

            // The cycle control raises start, stop, per-step work and select-all events; this
            // window supplies the device actions for each.
            ctucMainCtlBoard.StartCircleTestEvent += new CircleTestUsrCtl.StartCircleTestDele(CtucMainCtlBoard_StartCircleTestEvent);
            ctucMainCtlBoard.StopCircleTestEvent += new CircleTestUsrCtl.StopCircleTestDele(CtucMainCtlBoard_StopCircleTestEvent);
            ctucMainCtlBoard.DoRealWorkEvent += new CircleTestUsrCtl.DoRealWorkDele(CtucMainCtlBoard_DoRealWorkEvent);
            ctucMainCtlBoard.SelectAllEvent += new CircleTestUsrCtl.SelectAllDele(CtucMainCtlBoard_SelectAllEvent);
            ctucMainCtlBoard.UnSelectAllEvent += new CircleTestUsrCtl.UnSelectAllDele(CtucMainCtlBoard_UnSelectAllEvent);
            // The bar-code and port control forwards bar-code entry and the open/close button to
            // this window.
            ucbcocSDP_7D.InputBarCodeEvent += new UsrCtlBarCodeOpenCom.InputBarCodeDele(UcbcocSDP_7D_InputBarCodeEvent);
            ucbcocSDP_7D.SwitchComEvent += new UsrCtlBarCodeOpenCom.SwitchComDele(UcbcocSDP_7D_SwitchComEvent);
        }

        /// <summary>
        /// The button caption doubles as state: a caption beginning with "打开" means the port is
        /// closed and a press opens it, and any other caption closes it.
        /// </summary>
        private void UcbcocSDP_7D_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            if (this.ucbcocSDP_7D.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                // The button is disabled and relabelled while a background thread runs OpenCOM, so
                // the UI stays responsive during the port search; AfterInitProcess or OpenCOM's
                // catch re-enables it.
                this.ucbcocSDP_7D.btnSwitchCOM.IsEnabled = false;
                this.ucbcocSDP_7D.btnSwitchCOM.Content = "正在打开串口";
                DaldaRelPrinter.Common.Common.switch_button_state(gbboxNorvaTra_Independ, false);
                System.Threading.Thread th = new System.Threading.Thread(new ThreadStart(OpenCOM));
                th.IsBackground = true;
                th.Start();
            }
            else
            {
                // Closing runs on the UI thread; the command group is disabled again even if a bar
                // code was entered, and the title drops the port name.
                this.thePrinter_Independ.CloseCOM();
                this.ucbcocSDP_7D.btnSwitchCOM.Content = "打开串口";
                DaldaRelPrinter.Common.Common.switch_button_state(gbboxNorvaTra_Independ, false);
                this.ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;

                this.UpdateWindowTitle(this.title);
            }
        }

        /// <summary>
        /// strBarCode is static, so it is shared by every instance of this window.
        /// </summary>
        private void UcbcocSDP_7D_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            strBarCode = ucbcocSDP_7D.txtBarCode.Text.Trim();

            // Input made only of whitespace counts as empty after Trim.
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                DaldaRelPrinter.Common.Common.switch_button_state(gbboxNorvaTra_Independ, false);
            }
            else
            {

                // A non-empty code enables the command group except the two shake alarm buttons,
                // which stay off after bar-code entry.
                DaldaRelPrinter.Common.Common.switch_button_state(gbboxNorvaTra_Independ, true);
                btnCheckShakeAlarmStatus.IsEnabled = false;
                btnOpenCloseShakeAlarm.IsEnabled = false;
                // Each bar code gets its own log; e.g. code A12 writes to
                // "SDP_7D_HW_条码A12检测日志.log".
                logFileName = "SDP_7D_HW_条码" + strBarCode + "检测日志.log";
            }
        }

        /// <summary>
        /// Select all and clear all act on the ten light buttons in listAllMainBtns and on the
        /// selection list listSelectMainCtlBoard.
        /// </summary>
        private void CtucMainCtlBoard_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllMainBtns, listSelectMainCtlBoard, false);
        }
        private void CtucMainCtlBoard_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllMainBtns, listSelectMainCtlBoard, true);
        }

        /// <summary>
        /// Buttons picked for the cycle test; SwitchBtn, JudgeCirTestingBtnStatus and the
        /// select-all handlers share this list, and the cycle start handler refuses to run while it
        /// is empty.
        /// </summary>
        private List<System.Windows.Controls.Button> listSelectMainCtlBoard = new List<System.Windows.Controls.Button>();//选中的用来循环的按钮列表
        /// <summary>
        /// Set in Init to the ten light buttons; until Init runs it is null, and that null is what
        /// select-all would pass.
        /// </summary>
        private List<System.Windows.Controls.Button> listAllMainBtns = null;

        /// <summary>
        /// Counters for the current session; replaced at each cycle start.
        /// </summary>
        private MainCtlBoardTestRsltClass testMainCtlBoardRslt = new MainCtlBoardTestRsltClass();

        /// <summary>
        /// Passed by DoRealWork as the target of each cycle step; nothing in this class assigns it.
        /// </summary>
        public Bejing_Obrorio_Independ_TestHW instance = null;

        /// <summary>
        /// Each cycle step hands the selected buttons, the target, the interval in milliseconds and
        /// the name of ExcuteTurnOnOffMethod to the shared test driver. The method is named by a
        /// string, so a rename must be matched here.
        /// </summary>
        private void CtucMainCtlBoard_DoRealWorkEvent()
        {
            AutoTestCommon.TestHWInterface<Bejing_Obrorio_Independ_TestHW>(listSelectMainCtlBoard, instance, interval, "ExcuteTurnOnOffMethod");
        }

        /// <summary>
        /// Stopping is split in two: the flags and isStop.txt signal the driver at once, while the
        /// report waits on a background thread until the driver stops running.
        /// </summary>
        private void CtucMainCtlBoard_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            ctucMainCtlBoard.isStop = true;
            ctucMainCtlBoard.StopCircleTest();
            // The flag file is deleted again at the next cycle start, so a stale file cannot stop
            // a new run.
            System.IO.File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "isStop.txt", "true");
            System.Threading.Thread th = new System.Threading.Thread(
                 new ThreadStart(
                    () =>
                     {
                         // Polls every millisecond; while isRunning stays true this background
                         // thread keeps waiting and no report is shown.
                         while (ctucMainCtlBoard.isRunning)
                         {
                             System.Threading.Thread.Sleep(1);
                         }
                         // UI work is marshalled to the dispatcher because this code runs on the
                         // waiting thread.
                         this.Dispatcher.Invoke(new Action(
                             () =>
                             {
                                 // Re-enables the whole window, which the start handler disabled.
                                 Common.Common.switch_button_state(this.gridBejing_Obrorio_Independ, true);
                                 // A port closed during the test (device unplugged) keeps its commands off.
                                 Common.Common.switch_button_state(this.gbboxNorvaTra_Independ, this.thePrinter_Independ.IsFindCOM);
                                 ctucMainCtlBoard.btnStopTest.IsEnabled = false;
                                 // Planned and actual round counts come from the cycle control,
                                 // which counts the rounds, and are copied into the counters
                                 // before the report is built.
                                 testMainCtlBoardRslt.testCount = ctucMainCtlBoard.testCount;
                                 testMainCtlBoardRslt.realTestCount = ctucMainCtlBoard.realTestCount;

                                 // The report is built from the counter properties read through
                                 // reflection, then written to the bar-code log and shown.
                                 string rslt = ctucMainCtlBoard.PrintTestResult(ReflectCommon.GetClassProperties<MainCtlBoardTestRsltClass>(testMainCtlBoardRslt));
                                 log.WriteLog(logFileName, rslt);
                                 ctucMainCtlBoard.btnStopTest.IsEnabled = false;
                                 MessageBox.Show(rslt);
                             })
                             );
                     }
                 ));
            // The thread is STA and marked background, so it does not keep the process alive.
            th.SetApartmentState(ApartmentState.STA);
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// The checks run in order, port found first and then at least one button selected; either
        /// failure shows a message and leaves the window as it was.
        /// </summary>
        private void CtucMainCtlBoard_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // With the device object still null this line throws, and the catch below shows
                // the error.
                if (!this.thePrinter_Independ.IsFindCOM)
                {
                    MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                    return;
                }
                if (listSelectMainCtlBoard.Count <= 0)
                {
                    MessageBox.Show("未选择要进行测试的按钮！请选择！");
                    return;
                }
                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "isStop.txt"))
                {
                    System.IO.File.Delete(System.AppDomain.CurrentDomain.BaseDirectory + "isStop.txt");
                }

                // The combo box holds whole seconds; e.g. a selected "3" gives an interval of 3000
                // ms. A non-numeric entry makes int.Parse throw, which lands in the catch below.
                interval = int.Parse(ctucMainCtlBoard.cbboxTestInterval.SelectedItem.ToString());
                interval = interval * 1000;
                // Fresh counters, so that totals from a previous run do not carry into this
                // report.
                testMainCtlBoardRslt = new MainCtlBoardTestRsltClass();
                // The window is disabled during the run and re-enabled by the stop handler.
                Common.Common.switch_button_state(gridBejing_Obrorio_Independ, false);
                ctucMainCtlBoard.StartCircleTest();
            }
            catch (Exception ex)
            {
                MessageBox.Show("电控主板循环测试出错：" + ex.Message);
            }

        }

        /// <summary>
        /// 窗口是否关闭提示退出
        /// </summary>
        private bool closeSelf = true;

        //时间间隔ms
        private int interval = 1000;


        /// <summary>
        /// Only a close the window starts itself prompts for confirmation. After WM_CLOSE_CHILD the
        /// prompt and FlushMemory are skipped, but the port is still closed and the hook removed.
        /// </summary>
        private void Bejing_Obrorio_Independ_TestHW_Closing(object sender, CancelEventArgs e)
        {
            if (closeSelf)
            {
                var msgbox = System.Windows.MessageBox.Show("确定要关闭SDP_7D_HW测试工具?", "提示", MessageBoxButton.YesNo);
                // Answering No cancels the close and leaves the port and the hook in place.
                if (msgbox == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                Common.Common.FlushMemory();
            }
            if (this.thePrinter_Independ != null)
            {
                this.thePrinter_Independ.CloseCOM();
            }
            // RemoveHook is given a new delegate, which still matches the one added in
            // Window_Loaded because delegates with the same target and method compare equal.
            HwndSource source = (HwndSource)PresentationSource.FromVisual(this);
            source.RemoveHook(new HwndSourceHook(WndProc));
        }

        #endregion 构造函数

        #region 更新UI

        /// <summary>
        /// 修改标题
        /// </summary>
        private void UpdateWindowTitle(string msg)
        {
            // 更新窗口标题
            Dispatcher.Invoke(new Action(
                delegate
                {
                    // Dispatcher.Invoke makes this callable from the Init and OpenCOM threads; on
                    // the UI thread it runs at once.
                    base.Caption = msg;
                }));
        }
        /// <summary>
        /// 更新组标题
        /// </summary>
        /// <param name="gbox"></param>
        /// <param name="msg"></param>
        private void UpdateGroupBoxTitle(System.Windows.Controls.GroupBox gbox, string msg)
        {
            // Same dispatcher pattern as UpdateWindowTitle, applied to group box headers.
            this.Dispatcher.Invoke(new Action(
                () =>
                {
                    gbox.Header = msg;
                }));
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Runs on the thread started in Window_Loaded; UI changes go through the dispatcher.
            try
            {
                // The ten light buttons that select all and clear all act on; the query, shake
                // alarm and reset buttons are left out.
                this.listAllMainBtns = new List<System.Windows.Controls.Button>() { btn451PrintPortLight, btnLicenceCardPrinterLight, btnSocialSecurityCardLight, btnPatientIDCardLight, btnUnionPayCardLight, btnIDCardLight,
            btnReceiptExportLight, btnMoneyEntryCameraLight, btnOpen451GetPaperExportLight,btnOpenLGPLight};
                // If select all was already ticked, the lights are selected now that the list
                // exists.
                if (AutoTestCommon.GetCheckBoxValue(this.ctucMainCtlBoard.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(this.listAllMainBtns, this.listSelectMainCtlBoard, true);
                }
                // The port recorded last time is reused when present; otherwise the parameterless
                // constructor is used.
                string usingCOM = Common.Common.GetLastCom(this.LastComPath);
                if (!string.IsNullOrEmpty(usingCOM))
                {
                    thePrinter_Independ = new DaldaRelPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ(usingCOM);
                }
                else
                {
                    thePrinter_Independ = new DaldaRelPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ();
                }
                // firstInit set to true keeps the command group disabled even when the port opens,
                // since no bar code has been entered yet.
                AfterInitProcess(true);
            }
            catch (Exception ex)
            {
                //在查找COM异常时，未找到COM
                this.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        // A failure here leaves the port closed; the switch button is re-enabled
                        // as "打开串口" so the operator can retry.
                        this.UpdateWindowTitle(this.title + "（串口：未找到）");
                        DaldaRelPrinter.Common.Common.switch_button_state(this.gbboxNorvaTra_Independ, false);

                        this.ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;
                        this.ucbcocSDP_7D.btnSwitchCOM.Content = "打开串口";
                    }));
                MessageBox.Show("初始化异常：" + ex.Message);

                // The recorded port is dropped so the next attempt does not start from the same
                // failing port name.
                DaldaRelPrinter.Common.Common.DeleteComRecordFile(this.LastComPath, ex.Message);
            }
        }

        /// <summary>
        /// Init runs on a background thread so the port search does not block loading.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            Thread th = new Thread(new ThreadStart(Init));//初始化（打开上次使用的串口）
            th.IsBackground = true;
            th.Start();//开启初始化线程
            // The HwndSource exists only once the window is loaded, which is why the hook is added
            // here and not in the constructor.
            HwndSource source = (HwndSource)PresentationSource.FromVisual(this);
            source.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// 控制灯开
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="lightType"></param>
        /// <returns></returns>
        private int TurnOnOffLight(System.Windows.Controls.Button btn, LightInfo.EnumLightType lightType)
        {
            // Returns 1 only when an on step both reports the light lit and reads the expected box
            // pattern; every off step and every failed on step returns 0.
            int result = 0;
            string btnTxt = string.Empty;
            string msg = string.Empty;
            //LED灯状态
            btnTxt = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btn), "√");

            // A caption starting with "开" means this press turns the light on; any other caption
            // turns it off.
            if (btnTxt.StartsWith("开"))
            {
                bool tofReturn = thePrinter_Independ.TurnOnLight(lightType).IsLight;
                string curInkStates = string.Empty;
                bool curReturn = false;
                // The light's enum value minus one indexes inkStates; e.g. value 3 gives index 2
                // and the expected pattern "0100".
                int lightIndex = Convert.ToInt32(lightType) - 1;
                // Indexes below 7 compare ink boxes; higher indexes compare paper boxes against
                // the two-character patterns.
                if (lightIndex < 7)
                {
                    List<InkBoxInfo> lstInkBoxInfo = thePrinter_Independ.GetInkInfo();
                    foreach (InkBoxInfo inkBox in lstInkBoxInfo)
                    {
                        // One character per box in list order, "1" with ink and "0" without; e.g.
                        // four boxes reporting no, yes, no, no build "0100".
                        curInkStates += inkBox.HasInk ? "1" : "0";
                    }
                }
                else
                {
                    List<PaperBoxInfo> lstPaperInfo = thePrinter_Independ.GetPaperInfo();
                    foreach (PaperBoxInfo paper in lstPaperInfo)
                    {
                        curInkStates += paper.HasPaper ? "1" : "0";
                    }
                }
                // An exact string match is needed, so a different box count also fails the check.
                curReturn = curInkStates == inkStates[lightIndex];
                if (tofReturn && curReturn)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
                // The combined outcome goes to CalculTestCount together with the button and the
                // log file; the text it returns is shown below.
                msg = AutoTestCommon.CalculTestCount<MainCtlBoardTestRsltClass>(testMainCtlBoardRslt, btn, tofReturn && curReturn, logFileName, "成功", "失败");
                Common.Common.SetBtnText(btn, "关" + btnTxt.Substring(1));//开灯失败后灯可能已经点亮
            }
            else
            {
                // The off step passes IsLight from TurnOffLight as the outcome and leaves result
                // at 0.
                msg = AutoTestCommon.CalculTestCount<MainCtlBoardTestRsltClass>(testMainCtlBoardRslt, btn, thePrinter_Independ.TurnOffLight(lightType).IsLight, logFileName, "成功", "失败");
                // The caption flips back to "开" whatever the outcome.
                Common.Common.SetBtnText(btn, "开" + btnTxt.Substring(1));
            }
            Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, msg + "\r\n");
            return result;
        }

        //451打印口灯
        private void btn451PrintPortLight_Click(object sender, RoutedEventArgs e)
        {
            ExcuteTurnOnOffMethod(btn451PrintPortLight);
        }

        /// <summary>
        /// 根据按钮名得到操作灯的枚举值
        /// </summary>
        /// <param name="btn"></param>
        /// <returns></returns>
        private LightInfo.EnumLightType GetEnumValueByBtn(System.Windows.Controls.Button btn)
        {
            LightInfo.EnumLightType result = LightInfo.EnumLightType.Light451PrintPort;
            // Uses the Common.Common variant of RemoveLastChar, while TurnOnOffLight calls the
            // AutoTestCommon one.
            string btnTxt = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btn), "√");
            // The selection mark is removed first and Substring(1) drops the leading "开" or "关", so the
            // same case matches a selected button in both states. Other text gives Light451PrintPort.
            switch (btnTxt.Substring(1))
            {
                case ("451打印口灯"):
                    result = LightInfo.EnumLightType.Light451PrintPort;
                    break;
                case ("证卡打印机灯"):
                    result = LightInfo.EnumLightType.LightIDCardPrn;
                    break;
                case ("社保卡灯"):
                    result = LightInfo.EnumLightType.LightSBEnterCard;
                    break;
                case ("就诊卡灯"):
                    result = LightInfo.EnumLightType.LightJZEnterCard;
                    break;
                case ("银联卡灯"):
                    result = LightInfo.EnumLightType.LightYLEnterCard;
                    break;
                case ("身份证刷卡灯"):
                    result = LightInfo.EnumLightType.LightIDReader;
                    break;
                case ("凭条口灯"):
                    result = LightInfo.EnumLightType.LightReceiptExport;
                    break;
                case ("入钞口灯"):
                    result = LightInfo.EnumLightType.LightThCameraEntry;
                    break;
                case ("451取纸口灯"):
                    result = LightInfo.EnumLightType.Light451GetPaperPort;
                    break;
                case ("导光板灯"):
                    result = LightInfo.EnumLightType.LightLGP;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 执行操作方法
        /// </summary>
        /// <param name="btn">按钮</param>
        /// <returns>操作结果：0失败，1成功，-1无法识别的操作结果</returns>
        public int ExcuteTurnOnOffMethod(System.Windows.Controls.Button btn)
        {
            // btnTxt is set before any call that can throw, so the error message can name the
            // button.
            string btnTxt = "";
            // -1 is returned when the button is only toggled by SwitchBtn or when an exception is
            // caught; otherwise the result is the 1 or 0 from TurnOnOffLight.
            int turnResult = -1;
            try
            {
                btnTxt = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btn), "√");

                //切换按钮的选中状态，如果状态为False，则返回
                if (ctucMainCtlBoard.SwitchBtn(this.listSelectMainCtlBoard, btn))
                {
                    return -1;
                }

                // The light is chosen from the caption, so the caption texts and the cases in
                // GetEnumValueByBtn must stay in step.
                turnResult = TurnOnOffLight(btn, GetEnumValueByBtn(btn));

                // Reached only when the light step did not throw.
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(this.listSelectMainCtlBoard, btn);
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
            return turnResult;
        }

        /// <summary>
        /// Each light button click delegates to ExcuteTurnOnOffMethod, the same entry point the
        /// cycle driver names.
        /// </summary>
        private void btnMoneyEntryCameraLight_Click(object sender, RoutedEventArgs e)
        {
            //入钞口灯
            ExcuteTurnOnOffMethod(btnMoneyEntryCameraLight);
        }

        private void btnLicenceCardPrinterLight_Click(object sender, RoutedEventArgs e)
        {
            //证卡打印机灯
            ExcuteTurnOnOffMethod(btnLicenceCardPrinterLight);
        }

        private void btnIDCardLight_Click(object sender, RoutedEventArgs e)
        {
            //身份证刷卡灯
            ExcuteTurnOnOffMethod(btnIDCardLight);
        }

        private void btnUnionPayCardLight_Click(object sender, RoutedEventArgs e)
        {
            //银联卡灯
            ExcuteTurnOnOffMethod(btnUnionPayCardLight);
        }

        private void btnSocialSecurityCardLight_Click(object sender, RoutedEventArgs e)
        {
            //社保卡灯
            ExcuteTurnOnOffMethod(btnSocialSecurityCardLight);
        }

        private void btnPatientIDCardLight_Click(object sender, RoutedEventArgs e)
        {
            //就诊卡灯
            ExcuteTurnOnOffMethod(btnPatientIDCardLight);
        }

        private void btnReceiptExportLight_Click(object sender, RoutedEventArgs e)
        {
            //凭条口灯
            ExcuteTurnOnOffMethod(btnReceiptExportLight);
        }

        /// <summary>
        /// 是否为循环测试
        /// </summary>
        /// <returns></returns>
        private bool IsCircleTest()
        {
            // Returns true, after a notice, only when cycle mode is ticked and select all is not.
            // The box query, bill-light and reset handlers then return without acting, while the
            // two shake alarm handlers skip this check.
            if (ctucMainCtlBoard.chbCirTest.IsChecked == true && ctucMainCtlBoard.chbSelectAll.IsChecked == false)
            {
                System.Windows.MessageBox.Show("不参与循环测试！！！", "提示");
                return true;
            }
            else
            {
                return false;
            }
        }
        private void btnGetPaperInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsCircleTest())
                {
                    return;
                }
                //切换按钮的选中状态，如果状态为False，则返回
                if (ctucMainCtlBoard.SwitchBtn(this.listSelectMainCtlBoard, btnGetPaperInfo))
                {
                    return;
                }
                //451纸盒状态逻辑：总控测试：用户点击，返回值：大于0为成功
                testMainCtlBoardRslt.The451PaperBoxInfoCount++;
                // The total was raised just before this call; success is raised only after the
                // list is logged and shown, and an exception raises the fail counter instead.
                List<PaperBoxInfo> lstPaperBoxInfo = thePrinter_Independ.GetPaperInfo();
                string paperMsg = string.Empty;
                // One line per box; e.g. box 1 with paper gives "纸盒1:有纸". An empty list logs an
                // empty string and still counts as a success.
                foreach (PaperBoxInfo info in lstPaperBoxInfo)
                {
                    paperMsg += string.Format("纸盒{0}:{1}\r\n", info.BoxNumber, info.HasPaper ? "有纸" : "无纸");
                }
                log.WriteLog(logFileName, paperMsg);
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, paperMsg);
                testMainCtlBoardRslt.The451PaperBoxInfoSuccessCount++;
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(this.listSelectMainCtlBoard, btnGetPaperInfo);

            }
            catch (Exception ex)
            {
                // The failure and its message go to the bar-code log as well as to the message
                // label.
                testMainCtlBoardRslt.The451PaperBoxInfoFailCount++;
                log.WriteLog(logFileName, "451纸盒状态异常：" + ex.Message);
                string btnTxt = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btnGetPaperInfo), "√");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the paper query, applied to ink boxes and giving "有墨" or "无墨" lines.
        /// </summary>
        private void btnGetInkInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsCircleTest())
                {
                    return;
                }
                //切换按钮的选中状态，如果状态为False，则返回
                if (ctucMainCtlBoard.SwitchBtn(this.listSelectMainCtlBoard, btnGetInkInfo))
                {
                    return;
                }
                string inkMsg = string.Empty;
                testMainCtlBoardRslt.The451InkBoxInfoCount++;
                List<InkBoxInfo> lstInkBoxInfo = thePrinter_Independ.GetInkInfo();
                foreach (InkBoxInfo info in lstInkBoxInfo)
                {
                    inkMsg += string.Format("墨盒{0}:{1}\r\n", info.BoxNumber, info.HasInk ? "有墨" : "无墨");
                }
                log.WriteLog(logFileName, inkMsg);
                testMainCtlBoardRslt.The451InkBoxInfoSuccessCount++;
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, inkMsg);
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(this.listSelectMainCtlBoard, btnGetInkInfo);
            }
            catch (Exception ex)
            {
                testMainCtlBoardRslt.The451InkBoxInfoFailCount++;
                log.WriteLog(logFileName, "451墨盒状态异常：" + ex.Message);
                string btnTxt = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btnGetInkInfo), "√");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }
        /// <summary>
        /// Expected box patterns for the light tests, indexed by light enum value minus one; the
        /// first seven have one character per ink box and the last two one per paper box.
        /// </summary>
        private string[] inkStates = new string[] { "0001", "0010", "0100", "1000", "1001", "1010", "1100", "01", "10" };
        private void btnCheckShakeAlarmStatus_Click(object sender, RoutedEventArgs e)
        {
            // There is no IsCircleTest check here, so this query runs even in cycle mode without
            // select all.
            try
            {
                //切换按钮的选中状态，如果状态为False，则返回
                if (ctucMainCtlBoard.SwitchBtn(this.listSelectMainCtlBoard, btnCheckShakeAlarmStatus))
                {
                    return;
                }
                #region 震动报警器状态逻辑：总控测试：用户点击，返回值：大于0为成功

                // The reported TheBool is the outcome, with "有震动" and "无震动" passed as the two
                // outcome labels.
                string msg = AutoTestCommon.CalculTestCount<MainCtlBoardTestRsltClass>(testMainCtlBoardRslt, btnCheckShakeAlarmStatus, thePrinter_Independ.GetShakeAlarmStatus().TheBool, logFileName, "有震动", "无震动");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, msg + "\r\n");
                #endregion
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(this.listSelectMainCtlBoard, btnCheckShakeAlarmStatus);
            }
            catch (Exception ex)
            {
                string btnTxt = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btnCheckShakeAlarmStatus), "√");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        private void btnMoneyEntryLightState_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsCircleTest())
                {
                    return;
                }
                //切换按钮的选中状态，如果状态为False，则返回
                if (ctucMainCtlBoard.SwitchBtn(this.listSelectMainCtlBoard, btnMoneyEntryLightState))
                {
                    return;
                }
                #region 获取入钞口灯状态
                // The lamp state reported by the board is recorded as the outcome, with "开" and
                // "关" passed as the labels.
                string msg = AutoTestCommon.CalculTestCount<MainCtlBoardTestRsltClass>(testMainCtlBoardRslt, btnMoneyEntryLightState, thePrinter_Independ.GetMoneyEntryLightStatus().TheBool, logFileName, "开", "关");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, msg + "\r\n");
                #endregion
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(this.listSelectMainCtlBoard, btnMoneyEntryLightState);
            }
            catch (Exception ex)
            {
                string btnTxt = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btnMoneyEntryLightState), "√");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        private void btnOpenCloseShakeAlarm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //切换按钮的选中状态，如果状态为False，则返回
                if (ctucMainCtlBoard.SwitchBtn(this.listSelectMainCtlBoard, btnOpenCloseShakeAlarm))
                {
                    return;
                }
                #region 震动报警器逻辑：总控测试：用户点击，返回值：无
                string msg = string.Empty;
                string btnTxt = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btnOpenCloseShakeAlarm), "√");
                // A caption starting with "开" opens the alarm and any other caption closes it; the
                // caption flips after the outcome is recorded and stays as it was if the device
                // call throws.
                if (btnTxt.StartsWith("开"))
                {
                    msg = AutoTestCommon.CalculTestCount<MainCtlBoardTestRsltClass>(testMainCtlBoardRslt, btnOpenCloseShakeAlarm, thePrinter_Independ.OpenShakeAlarm().TheBool, logFileName, "成功", "失败");
                    Common.Common.SetBtnText(btnOpenCloseShakeAlarm, "关" + btnTxt.Substring(1));
                }
                else
                {
                    msg = AutoTestCommon.CalculTestCount<MainCtlBoardTestRsltClass>(testMainCtlBoardRslt, btnOpenCloseShakeAlarm, thePrinter_Independ.CloseShakeAlarm().TheBool, logFileName, "成功", "失败");
                    Common.Common.SetBtnText(btnOpenCloseShakeAlarm, "开" + btnTxt.Substring(1));
                }
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, msg + "\r\n");
                #endregion
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(this.listSelectMainCtlBoard, btnOpenCloseShakeAlarm);
            }
            catch (Exception ex)
            {
                string btnTxt = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btnOpenCloseShakeAlarm), "√");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        private void btnResetSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsCircleTest())
                {
                    return;
                }
                //切换按钮的选中状态，如果状态为False，则返回
                if (ctucMainCtlBoard.SwitchBtn(this.listSelectMainCtlBoard, btnResetSystem))
                {
                    return;
                }
                #region 主控板复位逻辑：总控测试：用户点击，返回值：大于0为成功
                // The reset result is recorded like the other queries, with "成功" and "失败" as the
                // labels.
                string msg = AutoTestCommon.CalculTestCount<MainCtlBoardTestRsltClass>(testMainCtlBoardRslt, btnResetSystem, thePrinter_Independ.ResetSystem().TheBool, logFileName, "成功", "失败");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, msg + "\r\n");
                #endregion
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(this.listSelectMainCtlBoard, btnResetSystem);
            }
            catch (Exception ex)
            {
                string btnTxt = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btnResetSystem), "√");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_7D.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        private void btnOpen451GetPaperExportLight_Click(object sender, RoutedEventArgs e)
        {
            //451取纸口灯
            ExcuteTurnOnOffMethod(btnOpen451GetPaperExportLight);
        }

        /// <summary>
        /// Shared ending of Init (firstInit true) and OpenCOM (false); it can run on a worker
        /// thread, so each UI change goes through the dispatcher.
        /// </summary>
        public void AfterInitProcess(bool firstInit)
        {
            string msg = string.Empty;
            if (thePrinter_Independ.IsFindCOM)
            {
                this.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        // On first load the group stays disabled until a bar code is entered;
                        // after a manual open it is enabled right away, including the shake alarm
                        // buttons that bar-code entry keeps off.
                        if (firstInit)
                        {
                            DaldaRelPrinter.Common.Common.switch_button_state(this.gbboxNorvaTra_Independ, false);
                        }
                        else
                        {
                            DaldaRelPrinter.Common.Common.switch_button_state(this.gbboxNorvaTra_Independ, true);
                        }
                        // No cycle is running yet, so the stop button is kept off.
                        ctucMainCtlBoard.btnStopTest.IsEnabled = false;
                        this.ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;
                        this.ucbcocSDP_7D.btnSwitchCOM.Content = "关闭串口";
                    }));
                // E.g. with port COM3 the title becomes the base title followed by "（串口：COM3）".
                msg = this.title + "（串口：" + thePrinter_Independ.UsingCOM + "）";
                this.UpdateWindowTitle(msg);
            }
            else
            {
                //打开串口失败
                msg = this.title + "（串口：未找到）";
                this.UpdateWindowTitle(msg);
                this.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        DaldaRelPrinter.Common.Common.switch_button_state(this.gbboxNorvaTra_Independ, false);
                        this.ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;
                        this.ucbcocSDP_7D.btnSwitchCOM.Content = "打开串口";
                    }));
                // Msg from the device object is shown to explain why no port was found.
                MessageBox.Show(thePrinter_Independ.Msg);
            }
        }

        /// <summary>
        /// 打开COM
        /// </summary>
        private void OpenCOM()
        {
            // Runs on the background thread started by the port button.
            try
            {
                string usingCOM = Common.Common.GetLastCom(this.LastComPath);
                if (this.thePrinter_Independ == null)
                {
                    // A new object is built with the recorded port and FindCOM is also called with
                    // it; without a record the parameterless constructor is used.
                    if (!string.IsNullOrEmpty(usingCOM))
                    {
                        thePrinter_Independ = new DaldaRelPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ(usingCOM);
                        thePrinter_Independ.FindCOM(usingCOM);
                    }
                    else
                    {
                        thePrinter_Independ = new DaldaRelPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ();
                    }
                    AfterInitProcess(false);
                }
                else
                {
                    // For an existing object the search reruns with whatever GetLastCom returned.
                    thePrinter_Independ.FindCOM(usingCOM);
                    AfterInitProcess(false);
                }
            }
            catch (Exception ex)
            {
                //在查找COM异常时，未找到COM
                this.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        // Same recovery as in Init: the port button is re-enabled as "打开串口", the
                        // group disabled and the record file removed.
                        this.UpdateWindowTitle(this.title + "（串口：未找到）");
                        DaldaRelPrinter.Common.Common.switch_button_state(this.gbboxNorvaTra_Independ, false);
                        this.ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;
                        this.ucbcocSDP_7D.btnSwitchCOM.Content = "打开串口";
                    }));
                DaldaRelPrinter.Common.Common.DeleteComRecordFile(this.LastComPath, ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Same path as the other light buttons, through ExcuteTurnOnOffMethod.
        /// </summary>
        private void btnOpenLGPLight_Click(object sender, RoutedEventArgs e)
        {
            //导光板灯
            ExcuteTurnOnOffMethod(btnOpenLGPLight);
        }
    }
    #endregion
}
