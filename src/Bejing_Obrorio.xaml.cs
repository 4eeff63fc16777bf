/*
 * Runs a child-window test panel that sends commands through a serial-port device object
 * (thePrinter) to switch lights, read paper, ink and alarm status and reset the board, and logs
 * each result to a per-barcode log file. On load, Init runs on a background thread: it tries the
 * port saved in a text file beside the executable, falls back to the parameterless device
 * constructor, and hands the outcome to AfterInitProcess, which updates the UI through the
 * Dispatcher and saves the port name again. A hook on the hosting window's message loop watches
 * for serial-port removal and closes the port, stopping any running circle test first. After the
 * first load the command buttons stay off until a barcode is entered, while reopening the port
 * through the switch button turns them on directly. Each command handler either stops at its
 * circle-test selection check or sends its command and updates the counters in
 * testMainCtlBoardRslt, which the stop handler turns into a summary report.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DaldaRelPrinter;
using DaldaRelPrinter.Common;
using System.Threading;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using DaldaRelPrinter.Bejing_Obrorio;
using DaldaRelPrinter.Interface;
using System.ComponentModel;
using System.Linq;
using System.IO;

namespace testInterface
{
    /// <summary>
    /// Bejing_Obrorio.xaml 的交互逻辑
    /// </summary>
    public partial class Bejing_Obrorio : Xceed.Wpf.Toolkit.ChildWindow
    {
        /// <summary>
        /// Null until Init or OpenCOM creates it; WndProc and the Closing handler test for null
        /// before using it, and it is replaced by a parameterless instance when the saved port is
        /// not found.
        /// </summary>
        private Beijing_Obrorio_Class thePrinter;
        private Beijing_Obrorio_BothSideLedCtl_Class bothSideCtlBoardLedsObj;

        #region 窗口句柄
        /// <summary>
        /// Called once, in the constructor, to fill childHwnd.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Set in the constructor to whatever window is in the foreground at that moment, which
        /// need not be this child window because it is not shown yet.
        /// </summary>
        public IntPtr childHwnd = IntPtr.Zero;
        /// <summary>
        /// Width and Height are read at construction, so a size not set in XAML is stored as NaN,
        /// the WPF default.
        /// </summary>
        public double childWidth = 0.0;
        public double childHeight = 0.0;
        #endregion

        #region 接收硬件响应
        /// <summary>
        /// Windows WM_DEVICECHANGE message id; WndProc acts on it only when wParam equals
        /// DBT_DEVICE_REMOVE_COMPLETE.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219;
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;
        /// <summary>
        /// Device-type code for a port in the broadcast header; WndProc returns at once for any
        /// other device type.
        /// </summary>
        public const uint DBT_DEVTYP_PORT = 0x00000003;
        /// <summary>
        /// Fixed head of the port broadcast record: three 4-byte fields, so Marshal.SizeOf gives 12
        /// and the null-terminated UTF-16 port name begins 12 bytes after lParam.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }
        /// <summary>
        /// Read first to learn the device type before the record is treated as a port record; its
        /// three fields line up with the fixed port header.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }
        /// <summary>
        /// Hook on this window's message loop, added in Window_Loaded and removed in
        /// Bejing_Obrorio_Closing. It handles the private close message and serial-port removal. It
        /// always returns zero and never sets handled, so messages also go on to default
        /// processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                // This message only clears closeSelf, so the next Closing event skips the
                // confirmation prompt; the window is not closed here.
                if (msg == WM_CLOSE_CHILD)
                {
                    closeSelf = false;
                    return IntPtr.Zero;
                }
                if (msg == WM_DEVICE_CHANGE)
                {
                    // Only completed removals are handled; arrivals and every other wParam fall
                    // through to the final return.
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)//设备拔出
                    {
                        DEV_BROADCAST_HDR hdr;
                        hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));

                        if (hdr.dbch_devicetype != DBT_DEVTYP_PORT)
                        {
                            return IntPtr.Zero;
                        }

                        if (thePrinter == null)
                        {
                            return IntPtr.Zero;
                        }

                        // Offset of the name within the record: with lParam at 0x1000 the 12-byte
                        // header puts the name at 0x100C.
                        int LengthOffsetComport = Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed));
                        string ComName;
                        // The pointer is widened to 64 bits, so this address arithmetic holds in a
                        // 32-bit or a 64-bit process.
                        ComName = Marshal.PtrToStringUni((IntPtr)(lParam.ToInt64() + LengthOffsetComport));

                        // A removal of any other port, for example COM5 while COM3 is in use, is
                        // ignored.
                        if (ComName != thePrinter.UsingCOM)
                        {
                            return IntPtr.Zero;
                        }
                        // When the port was open, a running circle test is stopped first, then the
                        // port is closed and the switch button text reset to "打开串口", so its next
                        // click takes the open branch of UcbcocBeijing_Obrorio_SwitchComEvent.
                        if (thePrinter.IsFindCOM)
                        {
                            if (ctucMainCtlBoard.isCircleTesting)
                            {
                                CtucMainCtlBoard_StopCircleTestEvent(null, null);
                            }
                            Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, "串口设备被拔出，自动关闭串口！");
                            thePrinter.CloseCOM();
                            this.ucbcocBeijing_Obrorio.btnSwitchCOM.Content = "打开串口";
                            Common.switch_button_state(gridNorvaTraBoard, false);
                            this.ucbcocBeijing_Obrorio.btnSwitchCOM.IsEnabled = true;
                            this.Caption = title;
                            return IntPtr.Zero;
                        }
                        // The removed port matches but is not open, so only a notice is shown.
                        Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, "串口设备被拔出！");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from marshaling or the UI updates are reported in the message label, and
                // the hook still returns zero.
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }

            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// Static, so it is shared by every instance of this window; holds the trimmed barcode, or
        /// empty until a non-blank one is entered.
        /// </summary>
        private static string strBarCode = string.Empty;
        /// <summary>
        /// Used as the log name until a barcode is entered; UcbcocBeijing_Obrorio_InputBarCodeEvent
        /// then replaces it with a name built from the barcode.
        /// </summary>
        private string logFileName = "Bejing_Xiehe检测日志.log";
        private string title = "Bejing_Obrorio 测试工具 V1.5 ";   //窗体Title
        /// <summary>
        /// Holds the last port name; read by Init and OpenCOM, rewritten at the end of
        /// AfterInitProcess, and passed to Common.DeleteComRecordFile when opening throws.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + @"Bejing_Obrorio_LastUsingCom.txt";    //存储上一次使用的com口
        /// <summary>
        /// True means the close came from the user and must be confirmed in Bejing_Obrorio_Closing;
        /// WndProc sets it to false on WM_CLOSE_CHILD.
        /// </summary>
        private bool closeSelf = true;  //是否程序关闭本窗体
        /// <summary>
        /// Milliseconds; the start handler replaces it with the chosen number of seconds times 1000
        /// before each circle test.
        /// </summary>
        private int interval = 3000;    //两次启动测试的间隔，区间：3000-60000，用户配置的测试间隔（循环测试用）

        /// <summary>
        /// Passed unchanged to AutoTestCommon.TestInterface on every circle-test step.
        /// </summary>
        public Bejing_Obrorio instance = null;    //窗体本身的实例对象
        /// <summary>
        /// Filled by AutoTestCommon.SwitchAllBtnStatus and handed to SwitchBtn and
        /// JudgeCirTestingBtnStatus in each command handler; the start handler refuses to run while
        /// it is empty.
        /// </summary>
        private List<Button> listSelectMainCtlBoard = new List<Button>();    //需要进行测试的实际列表（循环测试用）：循环测试时，使用此列表
        /// <summary>
        /// Stays null until Init builds the list of function buttons on its background thread.
        /// </summary>
        private List<Button> listAllMainBtns = null;   //所有功能按钮的集合（循环测试用）
        /// <summary>
        /// Replaced with a fresh object at each circle-test start, so counts never carry over
        /// between runs; handlers and AutoTestCommon.CalculTestCount update it, and the stop
        /// handler reports it.
        /// </summary>
        private MainCtlBoardTestRsltClass testMainCtlBoardRslt = new MainCtlBoardTestRsltClass();   //存储测试结果的变量（循环测试用）

        //记数字段
        public class MainCtlBoardTestRsltClass
        {
            /// <summary>
            /// Counters come in triples per test, attempts, successes and failures; testCount and
            /// realTestCount are copied from the circle-test control when a test stops, and the
            /// whole object goes through ReflectCommon.GetClassProperties into the summary report.
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }
            [Description("451打印口灯测试次数")]
            public int The451PrintPortLightCount { get; set; }
            [Description("451打印口灯测试成功次数")]
            public int The451PrintPortLightSuccessCount { get; set; }
            [Description("451打印口灯测试失败次数")]
            public int The451PrintPortLightFailCount { get; set; }
            [Description("证卡打印机灯测试次数")]
            public int LicenceCardPrinterLightCount { get; set; }
            [Description("证卡打印机灯测试成功次数")]
            public int LicenceCardPrinterLightSuccessCount { get; set; }
            [Description("证卡打印机灯测试失败次数")]
            public int LicenceCardPrinterLightFailCount { get; set; }
            [Description("社保卡灯测试次数")]
            public int SocialSecurityCardLightCount { get; set; }
            [Description("社保卡灯测试成功次数")]
            public int SocialSecurityCardLightSuccessCount { get; set; }
            [Description("社保卡灯测试失败次数")]
            public int SocialSecurityCardLightFailCount { get; set; }
            [Description("就诊卡灯测试次数")]
            public int PatientIDCardLightCount { get; set; }
            [Description("就诊卡灯测试成功次数")]
            public int PatientIDCardLightSuccessCount { get; set; }
            [Description("就诊卡灯测试失败次数")]
            public int PatientIDCardLightFailCount { get; set; }
            [Description("银联卡灯测试次数")]
            public int UnionPayCardLightCount { get; set; }
            [Description("银联卡灯测试成功次数")]
            public int UnionPayCardLightSuccessCount { get; set; }
            [Description("银联卡灯测试失败次数")]
            public int UnionPayCardLightFailCount { get; set; }
            [Description("身份证刷卡灯测试次数")]
            public int IDCardLightCount { get; set; }
            [Description("身份证刷卡灯测试成功次数")]
            public int IDCardLightSuccessCount { get; set; }
            [Description("身份证刷卡灯测试失败次数")]
            public int IDCardLightFailCount { get; set; }
            [Description("凭条口灯测试次数")]
            public int ReceiptExportLightCount { get; set; }
            [Description("凭条口灯测试成功次数")]
            public int ReceiptExportLightSuccessCount { get; set; }
            [Description("凭条口灯测试失败次数")]
            public int ReceiptExportLightFailCount { get; set; }
            [Description("入钞口灯测试次数")]
            public int MoneyEntryCameraLightCount { get; set; }
            [Description("入钞口灯测试成功次数")]
            public int MoneyEntryCameraLightSuccessCount { get; set; }
            [Description("入钞口灯测试失败次数")]
            public int MoneyEntryCameraLightFailCount { get; set; }
            [Description("451取纸口灯测试次数")]
            public int The451GetPaperExportLightCount { get; set; }
            [Description("451取纸口灯测试成功次数")]
            public int The451GetPaperExportLightSuccessCount { get; set; }
            [Description("451取纸口灯测试失败次数")]
            public int The451GetPaperExportLightFailCount { get; set; }
            /// <summary>
            /// The paper-box and ink-box triples are incremented directly in their click handlers
            /// rather than through AutoTestCommon.CalculTestCount.
            /// </summary>
            [Description("451纸盒状态测试次数")]
            public int The451PaperBoxInfoCount { get; set; }
            [Description("451纸盒状态测试成功次数")]
            public int The451PaperBoxInfoSuccessCount { get; set; }
            [Description("451纸盒状态测试失败次数")]
            public int The451PaperBoxInfoFailCount { get; set; }
            [Description("451墨盒状态测试次数")]
            public int The451InkBoxInfoCount { get; set; }
            [Description("451墨盒状态测试成功次数")]
            public int The451InkBoxInfoSuccessCount { get; set; }
            [Description("451墨盒状态测试失败次数")]
            public int The451InkBoxInfoFailCount { get; set; }
            [Description("震动报警器状态测试次数")]
            public int CheckShakeAlarmStatusCount { get; set; }
            [Description("震动报警器状态测试成功次数")]
            public int CheckShakeAlarmStatusSuccessCount { get; set; }
            [Description("震动报警器状态测试失败次数")]
            public int CheckShakeAlarmStatusFailCount { get; set; }
            [Description("入钞口灯状态测试次数")]
            public int MoneyEntryLightStateCount { get; set; }
            [Description("入钞口灯状态测试成功次数")]
            public int MoneyEntryLightStateSuccessCount { get; set; }
            [Description("入钞口灯状态测试失败次数")]
            public int MoneyEntryLightStateFailCount { get; set; }
            [Description("震动报警器测试次数")]
            public int ShakeAlarmCount { get; set; }
            [Description("震动报警器测试成功次数")]
            public int ShakeAlarmSuccessCount { get; set; }
            [Description("震动报警器测试失败次数")]
            public int ShakeAlarmFailCount { get; set; }
            [Description("主控板复位测试次数")]
            public int ResetSystemCount { get; set; }
            [Description("主控板复位测试成功次数")]
            public int ResetSystemSuccessCount { get; set; }
            [Description("主控板复位测试失败次数")]
            public int ResetSystemFailCount { get; set; }
        }  // End of MainCtlBoardTestRsltClass

        /// <summary>
        /// Private message id matched in WndProc; receiving it makes the next close skip the
        /// confirmation prompt.
        /// </summary>
        private static int WM_CLOSE_CHILD = 0x0aa;
        /// <summary>
        /// Only wires events and sets the starting state; the port search and the message hook wait
        /// for Window_Loaded, when the hosting window's HwndSource exists.
        /// </summary>
        public Bejing_Obrorio()
        {
            InitializeComponent();
            this.Closing += Bejing_Obrorio_Closing;
            // Stays until AfterInitProcess, or the catch in Init, sets a title that names the
            // port.
            this.Caption = "自动寻找串口中...";

            // Command buttons start disabled and are enabled later, either by a barcode entry or
            // by AfterInitProcess(false).
            Common.switch_button_state(this.gbboxNorvaTraBoard, false);
            childHwnd = GetForegroundWindow(); 
            childWidth = this.Width;
            childHeight = this.Height;


            // The circle-test control raises these to start, stop, run one step, and select or
            // clear all test buttons.
            ctucMainCtlBoard.StartCircleTestEvent += new CircleTestUsrCtl.StartCircleTestDele(CtucMainCtlBoard_StartCircleTestEvent);
            ctucMainCtlBoard.StopCircleTestEvent += new CircleTestUsrCtl.StopCircleTestDele(CtucMainCtlBoard_StopCircleTestEvent);
            ctucMainCtlBoard.DoRealWorkEvent += new CircleTestUsrCtl.DoRealWorkDele(CtucMainCtlBoard_DoRealWorkEvent);
            ctucMainCtlBoard.SelectAllEvent += new CircleTestUsrCtl.SelectAllDele(CtucMainCtlBoard_SelectAllEvent);
            ctucMainCtlBoard.UnSelectAllEvent += new CircleTestUsrCtl.UnSelectAllDele(CtucMainCtlBoard_UnSelectAllEvent);

            // The barcode event enables the command buttons, and the switch event opens or closes
            // the port.
            ucbcocBeijing_Obrorio.InputBarCodeEvent += UcbcocBeijing_Obrorio_InputBarCodeEvent;
            ucbcocBeijing_Obrorio.SwitchComEvent += UcbcocBeijing_Obrorio_SwitchComEvent;
        }
        #region 自定义控件事件
        private void UcbcocBeijing_Obrorio_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            // The button text carries the port state: text beginning with "打开" means the port is
            // closed, so a click opens it, and any other text closes it.
            if (this.ucbcocBeijing_Obrorio.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                // The button stays disabled until AfterInitProcess or the catch in OpenCOM enables
                // it again, which blocks a second open while one is running.
                this.ucbcocBeijing_Obrorio.btnSwitchCOM.IsEnabled = false;
                this.ucbcocBeijing_Obrorio.btnSwitchCOM.Content = "正在打开串口";
                Common.switch_button_state(gbboxNorvaTraBoard, false);
                // Opening runs on a background thread so the search does not freeze the UI;
                // OpenCOM passes its UI changes back through Dispatcher.Invoke.
                Thread thSendCom = new Thread(new ThreadStart(OpenCOM));
                thSendCom.IsBackground = true;
                thSendCom.Start();
            }
            else
            {
                // After closing, command buttons are disabled and the title loses its port name.
                thePrinter.CloseCOM();
                this.ucbcocBeijing_Obrorio.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(gbboxNorvaTraBoard, false);
                this.ucbcocBeijing_Obrorio.btnSwitchCOM.IsEnabled = true;
                this.Caption = title;
            }
        }

        /// <summary>
        /// Function buttons are enabled only after a non-blank barcode is entered. Each barcode
        /// gets its own log file, e.g. code "A1" logs to "Bejing_Obrorio_条码A1检测日志.log".
        /// </summary>
        private void UcbcocBeijing_Obrorio_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            // Whitespace is trimmed, so a barcode of only spaces counts as empty and keeps the
            // command buttons off.
            strBarCode = this.ucbcocBeijing_Obrorio.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                Common.switch_button_state(gbboxNorvaTraBoard, false);
                return;
            }
            // This is the only place in the shown code that enables the command buttons after the
            // first load.
            Common.switch_button_state(gbboxNorvaTraBoard, true);
            // For barcode "A1" the name becomes "Bejing_Obrorio_条码A1检测日志.log", so each barcode's
            // results go to their own file.
            logFileName = "Bejing_Obrorio_条码" + strBarCode + "检测日志.log";
        }

        /// <summary>
        /// 取消全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucMainCtlBoard_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            // Clears the circle-test selection of all function buttons; listAllMainBtns stays null
            // until Init has run.
            AutoTestCommon.SwitchAllBtnStatus(listAllMainBtns, listSelectMainCtlBoard, false);
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucMainCtlBoard_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            // Adds every function button to the circle-test selection.
            AutoTestCommon.SwitchAllBtnStatus(listAllMainBtns, listSelectMainCtlBoard, true);
        }

        /// <summary>
        /// 真正处理事件！
        /// </summary>
        private void CtucMainCtlBoard_DoRealWorkEvent()
        {
            // Called by the circle-test control once per step to run the selected buttons with the
            // configured interval in milliseconds.
            AutoTestCommon.TestInterface(listSelectMainCtlBoard, this.instance, this.interval);
        }

        /// <summary>
        /// 停止测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucMainCtlBoard_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // The stop flag is set before StopCircleTest so the running loop sees it; WndProc also
            // calls this handler with null arguments when the port is unplugged.
            ctucMainCtlBoard.isStop = true;
            ctucMainCtlBoard.StopCircleTest();
            // Waiting runs on a separate thread so the UI thread is not blocked while the test
            // thread finishes its current step.
            Thread thTesting = new Thread(() =>
            {
                // Polls every 1 ms until the circle-test control reports that its loop has ended.
                while (ctucMainCtlBoard.isRunning) //循环等待测试线程停止下来
                {
                    Thread.Sleep(1);
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Common.switch_button_state(gridBejing_Obrorio, true);//恢复按钮
                    // A port closed during the test (device unplugged) keeps its commands off.
                    Common.switch_button_state(gridNorvaTraBoard, thePrinter.IsFindCOM);
                    ctucMainCtlBoard.btnStopTest.IsEnabled = false;

                    // The planned and actual round counts live in the control, so they are copied
                    // in before the report is built.
                    testMainCtlBoardRslt.testCount = ctucMainCtlBoard.testCount;
                    testMainCtlBoardRslt.realTestCount = ctucMainCtlBoard.realTestCount;

                    // The same summary is written to the barcode's log file and shown in a message
                    // box.
                    string msg = ctucMainCtlBoard.PrintTestResult(ReflectCommon.GetClassProperties(testMainCtlBoardRslt));
                    log.WriteLog(logFileName, msg);
                    MessageBox.Show(msg);//弹出统计消息
                }));
            });
            thTesting.IsBackground = true;
            thTesting.Start();
        }

        /// <summary>
        /// 开始测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucMainCtlBoard_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checked first because a circle test sends serial commands on every step.
                if (!thePrinter.IsFindCOM)
                {
                    MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                    return;
                }
                if (listSelectMainCtlBoard.Count <= 0)
                {
                    MessageBox.Show("未选择要进行测试的按钮！请选择！");
                    return;
                }

                // The combo box holds whole seconds; for example "5" gives 5000 ms, and a null
                // selection or a non-number throws into the catch below.
                this.interval = int.Parse(ctucMainCtlBoard.cbboxTestInterval.SelectedItem.ToString());
                this.interval *= 1000;  //1000毫秒=1秒=1000毫秒

                // Fresh counters for this run; the stop handler reads this object when the run
                // ends.
                testMainCtlBoardRslt = new MainCtlBoardTestRsltClass();

                // The whole panel is disabled during the run; the stop handler enables it again.
                Common.switch_button_state(gridBejing_Obrorio, false);
                ctucMainCtlBoard.StartCircleTest();
            }
            catch (Exception ex)
            {
                MessageBox.Show("电控主板循环测试出错：" + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 窗口关闭处理函数(这里窗口错误值关闭本身，不会关闭主窗口)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bejing_Obrorio_Closing(object sender, CancelEventArgs e)
        {
            // Only a user-initiated close asks for confirmation; a close after WM_CLOSE_CHILD goes
            // straight to cleanup.
            if (closeSelf)
            {
                MessageBoxResult rsltMBR = MessageBox.Show("确定要关闭Bejing_Xiehe测试工具?", "提示", MessageBoxButton.YesNo);
                if (rsltMBR == MessageBoxResult.No)//放弃关闭
                {
                    e.Cancel = true;
                    return;
                }
                Common.FlushMemory();
            }
            // The port is closed on every accepted close so it is free the next time the window
            // opens.
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }
            // A new delegate over the same method compares equal to the one added in
            // Window_Loaded, so RemoveHook finds and removes it.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.RemoveHook(new HwndSourceHook(WndProc));//移除监听接口 
        }

        #region 窗口初始化操作
        /// <summary>
        /// Dispatcher.Invoke lets background threads set the caption and waits until it is done;
        /// called from the UI thread it runs at once.
        /// </summary>
        private void UpdateWindowTitle(string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Caption = msg;
            }));
        }
        /// <summary>
        /// Sets a group box header through the Dispatcher in the same way.
        /// </summary>
        private void UpdateGroupBoxTitle(GroupBox gbox, string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                gbox.Header = msg;
            }));
        }
        /// <summary>
        /// 窗体初始化，放到线程里面的处理函数
        /// </summary>
        private void Init()
        {
            try
            {
                //加载所有功能按钮
                this.listAllMainBtns = new List<Button>(){this.btn451PrintPortLight     //"开451打印口灯图标"
                                            ,this.btnLicenceCardPrinterLight            //"开证卡打印机灯图标"
                                            ,this.btnSocialSecurityCardLight            //"开社保卡灯图标"
                                            ,this.btnPatientIDCardLight                 //"开就诊卡灯图标"
                                            ,this.btnUnionPayCardLight                  //"开银联卡灯图标"
                                            ,this.btnIDCardLight                        //"开身份证刷卡灯图标"
                                            ,this.btnReceiptExportLight                 //"开凭条口灯图标"
                                            ,this.btnMoneyEntryCameraLight              //"开入钞口灯图标"

                                            ,this.btnOpen451GetPaperExportLight         //"开451取纸口灯"
                                            ,this.btnGetPaperInfo                       //"451纸盒状态"
                                            ,this.btnGetInkInfo                         //"451墨盒状态"
                                            ,this.btnCheckShakeAlarmStatus              //震动报警器状态
                                            ,this.btnMoneyEntryLightState               //入钞口灯状态
                                            ,this.btnOpenCloseShakeAlarm                //"开震动报警"
                                            ,this.btnResetSystem                        //主控板复位
                                       };
                // When select-all is already checked, every button joins the circle-test selection
                // as soon as the list exists.
                if (AutoTestCommon.GetCheckBoxValue(this.ctucMainCtlBoard.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(this.listAllMainBtns, this.listSelectMainCtlBoard, true);
                }

                // Tries the port used last time first; if that port is not found the device object
                // is rebuilt with the parameterless constructor.
                string lastCom = Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(lastCom))
                {
                    thePrinter = new Beijing_Obrorio_Class(lastCom);
                    if (!thePrinter.IsFindCOM)
                    {
                        thePrinter = null;
                        thePrinter = new Beijing_Obrorio_Class();
                    }
                }
                else
                {
                    thePrinter = new Beijing_Obrorio_Class();
                }

                // firstInit true keeps the command buttons off until a barcode is entered.
                AfterInitProcess(true);
            }
            catch (Exception ex)
            {
                // On failure the switch button is left enabled as "打开串口" so the user can retry
                // through OpenCOM.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(this.gbboxNorvaTraBoard, false);
                    this.ucbcocBeijing_Obrorio.btnSwitchCOM.IsEnabled = true;
                    this.ucbcocBeijing_Obrorio.btnSwitchCOM.Content = "打开串口";

                }));
                MessageBox.Show("初始化异常：" + ex.Message);
                // Passes the error message to Common.DeleteComRecordFile together with the
                // saved-port file path.
                Common.DeleteComRecordFile(LastComPath, ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 窗体初始化完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Init runs off the UI thread because finding and opening the port can take time; it
            // updates the UI through the Dispatcher.
            Thread thInit = new Thread(new ThreadStart(Init));
            thInit.IsBackground = true;
            thInit.Start();

            // Because this is a child window, FromVisual returns the HwndSource of the hosting
            // top-level window, so the hook sees that window's messages, including device changes.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;//接收接口信息 
            source.AddHook(new HwndSourceHook(WndProc));
        }
        #region 各按钮操作函数
        /// <summary>
        /// 操作灯
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="lightType"></param>
        private void TurnOnOffLight(Button btn, LightInfo.EnumLightType lightType)
        {
            string btnActionName = string.Empty;
            string strReturnMsg = string.Empty;
            // The trailing "√" is removed before the text is read, so the "开"/"关" prefix decides
            // the action whether or not the mark is present.
            btnActionName = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btn), "√");
            // For "开凭条口灯" the light is turned on and the text becomes "关凭条口灯"; the next click
            // turns it off and restores "开凭条口灯".
            if (btnActionName.StartsWith("开"))
            {
                // CalculTestCount receives the result object, the button, the light state from the
                // device reply, the log file name and the two result words, and returns the
                // message shown below.
                strReturnMsg = AutoTestCommon.CalculTestCount(this.testMainCtlBoardRslt, btn, thePrinter.TurnOnLight(lightType).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "关" + btnActionName.Substring(1));
            }
            else
            {
                strReturnMsg = AutoTestCommon.CalculTestCount(this.testMainCtlBoardRslt, btn, thePrinter.TurnOffLight(lightType).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "开" + btnActionName.Substring(1));
            }
            Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, strReturnMsg + "\r\n");
        }

        private void btn451PrintPortLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btn451PrintPortLight, LightInfo.EnumLightType.The451PrintPortLight);
        }

        private void LightOperate(Button btn, LightInfo.EnumLightType lightType)
        {
            string btnActionName = "";
            try
            {
                // Read before the other steps so the catch message can name the action.
                btnActionName = Common.RemoveLastChar(Common.GetBtnText(btn), "√");
                // When SwitchBtn returns true the click ends here and no command is sent to the
                // device.
                if (this.ctucMainCtlBoard.SwitchBtn(listSelectMainCtlBoard, btn))
                {
                    return;
                }
                TurnOnOffLight(btn, lightType);
                // Runs after the command, with the same selection list and button as SwitchBtn.
                this.ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelectMainCtlBoard, btn);
            }
            catch (Exception ex)
            {
                // Errors, including a null thePrinter, are only reported here; no counters are
                // changed.
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, btnActionName + "操作异常：" + ex.Message);
            }
        }

        private void btnMoneyEntryCameraLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnMoneyEntryCameraLight, LightInfo.EnumLightType.MoneyEntryCameraLight);
        }

        private void btnLicenceCardPrinterLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnLicenceCardPrinterLight, LightInfo.EnumLightType.LicenceCardPrinterLight);
        }

        private void btnIDCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnIDCardLight, LightInfo.EnumLightType.IDCardLight);
        }

        private void btnUnionPayCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnUnionPayCardLight, LightInfo.EnumLightType.UnionPayCardLight);
        }

        private void btnSocialSecurityCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnSocialSecurityCardLight, LightInfo.EnumLightType.SocialSecurityCardLight);
        }

        private void btnPatientIDCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnPatientIDCardLight, LightInfo.EnumLightType.PatientIDCardLight);
        }

        private void btnReceiptExportLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnReceiptExportLight, LightInfo.EnumLightType.ReceiptExportLight);
        }

        private void btnGetPaperInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucMainCtlBoard.SwitchBtn(listSelectMainCtlBoard, btnGetPaperInfo))
                {
                    return;
                }

                // The attempt is counted before the device call, so a thrown call leaves one
                // attempt with one failure.
                this.testMainCtlBoardRslt.The451PaperBoxInfoCount++;
                List<PaperBoxInfo> listPaper = thePrinter.GetPaperInfo();
                string msg = string.Empty;
                // One line per box, for example "纸盒1:有纸"; an empty list yields an empty message
                // that is still logged.
                foreach (PaperBoxInfo paperBoxInfo in listPaper)
                {
                    msg += string.Format("纸盒{0}:{1}\r\n", paperBoxInfo.BoxNumber, paperBoxInfo.HasPaper ? "有纸" : "无纸");
                }

                log.WriteLog(logFileName, msg);
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, msg);
                // Success is counted only after the status has been read, logged and shown.
                this.testMainCtlBoardRslt.The451PaperBoxInfoSuccessCount++;
                this.ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelectMainCtlBoard, btnGetPaperInfo);
            }
            catch (Exception ex)
            {
                // Any exception from the query, the logging or the UI update counts as a failure.
                this.testMainCtlBoardRslt.The451PaperBoxInfoFailCount++;
                log.WriteLog(logFileName, "451纸盒状态异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, "451纸盒状态异常：" + ex.Message);
            }
        }

        private void btnGetInkInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucMainCtlBoard.SwitchBtn(listSelectMainCtlBoard, btnGetInkInfo))
                {
                    return;
                }

                string logMsg = string.Empty;
                // Attempts, successes and failures are counted the same way as for the paper
                // boxes, one line per ink box, for example "墨盒2:无墨".
                this.testMainCtlBoardRslt.The451InkBoxInfoCount++;
                List<InkBoxInfo> listInk = thePrinter.GetInkInfo();
                foreach (InkBoxInfo inkBoxInfo in listInk)
                {
                    logMsg += string.Format("墨盒{0}:{1}\r\n", inkBoxInfo.BoxNumber, inkBoxInfo.HasInk ? "有墨" : "无墨");
                }
                log.WriteLog(logFileName, logMsg);
                this.testMainCtlBoardRslt.The451InkBoxInfoSuccessCount++;
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, logMsg);
                this.ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelectMainCtlBoard, btnGetInkInfo);
            }
            catch (Exception ex)
            {
                this.testMainCtlBoardRslt.The451InkBoxInfoFailCount++;
                log.WriteLog(logFileName, "451墨盒状态异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, "451墨盒状态异常：" + ex.Message);
            }
        }

        private void btnCheckShakeAlarmStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucMainCtlBoard.SwitchBtn(listSelectMainCtlBoard, btnCheckShakeAlarmStatus))
                {
                    return;
                }
                // The alarm state from the device reply is passed with the words "有震动" and "无震动"
                // for the returned message.
                string msg = AutoTestCommon.CalculTestCount(this.testMainCtlBoardRslt, btnCheckShakeAlarmStatus, thePrinter.IsAlarmIng().TheBool, logFileName, "有震动", "无震动");
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, msg + "\r\n");
                this.ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelectMainCtlBoard, btnCheckShakeAlarmStatus);
            }
            catch (Exception ex)
            {
                string btnActionName = Common.RemoveLastChar(Common.GetBtnText(btnCheckShakeAlarmStatus), "√");
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, btnActionName + "操作异常：" + ex.Message);
            }
        }

        private void btnMoneyEntryLightState_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucMainCtlBoard.SwitchBtn(listSelectMainCtlBoard, btnMoneyEntryLightState))
                {
                    return;
                }
                // The light state is passed with the words "开" and "关" for the returned message.
                string msg = AutoTestCommon.CalculTestCount(this.testMainCtlBoardRslt, btnMoneyEntryLightState, thePrinter.GetMoneyEntryLightStatus().TheBool, logFileName, "开", "关");
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, msg + "\r\n");
                this.ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelectMainCtlBoard, btnMoneyEntryLightState);
            }
            catch (Exception ex)
            {
                string btnActionName = Common.RemoveLastChar(Common.GetBtnText(btnMoneyEntryLightState), "√");
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, btnActionName + "操作异常：" + ex.Message);
            }
        }

        private void btnOpenCloseShakeAlarm_Click(object sender, RoutedEventArgs e)
        {
            string btnActionName = string.Empty;
            try
            {
                if (this.ctucMainCtlBoard.SwitchBtn(listSelectMainCtlBoard, btnOpenCloseShakeAlarm))
                {
                    return;
                }
                string msg = string.Empty;
                // Same text toggle as the lights: "开" sends OpenAlarm and switches the text to
                // "关", otherwise CloseAlarm is sent and the text switches back.
                btnActionName = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnOpenCloseShakeAlarm), "√");
                if (btnActionName.StartsWith("开"))
                {
                    msg = AutoTestCommon.CalculTestCount(this.testMainCtlBoardRslt, btnOpenCloseShakeAlarm, thePrinter.OpenAlarm().TheBool, logFileName, "成功", "失败");
                    Common.SetBtnText(btnOpenCloseShakeAlarm, "关" + btnActionName.Substring(1));
                }
                else
                {
                    msg = AutoTestCommon.CalculTestCount(this.testMainCtlBoardRslt, btnOpenCloseShakeAlarm, thePrinter.CloseAlarm().TheBool, logFileName, "成功", "失败");
                    Common.SetBtnText(btnOpenCloseShakeAlarm, "开" + btnActionName.Substring(1));
                }
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, msg + "\r\n");
                this.ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelectMainCtlBoard, btnOpenCloseShakeAlarm);
            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, btnActionName + "操作异常：" + ex.Message);
            }
        }

        private void btnResetSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucMainCtlBoard.SwitchBtn(listSelectMainCtlBoard, btnResetSystem))
                {
                    return;
                }
                // Sends thePrinter.ResetPaper and records its TheBool result against this button.
                string msg = AutoTestCommon.CalculTestCount(this.testMainCtlBoardRslt, btnResetSystem, thePrinter.ResetPaper().TheBool, logFileName, "成功", "失败");
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, msg + "\r\n");
                this.ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelectMainCtlBoard, btnResetSystem);
            }
            catch (Exception ex)
            {
                string btnActionName = Common.RemoveLastChar(Common.GetBtnText(btnResetSystem), "√");
                Common.UpdateMsgTxt(ucsmBeijing_Obrorio.lbMsg, btnActionName + "操作异常：" + ex.Message);
            }
        }

        private void btnOpen451GetPaperExportLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnOpen451GetPaperExportLight, LightInfo.EnumLightType.The451GetPaperExportLight);
        }
        #endregion

        /// <summary>
        /// 窗口初始化部分完成后，需要进行的操作
        /// </summary>
        public void AfterInitProcess(bool firstInit)
        {
            string title_addCom = string.Empty;
            // Called from a background thread by Init and OpenCOM; every UI change goes through
            // the Dispatcher.
            if (thePrinter.IsFindCOM)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // On first load the command buttons stay off until a barcode is entered; after
                    // a manual reopen they are enabled at once.
                    if (firstInit)
                    {
                        Common.switch_button_state(gridNorvaTraBoard, false);
                    }
                    else
                    {
                        Common.switch_button_state(gridNorvaTraBoard, true);
                    }

                    ctucMainCtlBoard.btnStopTest.IsEnabled = false;
                    this.ucbcocBeijing_Obrorio.btnSwitchCOM.IsEnabled = true;
                    // The new text sends the next click of the switch button into the close
                    // branch.
                    this.ucbcocBeijing_Obrorio.btnSwitchCOM.Content = "关闭串口";
                }));
                title_addCom = title + "（串口：" + thePrinter.UsingCOM + "）";
                UpdateWindowTitle(title_addCom);
            }
            else
            {
                title_addCom = title + "（串口：未找到）";
                UpdateWindowTitle(title_addCom);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    Common.switch_button_state(gridNorvaTraBoard, false);
                    this.ucbcocBeijing_Obrorio.btnSwitchCOM.IsEnabled = true;
                    this.ucbcocBeijing_Obrorio.btnSwitchCOM.Content = "打开串口";
                }));

                // Shows the device object's own message for why no port was found.
                MessageBox.Show(thePrinter.Msg);
            }
            // Runs whether or not a port was found, so the file always holds the device object's
            // current UsingCOM value.
            File.WriteAllText(LastComPath, thePrinter.UsingCOM);
        }
        /// <summary>
        /// 打开com口
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                // Read again on every open, so a port saved by an earlier AfterInitProcess is
                // tried first.
                string lastCom = Common.GetLastCom(LastComPath);
                // Null when Init failed before creating the device object; then the same
                // first-open logic as Init is used.
                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(lastCom))
                    {
                        thePrinter = new Beijing_Obrorio_Class(lastCom);
                        if (!thePrinter.IsFindCOM)
                        {
                            thePrinter = null;
                            thePrinter = new Beijing_Obrorio_Class();
                        }
                    }
                    else
                    {
                        thePrinter = new Beijing_Obrorio_Class();
                    }
                }
                else
                {
                    // An existing device object is reused and only told to search again, starting
                    // from the saved port.
                    thePrinter.FindCOM(lastCom);
                }
                // firstInit false makes AfterInitProcess enable the command buttons at once when a
                // port is found.
                AfterInitProcess(false);
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(this.gbboxNorvaTraBoard, false);
                    this.ucbcocBeijing_Obrorio.btnSwitchCOM.IsEnabled = true;
                    this.ucbcocBeijing_Obrorio.btnSwitchCOM.Content = "打开串口";

                }));
                // Like Init's catch, passes the error to Common.DeleteComRecordFile before showing
                // it.
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
