/*
 * Runs a WPF test bench for an SDP_2 printer through one SDP_2_Class object held in thePrinter.
 * Window_Loaded starts Init on a worker thread. Init reads the last used ports from a text file,
 * builds thePrinter, and calls AfterInitProcess, which sets the caption, rewrites that file and
 * sets the button groups. Each test handler first asks ctucSDP_2.SwitchBtn whether the click only
 * toggles the button's place in listSelect. If not, it calls the printer, adds the outcome to
 * testRslt, and shows the message. A window hook watches for serial-port removal and closes the
 * ports, while the barcode entry enables the test groups and picks the log file.
 */
using JuDingPrinter;
using JuDingPrinter.SDP_2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Interop;
using Xceed.Wpf.Toolkit;
using JuDingPrinter.Interface;
using JuDingPrinter.Common;
using System.ComponentModel;
using testInterface;
using XunYuan_RFID;
using System.Runtime.InteropServices;
using System.Threading;
using MessageBox = System.Windows.MessageBox;

namespace testInterface
{
    /// <summary>
    /// SDP_2.xaml 的交互逻辑
    /// </summary>
    public partial class SDP_2 : ChildWindow
    {
        #region 变量与结构体

        public const int DBT_DEVICEARRIVAL = 0x8000;  //即将插入设备 
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;//已拔出设备 
        /// <summary>
        /// Windows sends this message id for device arrival and removal; WndProc compares the
        /// incoming message with it before it looks at wParam.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219;
        public const uint DBT_DEVTYP_PORT = 0x00000003;  //COM接口 

        /// <summary>
        /// Mirrors the fixed start of a port broadcast record: three uints, 12 bytes in all.
        /// WndProc uses its marshalled size as the offset where the port name's UTF-16 text begins.
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }

        /// <summary>
        /// Common header of every device broadcast. WndProc reads it first so that it can leave
        /// before reading a port name from records that are not ports.
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            public UInt32 dbch_size;
            public UInt32 dbch_devicetype;
            public UInt32 dbch_reserved;
        }

        /// <summary>
        /// Stays null until Init or OpenCOM assigns it. Every test handler dereferences it, so
        /// these handlers only work after one of those two has run.
        /// </summary>
        private JuDingPrinter.SDP_2.SDP_2_Class thePrinter;
        /// <summary>
        /// Holds "mcb|ink|rfid" as written by AfterInitProcess. Init and OpenCOM split it on '|'
        /// and pass only the first two fields to SDP_2_Class.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_2_LastUsingCom.txt";
        /// <summary>
        /// Replaced when a barcode is entered. For example, barcode A12 gives
        /// "SDP_2_条码A12检测日志.log". Until then, results go to this default name.
        /// </summary>
        private string logFileName = "SDP_2检测日志.log";
        /// <summary>
        /// Base caption. AfterInitProcess appends the port summary to it, and closing the ports
        /// puts it back alone.
        /// </summary>
        private string title = "SDP_2 测试工具 V1.0 ";
        /// <summary>
        /// Set in the constructor from GetForegroundWindow, next to the starting width and height,
        /// and exposed publicly together with them.
        /// </summary>
        public IntPtr childHwnd;
        public double childWidth;
        public double childHeight;
        /// <summary>
        /// Cleared only when WndProc sees WM_CLOSE_CHILD. While false, Closing skips the
        /// confirmation box and FlushMemory but still closes the ports and removes the hook.
        /// </summary>
        private bool closeSelf = true;//关闭自身
        private XunYuan_RFID.XunYuan_RFID_Printer RfidObj = new XunYuan_RFID.XunYuan_RFID_Printer();

        //测试变量
        #region AutoTests
        public int interval = 3000;
        /// <summary>
        /// Buttons picked for the circle test. SwitchBtn and SwitchAllBtnStatus edit it, and
        /// DoRealWork may replace it with the ink buttons alone.
        /// </summary>
        private List<Button> listSelect = new List<Button>();

        /// <summary>
        /// Counters for the circle-test report. Handlers that add to it directly pass the button
        /// caption without its trailing "√" plus "测试次数", "测试成功次数" or "测试失败次数"; these strings match
        /// the Description texts here, e.g. "7280纸张信息" + "测试次数". Renaming a button caption without
        /// its Description would break that match. testCount and realTestCount are copied in only
        /// when a circle test stops.
        /// </summary>
        public class TestResult
        {
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }
            [Description("初始化状态测试次数")]
            public int CheckInitStatusCount { get; set; }
            [Description("初始化状态测试成功次数")]
            public int CheckInitStatusSuccessCount { get; set; }
            [Description("初始化状态测试失败次数")]
            public int CheckInitStatusFailCount { get; set; }
            [Description("全部传感器状态测试次数")]
            public int GetAllSensorsStatusCount { get; set; }
            [Description("全部传感器状态测试成功次数")]
            public int GetAllSensorsStatusSuccessCount { get; set; }
            [Description("全部传感器状态测试失败次数")]
            public int GetAllSensorsStatusFailCount { get; set; }
            [Description("出片通道状态测试次数")]
            public int GetFilmOutputChannelStatusCount { get; set; }
            [Description("出片通道状态测试成功次数")]
            public int GetFilmOutputChannelStatusSuccessCount { get; set; }
            [Description("出片通道状态测试失败次数")]
            public int GetFilmOutputChannelStatusFailCount { get; set; }
            [Description("通道电机状态测试次数")]
            public int GetMotorStatusCount { get; set; }
            [Description("通道电机状态测试成功次数")]
            public int GetMotorStatusSuccessCount { get; set; }
            [Description("通道电机状态测试失败次数")]
            public int GetMotorStatusFailCount { get; set; }
            [Description("机器内部温度状态测试次数")]
            public int GetMachineTempStatusCount { get; set; }
            [Description("机器内部温度状态测试成功次数")]
            public int GetMachineTempStatusSuccessCount { get; set; }
            [Description("机器内部温度状态测试失败次数")]
            public int GetMachineTempStatusFailCount { get; set; }
            [Description("加热器温度状态测试次数")]
            public int GetHeaterTempStatusCount { get; set; }
            [Description("加热器温度状态测试成功次数")]
            public int GetHeaterTempStatusSuccessCount { get; set; }
            [Description("加热器温度状态测试失败次数")]
            public int GetHeaterTempStatusFailCount { get; set; }
            [Description("加热器状态测试次数")]
            public int GetHeaterStatusCount { get; set; }
            [Description("加热器状态测试成功次数")]
            public int GetHeaterStatusSuccessCount { get; set; }
            [Description("加热器状态测试失败次数")]
            public int GetHeaterStatusFailCount { get; set; }
            [Description("加热器温度测试次数")]
            public int GetHeaterTempCount { get; set; }
            [Description("加热器温度测试成功次数")]
            public int GetHeaterTempSuccessCount { get; set; }
            [Description("加热器温度测试失败次数")]
            public int GetHeaterTempFailCount { get; set; }
            [Description("机器内部温度测试次数")]
            public int GetMachineTempCount { get; set; }
            [Description("机器内部温度测试成功次数")]
            public int GetMachineTempSuccessCount { get; set; }
            [Description("机器内部温度测试失败次数")]
            public int GetMachineTempFailCount { get; set; }
            [Description("红外感应测试次数")]
            public int IsSomeoneStandFrontCount { get; set; }
            [Description("红外感应测试成功次数")]
            public int IsSomeoneStandFrontSuccessCount { get; set; }
            [Description("红外感应测试失败次数")]
            public int IsSomeoneStandFrontFailCount { get; set; }
            [Description("7280纸张信息测试次数")]
            public int Get7280PaperInfoCount { get; set; }
            [Description("7280纸张信息测试成功次数")]
            public int Get7280PaperInfoSuccessCount { get; set; }
            [Description("7280纸张信息测试失败次数")]
            public int Get7280PaperInfoFailCount { get; set; }
            [Description("7280墨水信息测试次数")]
            public int Get7280InkInfoCount { get; set; }
            [Description("7280墨水信息测试成功次数")]
            public int Get7280InkInfoSuccessCount { get; set; }
            [Description("7280墨水信息测试失败次数")]
            public int Get7280InkInfoFailCount { get; set; }
            [Description("510墨水信息测试次数")]
            public int Get510InkInfoCount { get; set; }
            [Description("510墨水信息测试成功次数")]
            public int Get510InkInfoSuccessCount { get; set; }
            [Description("510墨水信息测试失败次数")]
            public int Get510InkInfoFailCount { get; set; }
            [Description("废墨查询测试次数")]
            public int IsWasteInkFullCount { get; set; }
            [Description("废墨查询测试成功次数")]
            public int IsWasteInkFullSuccessCount { get; set; }
            [Description("废墨查询测试失败次数")]
            public int IsWasteInkFullFailCount { get; set; }
            [Description("复位墨水系统测试次数")]
            public int ResetInkCount { get; set; }
            [Description("复位墨水系统测试成功次数")]
            public int ResetInkSuccessCount { get; set; }
            [Description("复位墨水系统测试失败次数")]
            public int ResetInkFailCount { get; set; }
            [Description("打印灯测试次数")]
            public int SwitchLightCount { get; set; }
            [Description("打印灯测试成功次数")]
            public int SwitchLightSuccessCount { get; set; }
            [Description("打印灯测试失败次数")]
            public int SwitchLightFailCount { get; set; }
            [Description("总路继电器测试次数")]
            public int SwitchRelayCount { get; set; }
            [Description("总路继电器测试成功次数")]
            public int SwitchRelaySuccessCount { get; set; }
            [Description("总路继电器测试失败次数")]
            public int SwitchRelayFailCount { get; set; }
            [Description("加热器测试次数")]
            public int SwitchHeaterCount { get; set; }
            [Description("加热器测试成功次数")]
            public int SwitchHeaterSuccessCount { get; set; }
            [Description("加热器测试失败次数")]
            public int SwitchHeaterFailCount { get; set; }
            [Description("复位电控主板系统测试次数")]
            public int ResetSystemCount { get; set; }
            [Description("复位电控主板系统测试成功次数")]
            public int ResetSystemSuccessCount { get; set; }
            [Description("复位电控主板系统测试失败次数")]
            public int ResetSystemFailCount { get; set; }
        }
        #endregion

        /// <summary>
        /// A fresh instance replaces it each time a circle test starts, so the report covers only
        /// calls since that start. Worker threads update it too.
        /// </summary>
        private TestResult testRslt = new TestResult();
        #endregion

        #region 初始化

        /// <summary>
        /// Keeps gbFunc disabled until a port is found and shows a searching caption. Fills the
        /// film lengths and subscribes to the circle-test and port/barcode controls. The port
        /// search itself waits for Window_Loaded.
        /// </summary>
        public SDP_2()
        {
            InitializeComponent();
            this.Closing += new EventHandler<System.ComponentModel.CancelEventArgs>(SDP_2_Closing);
            this.Caption = "自动寻找串口中...";
            Common.switch_button_state(this.gbFunc, false);

            this.childHwnd = GetForegroundWindow();
            childWidth = this.Width;
            childHeight = this.Height;
            // Lengths offered for RFID film deduction. AfterInitProcess selects Items[1], which is
            // "2", and btnDeductFilm_Click parses the selected text with int.Parse.
            this.cbboxFilmSize.Items.Add("1");
            this.cbboxFilmSize.Items.Add("2");
            this.cbboxFilmSize.Items.Add("3");
            this.cbboxFilmSize.Items.Add("4");
            this.cbboxFilmSize.Items.Add("5");
            this.cbboxFilmSize.Items.Add("10");
            this.cbboxFilmSize.Items.Add("15");
            this.cbboxFilmSize.Items.Add("20");

            // The circle-test control raises these events; start and stop bracket a run, and
            // DoRealWorkEvent asks this window to run the selected buttons.
            ctucSDP_2.StartCircleTestEvent += CtucSDP_2_StartCircleTestEvent;
            ctucSDP_2.StopCircleTestEvent += CtucSDP_2_StopCircleTestEvent;
            ctucSDP_2.DoRealWorkEvent += CtucSDP_2_DoRealWorkEvent;
            ctucSDP_2.SelectAllEvent += CtucSDP_2_SelectAllEvent;
            ctucSDP_2.UnSelectAllEvent += CtucSDP_2_UnSelectAllEvent;

            // The port and barcode bar drives opening and closing the ports and unlocking the
            // tests by barcode.
            this.UsrCtlBarCom.SwitchComEvent += UsrCtlBarCom_SwitchComEvent;
            this.UsrCtlBarCom.InputBarCodeEvent += UsrCtlBarCom_InputBarCodeEvent;
        }

        /// <summary>
        /// Static, so it is shared by every SDP_2 window in the process; it holds the last trimmed
        /// barcode.
        /// </summary>
        private static string strBarCode = string.Empty;
        /// <summary>
        /// Trims the barcode text. An empty or blank entry shows a prompt and disables the
        /// function, check and RFID groups. A non-empty one enables all three and switches
        /// logFileName to a name built from the barcode.
        /// </summary>
        private void UsrCtlBarCom_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            strBarCode = this.UsrCtlBarCom.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                Common.switch_button_state(this.gbFunc, false);
                Common.switch_button_state(this.gbCheck, false);
                Common.switch_button_state(this.gbRfid, false);
            }
            else
            {
                Common.switch_button_state(this.gbFunc, true);
                Common.switch_button_state(this.gbCheck, true);
                Common.switch_button_state(this.gbRfid, true);
                logFileName = "SDP_2_条码" + strBarCode + "检测日志.log";
            }
        }

        /// <summary>
        /// Uses the button caption as its state: a caption starting with "打开" means the ports are
        /// closed. Opening disables the button and the three groups and moves the port search to a
        /// background thread, because building or probing ports blocks. OpenCOM and
        /// AfterInitProcess restore the button. Closing calls CloseCOM at once and resets the
        /// caption.
        /// </summary>
        private void UsrCtlBarCom_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            if (this.UsrCtlBarCom.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                this.UsrCtlBarCom.btnSwitchCOM.IsEnabled = false;
                this.UsrCtlBarCom.btnSwitchCOM.Content = "正在打开串口";
                Common.switch_button_state(this.gbFunc, false);
                Common.switch_button_state(this.gbCheck, false);
                Common.switch_button_state(this.gbRfid, false);
                Thread newTh = new Thread(OpenCOM);
                newTh.IsBackground = true;
                newTh.Start();
            }
            else
            {
                this.thePrinter.CloseCOM();
                this.UsrCtlBarCom.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(this.gbFunc, false);
                Common.switch_button_state(this.gbCheck, false);
                Common.switch_button_state(this.gbRfid, false);
                this.UsrCtlBarCom.btnSwitchCOM.IsEnabled = true;
                this.Caption = title;
            }
        }

        /// <summary>
        /// Filled in Init from the buttons inside gbFunc and stays null before that. DoRealWork
        /// removes the ink buttons from it when no ink port is found.
        /// </summary>
        List<Button> listAllBtns = null;
        /// <summary>
        /// Clears the selection flag on every button in listAllBtns and in listSelect through
        /// AutoTestCommon.
        /// </summary>
        private void CtucSDP_2_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        /// <summary>
        /// Marks every button in listAllBtns as selected, adding it to listSelect through
        /// AutoTestCommon.
        /// </summary>
        private void CtucSDP_2_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }

        /// <summary>
        /// The four buttons that need the ink port. Init builds it, and DoRealWork uses it both to
        /// disable them and as the whole selection when there is no control-board port.
        /// </summary>
        List<Button> listInkBtns = null;
        /// <summary>
        /// Set to this window in Window_Loaded and passed to TestInterface as the target of the
        /// automatic run.
        /// </summary>
        public SDP_2 instance = null;

        /// <summary>
        /// Run when the circle-test control asks for a round of work. It narrows the buttons to
        /// what the open ports can serve, then passes the selection, this window and the pause in
        /// milliseconds to AutoTestCommon.TestInterface.
        /// </summary>
        private void CtucSDP_2_DoRealWorkEvent()
        {
            // With no ink port, the ink buttons are disabled and dropped from listAllBtns, so a
            // later select-all leaves them out. List.Remove returns false for an item already
            // gone, so repeated rounds do no harm.
            if (!thePrinter.IsFindInkCOM)
            {
                foreach (var item in this.listInkBtns)
                {
                    Common.SetBtnEnable(item, false);
                    listAllBtns.Remove(item);
                }
            }
            // Without a control-board port only the ink checks can run, so the selection is
            // replaced by a copy of the ink button list.
            if (!thePrinter.IsFindMcbCOM)
            {
                this.listSelect = new List<Button>(this.listInkBtns);
            }
            AutoTestCommon.TestInterface<SDP_2>(this.listSelect, this.instance, this.interval);
        }
        /// <summary>
        /// Sets isStop and asks the control to stop, then waits for isRunning to drop on a
        /// background thread. The UI thread stays free for the Dispatcher.Invoke that this same
        /// wait ends with. Only after the run has ended are the grid re-enabled, the counts copied,
        /// the report logged and shown, and the stop button disabled. WndProc also calls this with
        /// null arguments, which the handler never reads.
        /// </summary>
        private void CtucSDP_2_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            this.ctucSDP_2.isStop = true;
            this.ctucSDP_2.StopCircleTest();

            Thread waitCircleTest = new Thread(() =>
            {
                // Polls every millisecond. If isRunning never turns false, this background thread
                // loops forever and the report is never shown.
                while (this.ctucSDP_2.isRunning)
                {
                    Thread.Sleep(1);
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    Common.switch_button_state(this.gridSDP_2, true);
                    // A port closed meanwhile (device unplugged) keeps the test groups disabled.
                    if (!(this.thePrinter.IsFindMcbCOM || this.thePrinter.IsFindInkCOM || this.thePrinter.IsFindRfidCOM))
                    {
                        Common.switch_button_state(this.gbFunc, false);
                        Common.switch_button_state(this.gbCheck, false);
                        Common.switch_button_state(this.gbRfid, false);
                    }
                    // Copied just before the report so that the planned and actual round counts
                    // appear beside the per-button counters.
                    testRslt.testCount = ctucSDP_2.testCount;
                    testRslt.realTestCount = ctucSDP_2.realTestCount;
                    // The report lists every TestResult property found by reflection, so a new
                    // counter property shows up without changing this method.
                    string msg = ctucSDP_2.PrintTestResult(ReflectCommon.GetClassProperties<TestResult>(testRslt));
                    log.WriteLog(logFileName, msg);
                    ctucSDP_2.btnStopTest.IsEnabled = false;
                    MessageBox.Show(msg);
                }));
            });
            waitCircleTest.IsBackground = true;
            waitCircleTest.Start();
        }


        /// <summary>
        /// 开始几轮循环测试事件
        /// 注意线程调用ui委托问题
        /// </summary>
        private void CtucSDP_2_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            if (!thePrinter.IsFindMcbCOM)
            {
                MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                return;
            }
            if (!(listSelect.Count > 0))
            {
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
                return;
            }
            // int.Parse needs an item in the interval box to be selected; any exception here
            // escapes the handler.
            this.interval = int.Parse(this.ctucSDP_2.cbboxTestInterval.SelectedItem.ToString());
            interval *= 1000;

            this.testRslt = new TestResult();
            Common.switch_button_state(this.gridSDP_2, false);
            this.ctucSDP_2.StartCircleTest();
        }
        #endregion

        #region Window事件
        /// <summary>
        /// Asks for confirmation only when closeSelf is still true; answering No cancels the close
        /// and leaves the ports open and the hook in place. Otherwise the ports are closed and the
        /// hook is removed, so no device message reaches a closing window.
        /// </summary>
        private void SDP_2_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.closeSelf)
            {
                MessageBoxResult theResult = MessageBox.Show("确定要关闭SDP_2测试工具?", "提示", MessageBoxButton.YesNo);
                if (theResult == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                Common.FlushMemory();
            }
            if (this.thePrinter != null)
            {
                this.thePrinter.CloseCOM();
            }
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            // Delegates compare equal by target and method, so this new delegate removes the one
            // that Window_Loaded added.
            source.RemoveHook(new HwndSourceHook(WndProc));
        }
        /// <summary>
        /// Reads the start-up state. On failure, errCode holds '|'-separated codes whose position
        /// picks the label in des: 0 inner temperature, 1 drying unit temperature, 2 film channel,
        /// 3 channel motor. Empty fields are skipped, so a string with a code only in its second
        /// field gives a single line labelled 干燥装置温度. Any exception, including an unknown code,
        /// ends in the catch with the button caption minus "√".
        /// </summary>
        private void btnCheckInitStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnCheckInitStatus))
                {
                    return;
                }
                string errCode = string.Empty;
                BoolInfo result = this.thePrinter.GetInitStatus(ref errCode);
                // CalculTestCount records the outcome against this button in testRslt, writes the
                // log and returns the text beginning the message, choosing "正常" or "异常=>" by the
                // result.
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnCheckInitStatus,
                    result.TheBool, this.logFileName, "正常", "异常=>");
                if (!result.TheBool)
                {
                    string[] errCodes = errCode.Split('|');
                    string[] des = new string[] { "内部环境温度", "干燥装置温度", "出片通道状态", "通道电机状态" };
                    for (int i = 0; i < errCodes.Length; i++)
                    {
                        if (string.IsNullOrEmpty(errCodes[i]))
                        {
                            continue;
                        }
                        // Enum.Parse accepts a member name or a numeric string; GetFieldText then
                        // gives the readable text for that member.
                        SDP_2_EnumErrCode.EmErrorCode theErrorCode = (SDP_2_EnumErrCode.EmErrorCode)
                        Enum.Parse(typeof(SDP_2_EnumErrCode.EmErrorCode), errCodes[i]);
                        errCode = EnumDescription.GetFieldText(theErrorCode);
                        msg += des[i] + "：" + errCode + "\r\n";
                    }
                }
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                // Called only after a finished call, so the control can decide this button's state
                // during a circle test; the catch path skips it.
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnCheckInitStatus);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnCheckInitStatus);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：\r\n" + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Windows API that returns the handle of the window in the foreground when it is called.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();
        /// <summary>
        /// Window message value that this window treats as a close request from outside; seeing it
        /// clears closeSelf, so the close that follows asks nothing.
        /// </summary>
        private static int WM_CLOSE_CHILD = 0x00AA;


        #region Device
        /// <summary>
        /// Hook added in Window_Loaded for every message of this window. It reacts to
        /// WM_CLOSE_CHILD and to removal of the ink or control-board port. It never sets handled
        /// and always returns zero, so every message still reaches normal processing. Exceptions
        /// are shown in the message box area rather than thrown into the message loop.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                if (msg == WM_CLOSE_CHILD)
                {
                    this.closeSelf = false;
                }
                if (msg == WM_DEVICE_CHANGE)
                {
                    // Only completed removals are handled; arrivals of the same ports do nothing
                    // here.
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                    {
                        // The header is read first because only port-type records have a name
                        // after the fixed fields.
                        DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));

                        if (hdr.dbch_devicetype != DBT_DEVTYP_PORT)
                        {
                            return IntPtr.Zero;
                        }
                        if (this.thePrinter == null)
                        {
                            return IntPtr.Zero;
                        }
                        // The name begins right after the 12-byte fixed part. For a record at
                        // address p, the null-terminated UTF-16 text is read from p + 12.
                        string portName = Marshal.PtrToStringUni((IntPtr)(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                        // Only the ink and control-board ports matter here; removing the RFID port
                        // or any other port returns at once.
                        if (portName != this.thePrinter.UsingInkCOM && portName != this.thePrinter.UsingMcbCOM)
                        {
                            return IntPtr.Zero;
                        }
                        // If either port was open, a running circle test is stopped first. Then
                        // the ports are closed and the open button, groups and caption go back to
                        // the closed state. If neither was open, only a notice is shown.
                        if (this.thePrinter.IsFindInkCOM || this.thePrinter.IsFindMcbCOM)
                        {
                            if (this.ctucSDP_2.isCircleTesting)
                            {
                                CtucSDP_2_StopCircleTestEvent(null, null);
                            }
                            Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, "串口设备被拔出，自动关闭串口！");
                            this.thePrinter.CloseCOM();
                            this.UsrCtlBarCom.btnSwitchCOM.Content = "打开串口";
                            Common.switch_button_state(this.gbFunc, false);
                            Common.switch_button_state(this.gbCheck, false);
                            Common.switch_button_state(this.gbRfid, false);
                            this.UsrCtlBarCom.btnSwitchCOM.IsEnabled = true;
                            this.Caption = title;
                        }
                        else
                        {
                            Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, "串口设备被拔出！");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }
            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// Sets the caption through the dispatcher so that worker threads such as Init and OpenCOM
        /// can call it. Called on the UI thread, Dispatcher.Invoke runs the action at once.
        /// </summary>
        private void UpdateWindowTitle(string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Caption = msg;
            }));
        }

        /// <summary>
        /// Runs on the worker started by Window_Loaded. It reads the recorded ports; an empty
        /// record gives a printer built with no ports, and a record with ports tries those first.
        /// When none of the three ports answers, it builds a fresh printer with no ports instead.
        /// AfterInitProcess(true) then leaves the groups disabled until a barcode is entered. On
        /// any failure the caption shows no port, the open button comes back and the record file is
        /// deleted.
        /// </summary>
        private void Init()
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Walking the visual tree must happen on the UI thread, hence the dispatcher
                    // call.
                    listAllBtns = Common.GetChildObjects<Button>(this.gbFunc, typeof(Button));
                }));
                this.listInkBtns = new List<Button>()
                {
                    this.btnGet7280InkInfo,
                    this.btnGet510InkInfo,
                    this.btnIsWasteInkFull,
                    this.btnResetInk
                };

                // If select-all was already ticked, every gbFunc button is marked for the circle
                // test now that listAllBtns exists.
                if (AutoTestCommon.GetCheckBoxValue(this.ctucSDP_2.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }
                string lastCom = string.Empty;
                // Gives coms a value before the read; it is only indexed when the read produced a
                // non-empty record.
                string[] coms = new string[1];
                try
                {
                    lastCom = Common.GetLastCom(LastComPath);
                    coms = lastCom.Split('|');
                }
                catch
                {
                    lastCom = string.Empty;
                }
                if (string.IsNullOrEmpty(lastCom))
                {
                    this.thePrinter = new SDP_2_Class();
                }
                else
                {
                    // Tries the recorded ports when at least one of the first two fields is not
                    // empty. For "COM3||COM5", coms[0] is "COM3" and coms[1] is "", so SDP_2_Class
                    // gets ("COM3", ""); the third, RFID, field is not passed.
                    if (!(string.IsNullOrEmpty(coms[0]) && string.IsNullOrEmpty(coms[1])))
                    {
                        this.thePrinter = new SDP_2_Class(coms[0], coms[1]);
                        // If none of the three ports answered, the object is replaced by one built
                        // without arguments.
                        if (!(this.thePrinter.IsFindInkCOM || this.thePrinter.IsFindMcbCOM
                            || this.thePrinter.IsFindRfidCOM))
                        {
                            this.thePrinter = null;
                            this.thePrinter = new SDP_2_Class();
                        }
                    }
                    else
                    {
                        this.thePrinter = new SDP_2_Class();
                    }
                }
                this.AfterInitProcess(true);
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.UpdateWindowTitle(this.title + "（串口：未找到）");
                    Common.switch_button_state(this.gbFunc, false);
                    this.UsrCtlBarCom.btnSwitchCOM.IsEnabled = true;
                    this.UsrCtlBarCom.btnSwitchCOM.Content = "打开串口";
                }));
                MessageBox.Show("初始化异常：" + ex.Message);
                // Deleting the record means the next attempt does not start from ports that just
                // failed.
                Common.DeleteComRecordFile(this.LastComPath, ex.Message);
            }
        }


        /// <summary>
        /// The hook needs the window's HwndSource, which exists once the window is loaded. instance
        /// is set before the search thread starts.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Common.switch_button_state(this.gbFunc, false);
            this.instance = this;
            Thread findComThread = new Thread(Init);
            findComThread.IsBackground = true;
            findComThread.Start();

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
        }

        #region 纸张与墨盒信息

        /// <summary>
        /// Counts the attempt before calling the printer, and counts success only after
        /// GetPaperInfo returns and each box is listed. For example, box 1 with paper gives
        /// "纸盒1:有纸". Any exception counts a failure under the same caption and is logged and shown.
        /// </summary>
        private void btnGet7280PaperInfo_Click(object sender, RoutedEventArgs e)
        {
            string Msg = string.Empty;
            string btnText = string.Empty;
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnGet7280PaperInfo))
                {
                    return;
                }
                btnText = Common.GetBtnText(this.btnGet7280PaperInfo);
                btnText = AutoTestCommon.RemoveLastChar(btnText, "√");
                Msg = btnText + "测试=>\r\n";
                ReflectCommon.AddClassFieldValue<TestResult>(this.testRslt, btnText + "测试次数", 1);

                List<PaperBoxInfo> boxes = this.thePrinter.GetPaperInfo();
                foreach (var item in boxes)
                {
                    Msg += string.Format("纸盒{0}:{1}\r\n", item.BoxNumber, (item.HasPaper) ? "有纸" : "无纸");
                }
                ReflectCommon.AddClassFieldValue<TestResult>(this.testRslt, btnText + "测试成功次数", 1);
                log.WriteLog(this.logFileName, Msg);
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnGet7280PaperInfo);
            }
            catch (Exception ex)
            {
                ReflectCommon.AddClassFieldValue<TestResult>(this.testRslt, btnText + "测试失败次数", 1);
                log.WriteLog(this.logFileName, btnText + "异常：" + ex.Message);
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "异常：" + ex.Message + "\r\n");
            }
        }

        /// <summary>
        /// Shared by the 7280 and 510 ink buttons; printerType is passed unchanged to GetInkInfo.
        /// Each box becomes a line such as "墨盒2:无墨". The SwitchBtn check sits outside the try, so
        /// its exceptions reach the calling click handler's catch.
        /// </summary>
        private void GetInkInfo(Button btn, string printerType)
        {
            if (this.ctucSDP_2.SwitchBtn(listSelect, btn))
            {
                return;
            }
            string Msg = string.Empty;
            string btnText = string.Empty;
            try
            {
                btnText = Common.GetBtnText(btn);
                btnText = AutoTestCommon.RemoveLastChar(btnText, "√");
                Msg = Msg + btnText + "测试=>";
                ReflectCommon.AddClassFieldValue<TestResult>(this.testRslt, btnText + "测试次数", 1);

                List<InkBoxInfo> boxes = this.thePrinter.GetInkInfo(printerType);
                foreach (var item in boxes)
                {
                    Msg += string.Format("墨盒{0}:{1}\r\n", item.BoxNumber, (item.HasInk) ? "有墨" : "无墨");
                }
                ReflectCommon.AddClassFieldValue<TestResult>(this.testRslt, btnText + "测试成功次数", 1);
                log.WriteLog(this.logFileName, Msg);
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception ex)
            {
                ReflectCommon.AddClassFieldValue<TestResult>(this.testRslt, btnText + "测试失败次数", 1);
                log.WriteLog(this.logFileName, btnText + "异常：" + ex.Message);
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Ink query for the 7280 path through GetInkInfo.
        /// </summary>
        private void btnGet7280InkInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.GetInkInfo(this.btnGet7280InkInfo, "7280");
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnGet7280InkInfo);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Runs the motor query on a worker. The button reads "正在检测..." and stays disabled until
        /// both the success and the exception paths restore its caption and enable it. errCode
        /// holds one code here, not a '|' list, and is parsed whole.
        /// </summary>
        private void btnGetMotorStatus_Click(object sender, RoutedEventArgs e)
        {
            string btnText = "";
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnGetMotorStatus))
                {
                    return;
                }
                string msg = string.Empty;
                btnText = Common.GetBtnText(this.btnGetMotorStatus);
                btnText = Common.RemoveLastChar(btnText, "√");

                Common.SetBtnText(this.btnGetMotorStatus, "正在检测...");
                Common.SetBtnEnable(this.btnGetMotorStatus, false);
                // msg is still empty, so this call clears what the message area showed before the
                // new result arrives.
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                Thread newThread = new Thread(() =>
                {
                    try
                    {
                        string errCode = string.Empty;
                        BoolInfo result = thePrinter.GetMotorStatus(ref errCode);
                        Common.SetBtnText(this.btnGetMotorStatus, btnText);
                        Common.SetBtnEnable(this.btnGetMotorStatus, true);
                        msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnGetMotorStatus,
                                                    result.TheBool, this.logFileName, "正常", "异常=>");
                        if (!result.TheBool)
                        {
                            SDP_2_EnumErrCode.EmErrorCode theErrorCode = (SDP_2_EnumErrCode.EmErrorCode)
                            Enum.Parse(typeof(SDP_2_EnumErrCode.EmErrorCode), errCode);
                            errCode = EnumDescription.GetFieldText(theErrorCode);
                            msg += errCode;
                        }

                        Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                        this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnGetMotorStatus);
                    }
                    catch (Exception ex)
                    {
                        Common.SetBtnText(this.btnGetMotorStatus, btnText);
                        Common.SetBtnEnable(this.btnGetMotorStatus, true);
                        Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：\r\n" + ex.Message);
                    }
                });
                newThread.IsBackground = true;
                newThread.Start();
            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：\r\n" + ex.Message);
            }

        }
        /// <summary>
        /// The caption's first character is the state. "开…" switches light lightNumber on and then
        /// shows "关…", and otherwise the reverse. For example, "开打印灯" calls TurnOnLight("1") and
        /// becomes "关打印灯". The caption flips whatever the result is, and IsLight of the returned
        /// object decides success in both directions.
        /// </summary>
        private void TurnOnOffLight(Button btn, string lightNumber)
        {
            string btnText = string.Empty;
            string msg = string.Empty;
            btnText = Common.GetBtnText(btn);
            btnText = AutoTestCommon.RemoveLastChar(btnText, "√");
            if (btnText.StartsWith("开"))
            {
                msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn,
                    thePrinter.TurnOnLight(lightNumber).IsLight, this.logFileName, "成功", "失败");
                Common.SetBtnText(btn, "关" + btnText.Substring(1));
            }
            else
            {
                msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn,
                    thePrinter.TurnOffLight(lightNumber).IsLight, this.logFileName, "成功", "失败");
                Common.SetBtnText(btn, "开" + btnText.Substring(1));
            }
            Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg + "\r\n");
        }

        /// <summary>
        /// Light test on light number "1"; exceptions from the light call are shown with the
        /// caption minus "√".
        /// </summary>
        private void btnSwitchLight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnSwitchLight))
                {
                    return;
                }
                TurnOnOffLight(this.btnSwitchLight, "1");
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnSwitchLight);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnSwitchLight);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }

        }

        /// <summary>
        /// The true result is shown as "有人" and false as "无人"; both count as a completed call.
        /// </summary>
        private void btnIsSomeoneStandFront_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnIsSomeoneStandFront))
                {
                    return;
                }
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnIsSomeoneStandFront,
                    thePrinter.IsSomeoneStandFront().TheBool, this.logFileName, "有人", "无人");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnIsSomeoneStandFront);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnIsSomeoneStandFront);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }
        #endregion

        #region 串口

        /// <summary>
        /// 初始化成功后执行一次
        /// </summary>
        /// <param name="firstInit">是否为第一次初始化</param>
        public void AfterInitProcess(bool firstInit)
        {
            // Builds a caption such as "（电控板串口：COM3， 墨水串口：未找到， RFID串口：未找到）" and writes the three
            // Using*COM values to the record file. If any port was found, the groups stay disabled
            // when firstInit is true (a barcode must still be entered) and are enabled otherwise,
            // and the button offers "关闭串口". If none was found, the groups are disabled and
            // printer.Msg is shown. Film length "2" is selected either way.
            string titleMsg = "（";
            if (this.thePrinter.IsFindMcbCOM)
            {
                titleMsg += "电控板串口：" + this.thePrinter.UsingMcbCOM;
            }
            else
            {
                titleMsg += "电控板串口：未找到";
            }
            if (this.thePrinter.IsFindInkCOM)
            {
                titleMsg += "， 墨水串口：" + this.thePrinter.UsingInkCOM;
            }
            else
            {
                titleMsg += "， 墨水串口：未找到";
            }
            if (this.thePrinter.IsFindRfidCOM)
            {
                titleMsg += "， RFID串口：" + this.thePrinter.UsingRfidCOM;
            }
            else
            {
                titleMsg += "， RFID串口：未找到";
            }
            titleMsg += "）";
            UpdateWindowTitle(this.title + titleMsg);
            // Overwrites the record with all three fields, even for ports not found, in the same
            // order that Init and OpenCOM read back.
            File.WriteAllText(LastComPath, this.thePrinter.UsingMcbCOM + "|" + this.thePrinter.UsingInkCOM + "|" + this.thePrinter.UsingRfidCOM);
            if (this.thePrinter.IsFindMcbCOM || this.thePrinter.IsFindInkCOM || this.thePrinter.IsFindRfidCOM)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (firstInit)
                    {
                        Common.switch_button_state(this.gbFunc, false);
                        Common.switch_button_state(this.gbCheck, false);
                        Common.switch_button_state(this.gbRfid, false);
                    }
                    else
                    {
                        Common.switch_button_state(this.gbFunc, true);
                        Common.switch_button_state(this.gbCheck, true);
                        Common.switch_button_state(this.gbRfid, true);
                    }
                    this.ctucSDP_2.btnStopTest.IsEnabled = false;
                    this.UsrCtlBarCom.btnSwitchCOM.IsEnabled = true;
                    this.UsrCtlBarCom.btnSwitchCOM.Content = "关闭串口";
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Common.switch_button_state(this.gbFunc, false);
                    Common.switch_button_state(this.gbCheck, false);
                    Common.switch_button_state(this.gbRfid, false);
                    this.UsrCtlBarCom.btnSwitchCOM.IsEnabled = true;
                    this.UsrCtlBarCom.btnSwitchCOM.Content = "打开串口";
                }));
                // Shown from the calling thread, which is a worker when called from Init or
                // OpenCOM.
                MessageBox.Show(this.thePrinter.Msg);
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.cbboxFilmSize.SelectedItem = this.cbboxFilmSize.Items[1];
            }));
        }

        /// <summary>
        /// Background work for the open button. With no printer object yet, it builds one as Init
        /// does, but the fallback here checks only the ink and control-board ports. An existing
        /// object is reused through FindCOM with the recorded first two fields, or with empty
        /// strings when there is no record. AfterInitProcess(false) then enables the groups.
        /// Failure restores the button, deletes the record, logs and shows the error.
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                string lastCom = string.Empty;
                string[] coms = new string[1];
                try
                {
                    lastCom = Common.GetLastCom(LastComPath);
                    coms = lastCom.Split('|');
                }
                catch
                {
                    lastCom = string.Empty;
                }

                if (this.thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(lastCom))
                    {
                        if (!(string.IsNullOrEmpty(coms[0]) && string.IsNullOrEmpty(coms[1])))
                        {
                            this.thePrinter = new SDP_2_Class(coms[0], coms[1]);
                            if (!(this.thePrinter.IsFindInkCOM || this.thePrinter.IsFindMcbCOM))
                            {
                                this.thePrinter = null;
                                this.thePrinter = new SDP_2_Class();
                            }
                        }
                        else
                        {
                            this.thePrinter = new SDP_2_Class();
                        }
                    }
                    else
                    {
                        this.thePrinter = new SDP_2_Class();
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(lastCom))
                    {
                        this.thePrinter.FindCOM(coms[0], coms[1]);
                    }
                    else
                    {
                        this.thePrinter.FindCOM("", "");
                    }
                }
                this.AfterInitProcess(false);
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.UsrCtlBarCom.btnSwitchCOM.IsEnabled = true;
                    this.UsrCtlBarCom.btnSwitchCOM.Content = "打开串口";
                }));
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                log.WriteLog(this.logFileName, "查找串口出错：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same caption-driven toggle as the bar's switch event, but opening does not disable the
        /// groups first, and closing disables the whole gridSDP_2 rather than the three groups.
        /// </summary>
        private void btnSwitchCOM_Click(object sender, RoutedEventArgs e)
        {
            if (this.UsrCtlBarCom.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                this.UsrCtlBarCom.btnSwitchCOM.IsEnabled = false;
                this.UsrCtlBarCom.btnSwitchCOM.Content = "正在打开串口";
                Thread newTh = new Thread(OpenCOM);
                newTh.IsBackground = true;
                newTh.Start();
            }
            else
            {
                this.thePrinter.CloseCOM();
                this.UsrCtlBarCom.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(this.gridSDP_2, false);
                this.UsrCtlBarCom.btnSwitchCOM.IsEnabled = true;
                this.Caption = title;
            }
        }
        #endregion

        #region 整机状态
        /// <summary>
        /// Queries all sensors; on failure errCode lists the faulty sensors as '|'-separated codes,
        /// each turned into one readable line. Every field must parse as an EmErrorCode; otherwise
        /// the catch shows "操作异常" instead of the list.
        /// </summary>
        private void btnGetAllSensorsStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnGetAllSensorsStatus))
                {
                    return;
                }
                string errCode = string.Empty;
                BoolInfo result = new BoolInfo();
                result.TheBool = this.thePrinter.GetAllSensorStatus(ref errCode).TheBool;
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnGetAllSensorsStatus,
                    result.TheBool, this.logFileName, "正常", "异常");
                if (!result.TheBool)
                {
                    msg += "，异常传感器=>\r\n";
                    string[] errCodes = errCode.Split('|');
                    foreach (var item in errCodes)
                    {
                        SDP_2_EnumErrCode.EmErrorCode theErrorCode = (SDP_2_EnumErrCode.EmErrorCode)
                        Enum.Parse(typeof(SDP_2_EnumErrCode.EmErrorCode), item);
                        errCode = EnumDescription.GetFieldText(theErrorCode);
                        msg += errCode + "\r\n";
                    }
                }
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnGetAllSensorsStatus);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnGetAllSensorsStatus);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Film channel check, shown as "通畅" when clear. Failure codes come '|'-separated and each
        /// becomes its own line, as in the sensor check.
        /// </summary>
        private void btnGetFilmOutputChannelStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnGetFilmOutputChannelStatus))
                {
                    return;
                }
                string errCode = string.Empty;
                BoolInfo result = new BoolInfo();
                result.TheBool = this.thePrinter.GetFilmOutputChannelStatus(ref errCode).TheBool;

                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnGetFilmOutputChannelStatus,
                    result.TheBool, this.logFileName, "通畅", "异常=>");

                if (!result.TheBool)
                {
                    string[] errCodes = errCode.Split('|');
                    foreach (var item in errCodes)
                    {
                        SDP_2_EnumErrCode.EmErrorCode theErrorCode = (SDP_2_EnumErrCode.EmErrorCode)
                        Enum.Parse(typeof(SDP_2_EnumErrCode.EmErrorCode), item);
                        errCode = EnumDescription.GetFieldText(theErrorCode);
                        msg += errCode + "\r\n";
                    }
                }
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnGetFilmOutputChannelStatus);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnGetFilmOutputChannelStatus);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// A true result reads "满" and false "未满".
        /// </summary>
        private void btnIsWasteInkFull_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnIsWasteInkFull))
                {
                    return;
                }
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnIsWasteInkFull,
                    thePrinter.IsWasteInkFull().TheBool, this.logFileName, "满", "未满");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnIsWasteInkFull);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnIsWasteInkFull);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }
        #endregion

        #region 墨水管理

        /// <summary>
        /// Machine temperature state. On failure errCode holds a single code, parsed whole and
        /// added after "异常=&gt;".
        /// </summary>
        private void btnGetMachineTempStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnGetMachineTempStatus))
                {
                    return;
                }

                string errCode = string.Empty;
                BoolInfo result = new BoolInfo();
                result = this.thePrinter.GetMachineTempStatus(ref errCode);
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnGetMachineTempStatus, result.TheBool,
                        this.logFileName, "正常", "异常=>");
                if (!result.TheBool)
                {
                    SDP_2_EnumErrCode.EmErrorCode theErrorCode =
                        (SDP_2_EnumErrCode.EmErrorCode)Enum.Parse(typeof(SDP_2_EnumErrCode.EmErrorCode), errCode);
                    errCode = EnumDescription.GetFieldText(theErrorCode);
                    msg += errCode;
                }

                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnGetMachineTempStatus);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnGetMachineTempStatus);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }

        }

        /// <summary>
        /// Always recorded as success, because the reading itself is passed as the success text.
        /// This button passes 1 to GetDeviceTemp and the machine temperature button passes 2.
        /// </summary>
        private void btnGetHeaterTemp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnGetHeaterTemp))
                {
                    return;
                }
                string errCode = string.Empty;
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnGetHeaterTemp,
                        true, this.logFileName, thePrinter.GetDeviceTemp(1).ToString(), "无");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnGetHeaterTemp);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnGetHeaterTemp);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as the heater temperature handler, reading GetDeviceTemp(2) and recording
        /// it as success text.
        /// </summary>
        private void btnGetMachineTemp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnGetMachineTemp))
                {
                    return;
                }
                string errCode = string.Empty;
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnGetMachineTemp,
                        true, this.logFileName, this.thePrinter.GetDeviceTemp(2).ToString(), "无");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnGetMachineTemp);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnGetMachineTemp);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Confirms the 40-second wait before anything else, so even a click that only toggles
        /// selection asks first. The reset runs on a worker, followed by a countdown. With count
        /// starting at 40, `count-- &gt; 0` shows 39 down to 0 and sleeps 40 times, about 40 s.
        /// Only then is the result recorded.
        /// </summary>
        private void btnResetSystem_Click(object sender, RoutedEventArgs e)
        {
            string btnText;
            MessageBoxResult theResult = MessageBox.Show("复位电控板需要等待40秒，确定要等待?", "提示", MessageBoxButton.YesNo);
            if (theResult == MessageBoxResult.No)
            {
                return;
            }
            btnText = Common.GetBtnText(this.btnResetSystem);
            try
            {
                // Selection toggling is checked before the caption changes, so a click that only
                // toggles the selection leaves the caption as it was.
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnResetSystem))
                {
                    return;
                }
                Common.SetBtnText(this.btnResetSystem, "正在检测...");

                Thread newThread = new Thread(() =>
                {
                    try
                    {
                        bool result = thePrinter.ResetSystem().TheBool;
                        int count = 40;
                        while (count-- > 0)
                        {
                            Common.SetBtnText(this.btnResetSystem, "正在检测（剩 " + count.ToString() + " 秒）");
                            Thread.Sleep(1000);
                        }
                        Common.SetBtnText(this.btnResetSystem, btnText);
                        string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnResetSystem,
                            result, this.logFileName, "成功", "失败");
                        Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                        this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnResetSystem);
                    }
                    catch (Exception ex)
                    {
                        Common.SetBtnText(this.btnResetSystem, btnText);
                        Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Common.RemoveLastChar(btnText, "√") + "操作异常：" + ex.Message);
                    }
                });
                newThread.IsBackground = true;
                newThread.Start();
            }
            catch (Exception ex)
            {
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Ink query for the 510 path through GetInkInfo.
        /// </summary>
        private void btnGet510InkInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.GetInkInfo(this.btnGet510InkInfo, "510");
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnGet510InkInfo);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// A true result from ResetInk is shown as "成功", false as "失败".
        /// </summary>
        private void btnResetInk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnResetInk))
                {
                    return;
                }
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnResetInk,
                    thePrinter.ResetInk().TheBool, this.logFileName, "成功", "失败");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnResetInk);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnResetInk);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }


        #endregion

        #region 电控板

        /// <summary>
        /// Same caption toggle as the light: "开…" turns the heater on and flips the caption to
        /// "关…", and the reverse. The caption changes whatever the result.
        /// </summary>
        private void btnSwitchHeater_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnSwitchHeater))
                {
                    return;
                }
                string msg = string.Empty;
                string btnText = Common.GetBtnText(this.btnSwitchHeater);
                btnText = Common.RemoveLastChar(btnText, "√");
                if (btnText.StartsWith("开"))
                {
                    msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnSwitchHeater,
                        thePrinter.TurnOnHeater().TheBool, this.logFileName, "成功", "失败");
                    Common.SetBtnText(this.btnSwitchHeater, "关" + btnText.Substring(1));
                }
                else
                {
                    msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnSwitchHeater,
                        thePrinter.TurnOffHeater().TheBool, this.logFileName, "成功", "失败");
                    Common.SetBtnText(this.btnSwitchHeater, "开" + btnText.Substring(1));
                }
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnSwitchHeater);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnSwitchHeater);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Heater temperature state; one error code on failure, parsed and added after "异常=&gt;".
        /// </summary>
        private void btnGetHeaterTempStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnGetHeaterTempStatus))
                {
                    return;
                }
                string errCode = string.Empty;
                BoolInfo result = new BoolInfo();
                result = thePrinter.GetHeaterTempStatus(ref errCode);
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnGetHeaterTempStatus, result.TheBool,
                        this.logFileName, "正常", "异常=>");
                if (!result.TheBool)
                {
                    SDP_2_EnumErrCode.EmErrorCode theErrorCode =
                           (SDP_2_EnumErrCode.EmErrorCode)Enum.Parse(typeof(SDP_2_EnumErrCode.EmErrorCode), errCode);
                    errCode = EnumDescription.GetFieldText(theErrorCode);
                    msg += errCode;
                }

                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnGetHeaterTempStatus);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnGetHeaterTempStatus);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Only ever switches the relay on; the caption is not toggled.
        /// </summary>
        private void btnSwitchRelay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnSwitchRelay))
                {
                    return;
                }
                string msg = string.Empty;
                msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnSwitchRelay,
                    this.thePrinter.TurnOnRelay().TheBool, this.logFileName, "成功", "失败");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnSwitchRelay);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnSwitchRelay);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// A true result is shown as "开" and false as "关".
        /// </summary>
        private void btnGetHeaterStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnGetHeaterStatus))
                {
                    return;
                }
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, this.btnGetHeaterStatus,
                    this.thePrinter.GetHeaterStatus().TheBool, this.logFileName, "开", "关");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, msg);
                this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnGetHeaterStatus);
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnGetHeaterStatus);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }
        #endregion

        #region RFID

        /// <summary>
        /// Deducts the selected film length over RFID on a worker. The combo box belongs to the UI
        /// thread, so its text is read through Dispatcher.Invoke; "5" gives len 5. Worker errors go
        /// to a message box, not the message area.
        /// </summary>
        private void btnDeductFilm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnDeductFilm))
                {
                    return;
                }
                string msg = string.Empty;
                string errorCode = string.Empty;
                string btnText = Common.RemoveLastChar(
                    Common.GetBtnText(this.btnDeductFilm), "√");
                Common.SetBtnText(this.btnDeductFilm, "正在扣减...");
                Thread newThread = new Thread(() =>
                {
                    try
                    {
                        int len = 0;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            len = int.Parse(this.cbboxFilmSize.SelectedItem.ToString());
                        }));
                        bool result = this.thePrinter.RfidFilmDeduction(len, ref errorCode).TheBool;
                        Common.SetBtnText(this.btnDeductFilm, btnText);
                        Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "：" + (result ? "成功" : "失败"));
                        this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnDeductFilm);
                    }
                    catch (Exception ex)
                    {
                        Common.SetBtnText(this.btnDeductFilm, btnText);
                        MessageBox.Show(ex.Message);
                    }
                });
                newThread.IsBackground = true;
                newThread.Start();
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnDeductFilm);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Reads the film chip on a worker. On success, ObjInfo comes back through ref and four
        /// lines show serial, type, remaining length and TID, each prefixed with the caption and
        /// "：成功".
        /// </summary>
        private void btnRfidRefreshFilm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnRfidRefreshFilm))
                {
                    return;
                }
                RfidInfo.PaperInfo ObjInfo = null;
                string errorCode = "";
                string btnText = Common.RemoveLastChar(
                    Common.GetBtnText(this.btnRfidRefreshFilm), "√");
                Common.SetBtnText(this.btnRfidRefreshFilm, "正在刷新...");

                Thread newThread = new Thread(() =>
                {
                    try
                    {
                        bool result = thePrinter.RfidRefresh(ref ObjInfo, ref errorCode).TheBool;
                        if (result)
                        {
                            Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "：成功" +
                                "，条形码：" + ObjInfo.SerialNum);
                            Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "：成功" +
                                "，规格：" + ObjInfo.Scroll_type);
                            Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "：成功" +
                                "，余量：" + ObjInfo.Length);
                            Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "：成功" +
                                "，TID：" + ObjInfo.Tid);
                        }
                        else
                        {
                            Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "：失败");
                        }
                        Common.SetBtnText(this.btnRfidRefreshFilm, btnText);
                        this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnRfidRefreshFilm);
                    }
                    catch (Exception ex)
                    {
                        Common.SetBtnText(this.btnRfidRefreshFilm, btnText);
                        MessageBox.Show(ex.Message);
                    }
                });
                newThread.IsBackground = true;
                newThread.Start();
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnRfidRefreshFilm);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// The warning box comes first, so even a selection-only click must be confirmed. The
        /// destroy call runs on a worker, and the caption is restored in both outcomes.
        /// </summary>
        private void btnDestroyFilmChip_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.DialogResult theResult = System.Windows.Forms.MessageBox.Show("确认要销毁？！", "警告",
                      System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
                if (theResult == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }
                if (this.ctucSDP_2.SwitchBtn(listSelect, this.btnDestroyFilmChip))
                {
                    return;
                }
                string errorCode = string.Empty;
                string btnText = Common.RemoveLastChar(
                    Common.GetBtnText(this.btnDestroyFilmChip), "√");
                Common.SetBtnText(this.btnDestroyFilmChip, "正在销毁...");

                Thread newThread = new Thread(() =>
                {
                    try
                    {
                        bool result = thePrinter.RfidDestroy(ref errorCode).TheBool;
                        Common.SetBtnText(this.btnDestroyFilmChip, btnText);
                        Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "：" + (result ? "成功" : "失败"));
                        this.ctucSDP_2.JudgeCirTestingBtnStatus(listSelect, this.btnDestroyFilmChip);
                    }
                    catch (Exception ex)
                    {
                        Common.SetBtnText(this.btnDestroyFilmChip, btnText);
                        MessageBox.Show(ex.Message);
                    }
                });
                newThread.IsBackground = true;
                newThread.Start();
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnDestroyFilmChip);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }
        #endregion

        #region 打印流程

        /// <summary>
        /// Runs the 7280 checks in order and stops at the first failing step: paper, ink, light
        /// "1", relay, heater. An empty paper or ink list counts as missing, whatever the box flags
        /// say. A heater failure is reported but does not stop the method, so "成功" is still written
        /// after it. Exceptions are shown in a message box.
        /// </summary>
        private void CheckBefore7280Print()
        {
            try
            {
                string Msg = "7280打印前检测：";
                List<PaperBoxInfo> paperBoxInfo = this.thePrinter.GetPaperInfo();
                if (paperBoxInfo.Count <= 0)
                {
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "7280缺纸");
                    return;
                }
                List<InkBoxInfo> inkInfo = this.thePrinter.GetInkInfo("7280");
                if (inkInfo.Count <= 0)
                {
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "7280缺墨");
                    return;
                }
                if (!this.thePrinter.TurnOnLight("1").IsLight)
                {
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "开灯失败");
                    return;
                }
                if (!this.thePrinter.TurnOnRelay().TheBool)
                {
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "开总继电器失败");
                    return;
                }
                if (!this.thePrinter.TurnOnHeater().TheBool)
                {
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "开加热器失败");
                }
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "成功");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs the 7280 check on a worker; the saved caption is put back once the check returns,
        /// even after a failure.
        /// </summary>
        private void btnCheckBefore7280Print_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string btnText = Common.GetBtnText(this.btnCheckBefore7280Print);
                Common.SetBtnText(this.btnCheckBefore7280Print, "正在检测...");
                Thread newThread = new Thread(() =>
                {
                    this.CheckBefore7280Print();
                    Common.SetBtnText(this.btnCheckBefore7280Print, btnText);
                });
                newThread.IsBackground = true;
                newThread.Start();
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnCheckBefore7280Print);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Runs on the UI thread; IsLight of the result chooses between the finished and unfinished
        /// message.
        /// </summary>
        private void btnFinish7280Print_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                bool result = this.thePrinter.TurnOffLight("1").IsLight;
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, result ?
                    "关灯成功，7280打印完成" : "关灯失败，7280打印未完成");
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnFinish7280Print);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Checks for 510 printing in order: sensors, film channel, relay, heater. Sensor codes are
        /// listed raw, one per line, without translation. The channel code is translated. As in the
        /// 7280 check, a heater failure does not stop the final "成功".
        /// </summary>
        private void CheckBefore510Print()
        {
            try
            {
                string Msg = "510打印前检测：";
                string errCode = string.Empty;
                if (!this.thePrinter.GetAllSensorStatus(ref errCode).TheBool)
                {
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "出片通道传感器状态异常，异常传感器=>");
                    string[] errCodes = errCode.Split('|');
                    foreach (var item in errCodes)
                    {
                        Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, item);
                    }
                    return;
                }
                if (!this.thePrinter.GetFilmOutputChannelStatus(ref errCode).TheBool)
                {
                    SDP_2_EnumErrCode.EmErrorCode theErrorCode = (SDP_2_EnumErrCode.EmErrorCode)
                    Enum.Parse(typeof(SDP_2_EnumErrCode.EmErrorCode), errCode);
                    errCode = EnumDescription.GetFieldText(theErrorCode);
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "出片通道状态异常=>" + errCode);
                    return;
                }
                if (!this.thePrinter.TurnOnRelay().TheBool)
                {
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "开总继电器失败");
                    return;
                }
                if (!this.thePrinter.TurnOnHeater().TheBool)
                {
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "开加热器失败");
                }
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "成功");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnCheckBefore510Print_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string btnText = Common.GetBtnText(this.btnCheckBefore510Print);
                Common.SetBtnText(this.btnCheckBefore510Print, "正在检测...");
                Thread newThread = new Thread(() =>
                {
                    this.CheckBefore510Print();
                    Common.SetBtnText(this.btnCheckBefore510Print, btnText);
                });
                newThread.IsBackground = true;
                newThread.Start();
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnCheckBefore510Print);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Shared by the output and after-cut checks; isFinish only picks the label and whether the
        /// heater is switched off. It checks sensors, channel, machine temperature and heater
        /// temperature, stopping at the first failure. Only the output check (isFinish false) turns
        /// the heater off, and failing to do so still ends with "成功".
        /// </summary>
        private void Check510PrintOutputFilm(bool isFinish)
        {
            try
            {
                string Msg = string.Empty;
                string errCode = string.Empty;
                Msg = (isFinish == true) ? "510切片后检测：" : "510打印出片检测：";

                if (!this.thePrinter.GetAllSensorStatus(ref errCode).TheBool)
                {
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "出片通道传感器状态异常，异常传感器=>");
                    string[] errCodes = errCode.Split('|');
                    foreach (var item in errCodes)
                    {
                        Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, item);
                    }
                    return;
                }
                if (!this.thePrinter.GetFilmOutputChannelStatus(ref errCode).TheBool)
                {
                    SDP_2_EnumErrCode.EmErrorCode theErrorCode = (SDP_2_EnumErrCode.EmErrorCode)
                    Enum.Parse(typeof(SDP_2_EnumErrCode.EmErrorCode), errCode);
                    errCode = EnumDescription.GetFieldText(theErrorCode);
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "出片通道状态异常：" + errCode);
                    return;
                }
                if (!this.thePrinter.GetMachineTempStatus(ref errCode).TheBool)
                {
                    SDP_2_EnumErrCode.EmErrorCode theErrorCode = (SDP_2_EnumErrCode.EmErrorCode)
                    Enum.Parse(typeof(SDP_2_EnumErrCode.EmErrorCode), errCode);
                    errCode = EnumDescription.GetFieldText(theErrorCode);
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "机器内部温度异常：" + errCode);
                    return;
                }
                if (!this.thePrinter.GetHeaterTempStatus(ref errCode).TheBool)
                {
                    SDP_2_EnumErrCode.EmErrorCode theErrorCode = (SDP_2_EnumErrCode.EmErrorCode)
                    Enum.Parse(typeof(SDP_2_EnumErrCode.EmErrorCode), errCode);
                    errCode = EnumDescription.GetFieldText(theErrorCode);
                    Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "加热器温度异常：" + errCode);
                    return;
                }
                if (!isFinish)
                {
                    if (!this.thePrinter.TurnOffHeater().TheBool)
                    {
                        Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "关加热器失败");
                    }
                }
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, Msg + "成功");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Output-stage check on a worker with isFinish false, which also switches the heater off.
        /// </summary>
        private void btnWhen510PrintOutputFilm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string btnText = Common.GetBtnText(this.btnWhen510PrintOutputFilm);
                Common.SetBtnText(this.btnWhen510PrintOutputFilm, "正在检测...");
                Thread newThread = new Thread(() =>
                {
                    this.Check510PrintOutputFilm(false);
                    Common.SetBtnText(this.btnWhen510PrintOutputFilm, btnText);
                });
                newThread.IsBackground = true;
                newThread.Start();
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnWhen510PrintOutputFilm);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// After-cut check on a worker with isFinish true, which leaves the heater as it is.
        /// </summary>
        private void btnCheckAfter510CutFilm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string btnText = Common.GetBtnText(this.btnCheckAfter510CutFilm);
                Common.SetBtnText(this.btnCheckAfter510CutFilm, "正在检测...");
                Thread newThread = new Thread(() =>
                {
                    this.Check510PrintOutputFilm(true);
                    Common.SetBtnText(this.btnCheckAfter510CutFilm, btnText);
                });
                newThread.IsBackground = true;
                newThread.Start();
            }
            catch (Exception ex)
            {
                string btnText = Common.GetBtnText(this.btnCheckAfter510CutFilm);
                btnText = Common.RemoveLastChar(btnText, "√");
                Common.UpdateMsgTxt(this.UsrCtlShowMsg.lbMsg, btnText + "操作异常：" + ex.Message);
            }

        }
        #endregion
    }
}
