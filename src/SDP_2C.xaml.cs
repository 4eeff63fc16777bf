/*
 * Drives a WPF child window that tests a serial-port device through SDP_2D_Class, either one
 * operation per button click or an automatic loop over selected buttons. Loading starts Init on a
 * background thread. Init tries the port saved in SDP_2C_LastUsingCom.txt and otherwise falls back
 * to the parameterless constructor. AfterInitProcess then updates the UI through the Dispatcher
 * and saves the port in use. A window hook watches device-removal messages and closes the port
 * when the device behind UsingCOM goes away. Handlers report outcomes against one shared
 * TestResult, which the stop-test path formats, logs and shows; the barcode entered first names
 * the log file and unlocks the buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Threading;
using System.IO;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using JuDingPrinter.SDP_2D;
using JuDingPrinter.Common;
using JuDingPrinter.Interface;
using MessageBox = System.Windows.MessageBox;


namespace testInterface
{
    /// <summary>
    /// SDP_2C.xaml 的交互逻辑
    /// </summary>
    public partial class SDP_2C : ChildWindow
    {
        /// <summary>
        /// Null until Init or OpenCOM builds it on a background thread. It is then kept across port
        /// close and reopen, since closing only calls CloseCOM and a later open goes through
        /// FindCOM on the same object.
        /// </summary>
        private SDP_2D_Class thePrinter;
        /// <summary>
        /// Captured once in the constructor from GetForegroundWindow, so it is whichever window was
        /// in the foreground at that moment; it is never refreshed afterwards.
        /// </summary>
        public IntPtr childHwnd;
        /// <summary>
        /// Width and height are recorded at construction, so later resizing does not change these
        /// fields.
        /// </summary>
        public double childWidth;
        public double childHeight;

        /// <summary>
        /// These are the Win32 device-change message and its codes: 537 is WM_DEVICECHANGE, 32768
        /// device arrival, 32772 removal complete, and 3 the port device type. WndProc tests only
        /// the removal and port codes.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 537;
        public const int DBT_DEVICEARRIVAL = 32768;
        public const int DBT_DEVICE_REMOVE_COMPLETE = 32772;
        public const uint DBT_DEVTYP_PORT = 3u;

        /// <summary>
        /// Target of every logged result line. It starts generic and is replaced when a barcode is
        /// entered; for example, barcode A1 gives SDP_2C_条码A1检测日志.log, so each unit gets its own
        /// log.
        /// </summary>
        private string logFileName = "SDP_2C检测日志.log";
        /// <summary>
        /// AfterInitProcess writes thePrinter.UsingCOM here. Init and OpenCOM read it to try that
        /// port first, and their error paths pass this path to DeleteComRecordFile.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_2C_LastUsingCom.txt";
        /// <summary>
        /// Base caption. AfterInitProcess appends the port in use or a not-found note; closing the
        /// port restores it unchanged.
        /// </summary>
        private string title = "SDP_2C测试工具 V1.6 ";
        /// <summary>
        /// True means the close was started by the user, which asks for confirmation in
        /// SDP_2C_Closing. WndProc sets it to false when a WM_CLOSE_CHILD message arrives, so that
        /// close skips the prompt.
        /// </summary>
        private bool closeSelf = true;
        /// <summary>
        /// Pause between loop rounds in milliseconds, handed to TestInterface. The start handler
        /// overwrites it from the combo box value in seconds times 1000.
        /// </summary>
        public int interval = 3000;
        /// <summary>
        /// Buttons chosen for the automatic loop. SwitchBtn, SwitchAllBtnStatus and
        /// JudgeCirTestingBtnStatus all receive this same list, and the start handler refuses to
        /// run while it is empty.
        /// </summary>
        private List<Button> listSelect = new List<Button>();
        /// <summary>
        /// Replaced by a fresh object on each loop start, so the report shown at stop covers only
        /// the run just ended.
        /// </summary>
        private TestResult testRslt = new TestResult();
        /// <summary>
        /// Handed to AutoTestCommon.TestInterface, together with listSelect and interval, whenever
        /// the loop control raises DoRealWorkEvent.
        /// </summary>
        public SDP_2C instance = null;
        /// <summary>
        /// The eight buttons that Select All and Unselect All act on. It is built in Init, so it
        /// stays null until that background step has run.
        /// </summary>
        private List<Button> listAllBtns = null;
        /// <summary>
        /// The door, door-state and scroll buttons. The barcode handler and AfterInitProcess
        /// disable these right after enabling their containers, so they stay off on those paths.
        /// </summary>
        private List<Button> listUnUseBtns = null;

        /// <summary>
        /// Static, so one barcode is shared by every SDP_2C window in the process. Empty means no
        /// barcode yet, which keeps the function buttons disabled in AfterInitProcess.
        /// </summary>
        private static string strBarCode = string.Empty;
        /// <summary>
        /// Message number that WndProc treats as a close requested from outside this window.
        /// </summary>
        private static int WM_CLOSE_CHILD = 170;

        /// <summary>
        /// Win32 call that returns the current foreground window handle; the constructor uses it
        /// once, for childHwnd.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// 构造函数
        /// </summary>
        public SDP_2C()
        {
            // Must run first, so the named controls exist before their events are subscribed
            // below.
            InitializeComponent();
            this.Closing += new EventHandler<CancelEventArgs>(SDP_2C_Closing);
            // Shows that a search is in progress until AfterInitProcess or Init's catch replaces
            // the caption.
            this.Caption = "正在自动查找串口...";
            // Function buttons start disabled and open only after a port is found and a barcode is
            // entered.
            Common.switch_button_state(gbFunc, false);
            childHwnd = GetForegroundWindow();         //获取外壳窗口的句柄
            childWidth = this.Width;
            childHeight = this.Height;

            // The loop control raises these five events; the handlers below run them against this
            // window's state.
            ctucSDP_2C.StartCircleTestEvent += new CircleTestUsrCtl.StartCircleTestDele(CtucSDP_2C_StartCircleTestEvent);
            ctucSDP_2C.StopCircleTestEvent += new CircleTestUsrCtl.StopCircleTestDele(CtucSDP_2C_StopCircleTestEvent);
            ctucSDP_2C.DoRealWorkEvent += new CircleTestUsrCtl.DoRealWorkDele(CtucSDP_2C_DoRealWorkEvent);
            ctucSDP_2C.SelectAllEvent += new CircleTestUsrCtl.SelectAllDele(CtucSDP_2C_SelectAllEvent);
            ctucSDP_2C.UnSelectAllEvent += new CircleTestUsrCtl.UnSelectAllDele(CtucSDP_2C_UnSelectAllEvent);

            // Barcode entry and the port switch button live in this control; both handlers below
            // depend on its captions and text box.
            ucbcocSDP_2C.InputBarCodeEvent += new UsrCtlBarCodeOpenCom.InputBarCodeDele(UcbcocSDP_2C_InputBarCodeEvent);
            ucbcocSDP_2C.SwitchComEvent += new UsrCtlBarCodeOpenCom.SwitchComDele(UcbcocSDP_2C_SwitchComEvent);
        }

        /// <summary>
        /// 窗口消息处理，串口设备被拔出时自动关闭串口
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                // Any message with this number marks the close as external. The message is not
                // consumed, so it still falls through to the device-change check.
                if (msg == WM_CLOSE_CHILD)
                {
                    closeSelf = false;
                }
                // Only removal-complete device changes are handled; arrivals are ignored.
                if (msg == WM_DEVICE_CHANGE && wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                {
                    // lParam points at a broadcast header whose device type decides whether the
                    // rest of the record is a port record.
                    DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                    if (hdr.dbch_devicetype == DBT_DEVTYP_PORT && thePrinter != null)
                    {
                        // In a port record, the UTF-16 name starts right after three 32-bit
                        // fields, so its offset is the 12-byte marshalled size of
                        // DEV_BROADCAST_PORT_Fixed; for example, lParam 0x1000 reads the name from
                        // 0x100C.
                        string portName = Marshal.PtrToStringUni(new IntPtr(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                        // Removal of any other port leaves this window untouched.
                        if (portName == thePrinter.UsingCOM)
                        {
                            // IsFindCOM true means the port was in use. The loop is stopped first,
                            // then the UI is put into the same closed-port state that the switch
                            // handler's close branch produces.
                            if (thePrinter.IsFindCOM)
                            {
                                if (ctucSDP_2C.isCircleTesting)
                                {
                                    // Null sender and arguments are enough, because the stop
                                    // handler reads neither.
                                    CtucSDP_2C_StopCircleTestEvent(null, null);
                                }
                                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, "串口设备被拔出，自动关闭串口！");
                                thePrinter.CloseCOM();
                                ucbcocSDP_2C.btnSwitchCOM.Content = "打开串口";
                                Common.switch_button_state(gbFunc, false);
                                ucbcocSDP_2C.btnSwitchCOM.IsEnabled = true;
                                Caption = title;
                            }
                            else
                            {
                                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, "串口设备被拔出！");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreadable broadcast record, is shown in the message
                // area, and the hook still returns normally.
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }
            // Returns zero with handled left false, so WPF and any other hooks still process every
            // message.
            return IntPtr.Zero;
        }

        /// <summary>
        /// 关闭或打开串口事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UcbcocSDP_2C_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            // The button caption acts as the state flag: text starting with 打开 means the port is
            // closed and this click opens it.
            if (ucbcocSDP_2C.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                // The button stays disabled while the search runs; AfterInitProcess or OpenCOM's
                // catch enables it again.
                ucbcocSDP_2C.btnSwitchCOM.IsEnabled = false;
                ucbcocSDP_2C.btnSwitchCOM.Content = "正在打开串口";
                Common.switch_button_state(gbFunc, false);
                // The port search runs on a background thread, so it does not keep the process
                // alive if the window closes.
                Thread t = new Thread(OpenCOM);
                t.IsBackground = true;
                t.Start();
            }
            else
            {
                // Closing runs on the UI thread and keeps thePrinter, so the next open reuses it
                // through FindCOM.
                thePrinter.CloseCOM();
                ucbcocSDP_2C.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(gbFunc, false);
                ucbcocSDP_2C.btnSwitchCOM.IsEnabled = true;
                Caption = title;
            }
        }

        /// <summary>
        /// 输入条码事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UcbcocSDP_2C_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            // Surrounding spaces are trimmed, so input of only spaces counts as no barcode.
            strBarCode = ucbcocSDP_2C.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                // Without a barcode, the whole test grid is disabled.
                Common.switch_button_state(gridSDP_2C, false);
            }
            else
            {
                // Enabling the grid enables everything inside it, so the door and scroll buttons
                // must be switched off again right after; reversing these two calls would leave
                // them on.
                Common.switch_button_state(gridSDP_2C, true);
                Common.switch_button_state(listUnUseBtns, false);
                logFileName = "SDP_2C_条码" + strBarCode + "检测日志.log";
            }
        }

        /// <summary>
        /// 反选所有
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CtucSDP_2C_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            // Passes false to clear the selection across all eight buttons in listAllBtns, working
            // on the same listSelect as the single-button toggles.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        /// <summary>
        /// 选中所有
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CtucSDP_2C_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            // Passes true to add all eight buttons in listAllBtns to listSelect.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }

        /// <summary>
        /// 干活事件
        /// </summary>
        void CtucSDP_2C_DoRealWorkEvent()
        {
            // Runs the selected operations whenever the loop control asks, using the delay set by
            // the start handler.
            AutoTestCommon.TestInterface(listSelect, instance, interval);
        }

        /// <summary>
        /// 停止测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CtucSDP_2C_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // Raises the stop flag and tells the loop control to stop; the thread below waits
            // until the loop reports it is no longer running.
            ctucSDP_2C.isStop = true;
            ctucSDP_2C.StopCircleTest();

            // Waits off the UI thread, polling isRunning every millisecond, so the window stays
            // responsive while the last pass finishes.
            Thread t = new Thread(() =>
            {
                while (ctucSDP_2C.isRunning)
                {
                    Thread.Sleep(1);
                }
                // Control updates and the message box must run on the UI thread, hence Invoke once
                // the loop has ended.
                Dispatcher.Invoke(new Action(
                    delegate
                    {
                        Common.switch_button_state(gridSDP_2C, true);
                        // A port closed meanwhile (device unplugged) keeps the function buttons
                        // disabled.
                        Common.switch_button_state(gbFunc, thePrinter.IsFindCOM);
                        // Planned and actual round counts come from the loop control; they are
                        // copied in just before every TestResult property is passed through
                        // GetClassProperties to build the report.
                        testRslt.testCount = ctucSDP_2C.testCount;
                        testRslt.realTestCount = ctucSDP_2C.realTestCount;
                        string msg = ctucSDP_2C.PrintTestResult(ReflectCommon.GetClassProperties<TestResult>(testRslt));
                        // The same report text is written to the log and then shown to the user.
                        JuDingPrinter.log.WriteLog(logFileName, msg);
                        MessageBox.Show(msg);
                    })
                    );
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// 开始测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CtucSDP_2C_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // Checks run in order: first a missing port, then an empty selection. The loop begins
            // only when both checks pass.
            if (!thePrinter.IsFindCOM)
            {
                MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
            }
            else if (!(listSelect.Count > 0))
            {
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
            }
            else
            {
                // The combo box holds seconds. For example, item 5 gives interval 5, which the
                // next line turns into 5000 ms.
                interval = int.Parse(ctucSDP_2C.cbboxTestInterval.SelectedItem.ToString());
                interval = interval * 1000;
                // Fresh counters, so this run's report does not include earlier results.
                testRslt = new TestResult();
                // The grid is disabled while looping, so manual clicks cannot interleave with the
                // loop's device calls.
                Common.switch_button_state(gridSDP_2C, false);
                ctucSDP_2C.StartCircleTest();
            }
        }

        /// <summary>
        /// 关闭窗口前事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDP_2C_Closing(object sender, CancelEventArgs e)
        {
            // Only a close started by the user asks for confirmation; an external close, with
            // closeSelf false, goes straight to cleanup.
            if (closeSelf)
            {
                MessageBoxResult rslt = MessageBox.Show("确定要关闭SDP_2C测试工具?", "提示", MessageBoxButton.YesNo);
                if (rslt == MessageBoxResult.No)
                {
                    // Cancelling keeps the window, the port and the hook exactly as they are.
                    e.Cancel = true;
                    return;
                }
                Common.FlushMemory();
            }
            // thePrinter is still null if the window closes before the background Init has created
            // it. The hook removal that follows works with a new delegate, because delegates for
            // the same method and target compare equal.
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }
            ((HwndSource)PresentationSource.FromVisual(this)).RemoveHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// 更新窗口状态
        /// </summary>
        /// <param name="msg"></param>
        private void UpdateWindowTitle(string msg)
        {
            // Invoke lets background threads call this method; on the UI thread it runs at once.
            Dispatcher.Invoke(new Action(
              delegate
              {
                  this.Caption = msg;
              }));
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Runs on a background thread started by Window_Loaded. Any failure while building the
            // lists, choosing the port or running AfterInitProcess lands in the catch below.
            try
            {
                // The lists are built here rather than in field initializers, because field
                // initializers run before InitializeComponent has created the named buttons.
                listAllBtns = new List<Button>() { btnSwitchReportLight, btnSwitchThermalMachineLight, btnSwitchEffectLight, btnGetInkInfo, btnGetPaperInfo,
                 btnIsSomeoneStand,btnIsWasteInkFull,btnResetInk};
                listUnUseBtns = new List<Button>() { btnOpenDoor, btnIsDoorOpen, btnIsHasScroll_1, btnIsHasScroll_2,
                 btnIsTakeAwayScroll,btnIsTakeAwayScroll_2,btnCloseDoor,btnIsDoorBlock};
                // If Select All is already ticked, the selection is filled as soon as the lists
                // exist.
                if (AutoTestCommon.GetCheckBoxValue(ctucSDP_2C.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }
                // Tries the saved port first. If that port does not answer, the object is rebuilt
                // with the parameterless constructor, which is also used when no port was saved.
                string lastCom = Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(lastCom))
                {
                    thePrinter = new SDP_2D_Class(lastCom);
                    if (!thePrinter.IsFindCOM)
                    {
                        thePrinter = null;
                        thePrinter = new SDP_2D_Class();
                    }
                }
                else
                {
                    thePrinter = new SDP_2D_Class();
                }
                AfterInitProcess();
            }
            catch (Exception ex)
            {
                // Restores a usable closed-port state: the grid is off, and the switch button is
                // on and offers to open the port.
                Dispatcher.Invoke(new Action(
                () =>
                {
                    this.UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(gridSDP_2C, false);
                    ucbcocSDP_2C.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_2C.btnSwitchCOM.Content = "打开串口";
                }));
                MessageBox.Show("初始化异常：" + ex.Message);
                // The saved-port file and the error text go to DeleteComRecordFile only after the
                // user has dismissed the error message.
                Common.DeleteComRecordFile(LastComPath, ex.Message);
            }
        }

        /// <summary>
        /// 窗口加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Init runs off the UI thread. The hook below is added at once, so removal messages
            // can arrive while thePrinter is still null, a case WndProc checks.
            Thread t = new Thread(Init);
            t.IsBackground = true;
            t.Start();

            ((HwndSource)PresentationSource.FromVisual(this)).AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// SDP_2C-D\DESK\电动门-开 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenDoor_Click(object sender, RoutedEventArgs e)
        {
            // When SwitchBtn, given the selection list and this button, returns true, the click
            // ends there and no device call is made.
            if (ctucSDP_2C.SwitchBtn(listSelect, btnOpenDoor))
            {
                return;
            }
            // The command's result is not read, and CalculTestCount is given true, so this
            // operation counts as passed whenever OpenDoor returns.
            thePrinter.OpenDoor();
            string msg = AutoTestCommon.CalculTestCount(
                    testRslt,
                    btnOpenDoor,
                    true,
                    logFileName, "成功", "失败");

            Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
            // Called after the result is shown, with the same list and button that were given to
            // SwitchBtn.
            ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnOpenDoor);
        }

        /// <summary>
        /// SDP_2C-D\DESK\电动门-关 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCloseDoor_Click(object sender, RoutedEventArgs e)
        {
            if (ctucSDP_2C.SwitchBtn(listSelect, btnCloseDoor))
            {
                return;
            }
            // As with opening, the call's result is ignored and true is passed, so any return from
            // CloseDoor counts as success.
            thePrinter.CloseDoor();
            string msg = AutoTestCommon.CalculTestCount(
                     testRslt,
                     btnCloseDoor,
                     true,
                     logFileName, "成功", "失败");

            Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
            ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnCloseDoor);
        }

        /// <summary>
        /// SDP_2C-D\DESK\门开状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIsDoorOpen_Click(object sender, RoutedEventArgs e)
        {
            if (ctucSDP_2C.SwitchBtn(listSelect, btnIsDoorOpen))
            {
                return;
            }
            // The door-open state is read with IsDoorBlock(1); the door-closed button uses
            // argument 2.
            string msg = AutoTestCommon.CalculTestCount(
                    testRslt,
                    btnIsDoorOpen,
                    thePrinter.IsDoorBlock(1).TheBool,
                    logFileName, "门开状态正常", "门开状态异常");
            Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
            ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnIsDoorOpen);
        }

        /// <summary>
        /// SDP_2C-D\DESK\人体感应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIsSomeoneStand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2C.SwitchBtn(listSelect, btnIsSomeoneStand))
                {
                    return;
                }
                // True is reported as someone present and false as nobody; the two labels are
                // passed in that order.
                string msg = AutoTestCommon.CalculTestCount(
                    testRslt,
                    btnIsSomeoneStand,
                    thePrinter.IsSomeoneStandFront().TheBool,
                    logFileName, "有人", "无人");

                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
                ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnIsSomeoneStand);
            }
            catch (Exception ex)
            {
                // The button text without its trailing √ names the operation in the error line.
                string strOper = Common.RemoveLastChar(Common.GetBtnText(btnIsSomeoneStand), "√");
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, strOper + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// SDP_2C-D\DESK\墨水
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGetInkInfo_Click(object sender, RoutedEventArgs e)
        {
            // Stays empty if SwitchBtn throws, because the operation name is only read after that
            // call.
            string strOper = string.Empty;
            try
            {
                if (ctucSDP_2C.SwitchBtn(listSelect, btnGetInkInfo))
                {
                    return;
                }
                strOper = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnGetInkInfo), "√");
                // The total is counted before the device call and success only after every box
                // line has been built. An exception from GetInkInfo or from formatting is counted
                // as a failure in the catch.
                testRslt.GetInkInfoCount++;

                List<InkBoxInfo> lstInkInfo = thePrinter.GetInkInfo();
                string strTemp = strOper + "测试：\r\n";
                foreach (InkBoxInfo info in lstInkInfo)
                {
                    // One line per box; for example, box 1 with ink gives 墨盒1：有墨. An empty list
                    // leaves only the header line and still counts as success.
                    strTemp += string.Format("墨盒{0}：{1}\r\n", info.BoxNumber, info.HasInk ? "有墨" : "无墨");
                }
                testRslt.GetInkInfoSuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, strTemp);
                JuDingPrinter.log.WriteLog(logFileName, strTemp);
                ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnGetInkInfo);
            }
            catch (Exception ex)
            {
                testRslt.GetInkInfoFailCount++;
                JuDingPrinter.log.WriteLog(logFileName, "墨水情况异常：" + ex.Message);
                string btnText = Common.RemoveLastChar(Common.GetBtnText(btnGetInkInfo), "√");
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, btnText + "操作异常：" + ex.Message);
            }

        }

        /// <summary>
        /// SDP_2C-D\DESK\2号灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchReportLight_Click(object sender, RoutedEventArgs e)
        {
            // Light number 2 is passed as a string, as TurnOnOffLight expects.
            LightOperate(btnSwitchReportLight, "2");
        }

        /// <summary>
        /// 灯光操作
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="lightNumber"></param>
        private void LightOperate(Button btn, string lightNumber)
        {
            string strOper = "";
            try
            {
                // The operation name is read before SwitchBtn, so an exception anywhere below can
                // still be labelled.
                strOper = Common.RemoveLastChar(Common.GetBtnText(btn), "√");
                if (ctucSDP_2C.SwitchBtn(listSelect, btn))
                {
                    return;
                }

                // The toggle reports its own result; the loop-state update follows only if the
                // toggle did not throw.
                TurnOnOffLight(btn, lightNumber);
                ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, strOper + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 开关灯
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="lightNumber">1：效果灯，2：报告灯，3：热敏机照明灯</param>
        private void TurnOnOffLight(Button btn, string lightNumber)
        {
            string btnText = string.Empty;
            string msg = string.Empty;
            // The caption's first character carries the next action: 开 means turn on, anything
            // else means turn off.
            btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btn), "√");
            if (btnText.StartsWith("开"))
            {
                // Success is judged from the IsLight field of the reply, for both the on and the
                // off command.
                msg = AutoTestCommon.CalculTestCount(
                    testRslt,
                    btn,
                    thePrinter.TurnOnLight(lightNumber).IsLight,
                    logFileName, "成功", "失败");

                // The first character flips after every attempt, whether or not it succeeded; for
                // example, 开2号灯 becomes 关2号灯.
                Common.SetBtnText(btn, "关" + btnText.Substring(1));
            }
            else
            {
                msg = AutoTestCommon.CalculTestCount(
                                     testRslt,
                                     btn,
                                     thePrinter.TurnOffLight(lightNumber).IsLight,
                                     logFileName, "成功", "失败");
                // Flipping back to 开 makes the next click send the turn-on command again.
                Common.SetBtnText(btn, "开" + btnText.Substring(1));
            }
            Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
        }

        /// <summary>
        /// SDP_2C-D\DESK\纸张
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGetPaperInfo_Click(object sender, RoutedEventArgs e)
        {
            string strOper = string.Empty;
            try
            {
                if (ctucSDP_2C.SwitchBtn(listSelect, btnGetPaperInfo))
                {
                    return;
                }
                strOper = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnGetPaperInfo), "√");
                // Counted like the ink query: total first, success after the loop, failure in the
                // catch. For example, box 2 without paper gives 纸盒2：无纸.
                testRslt.GetPaperInfoCount++;
                List<PaperBoxInfo> lstPaperInfo = thePrinter.GetPaperInfo();
                string strTemp = strOper + "测试：\r\n";
                foreach (PaperBoxInfo info in lstPaperInfo)
                {
                    strTemp += string.Format("纸盒{0}：{1}\r\n", info.BoxNumber, info.HasPaper ? "有纸" : "无纸");
                }
                testRslt.GetPaperInfoSuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, strTemp);
                JuDingPrinter.log.WriteLog(logFileName, strTemp);
                ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnGetPaperInfo);
            }
            catch (Exception ex)
            {
                testRslt.GetPaperInfoFailCount++;
                JuDingPrinter.log.WriteLog(logFileName, "纸张情况异常：" + ex.Message);
                string btnText = Common.RemoveLastChar(Common.GetBtnText(btnGetPaperInfo), "√");
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// SDP_2C-D\DESK\废墨查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIsWasteInkFull_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2C.SwitchBtn(listSelect, btnIsWasteInkFull))
                {
                    return;
                }
                // A true reply from IsWasteInkFull is reported as 满 (full), and false as 未满 (not
                // full).
                string msg = AutoTestCommon.CalculTestCount(
                    testRslt,
                    btnIsWasteInkFull,
                    thePrinter.IsWasteInkFull().TheBool,
                    logFileName, "满", "未满");
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
                ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnIsWasteInkFull);
            }
            catch (Exception ex)
            {
                string strOper = Common.RemoveLastChar(Common.GetBtnText(btnIsWasteInkFull), "√");
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, strOper + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// SDP_2C-D\DESK\人手感应1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIsTakeAwayScroll_Click(object sender, RoutedEventArgs e)
        {
            if (ctucSDP_2C.SwitchBtn(listSelect, btnIsTakeAwayScroll))
            {
                return;
            }
            // Hand sensor 1 is read with IsTakeAwayScroll(1); true is reported as no arm blocking.
            string msg = AutoTestCommon.CalculTestCount(
                    testRslt,
                    btnIsTakeAwayScroll,
                    thePrinter.IsTakeAwayScroll(1).TheBool,
                    logFileName, "不存在手臂遮挡", "存在手臂遮挡");
            Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
            ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnIsTakeAwayScroll);
        }

        /// <summary>
        /// SDP_2C-D\DESK\3号灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchThermalMachineLight_Click(object sender, RoutedEventArgs e)
        {
            // Light number 3, handled by the same toggle path as the other two lights.
            LightOperate(btnSwitchThermalMachineLight, "3");
        }

        /// <summary>
        /// 复位墨水
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnResetInk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_2C.SwitchBtn(listSelect, btnResetInk))
                {
                    return;
                }
                // The reply is kept, so both the pass or fail line and its raw LogString can be
                // shown.
                BoolInfo info = thePrinter.ResetInk();
                string msg = AutoTestCommon.CalculTestCount(testRslt, btnResetInk, info.TheBool, logFileName, "成功", "失败");
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, "返回值：" + info.LogString + "\r\n");
                ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnResetInk);
            }
            catch (Exception ex)
            {
                string strOper = Common.RemoveLastChar(Common.GetBtnText(btnResetInk), "√");
                Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, strOper + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// SDP_2C-D\DESK\1号灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchEffectLight_Click(object sender, RoutedEventArgs e)
        {
            // Light number 1, handled by the same toggle path.
            LightOperate(btnSwitchEffectLight, "1");
        }

        /// <summary>
        /// SDP_2C-D\DESK\人手感应2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIsTakeAwayScroll_2_Click(object sender, RoutedEventArgs e)
        {
            if (ctucSDP_2C.SwitchBtn(listSelect, btnIsTakeAwayScroll_2))
            {
                return;
            }
            // Hand sensor 2 is read with IsTakeAwayScroll(2), using the same labels as sensor 1.
            string msg = AutoTestCommon.CalculTestCount(
                    testRslt,
                    btnIsTakeAwayScroll_2,
                    thePrinter.IsTakeAwayScroll(2).TheBool,
                    logFileName, "不存在手臂遮挡", "存在手臂遮挡");
            Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
            ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnIsTakeAwayScroll_2);
        }

        /// <summary>
        /// SDP_2C-D\DESK\胶片状态1 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIsHasScroll_1_Click(object sender, RoutedEventArgs e)
        {
            if (ctucSDP_2C.SwitchBtn(listSelect, btnIsHasScroll_1))
            {
                return;
            }
            // Film sensor 1 is read with IsHasScroll(1); true is reported as film present.
            string msg = AutoTestCommon.CalculTestCount(
                    testRslt,
                    btnIsHasScroll_1,
                    thePrinter.IsHasScroll(1).TheBool,
                    logFileName, "有胶片", "无胶片");
            Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
            ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnIsHasScroll_1);
        }

        /// <summary>
        /// SDP_2C-D\DESK\门关状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIsDoorBlock_Click(object sender, RoutedEventArgs e)
        {
            if (ctucSDP_2C.SwitchBtn(listSelect, btnIsDoorBlock))
            {
                return;
            }
            // The door-closed state is read with IsDoorBlock(2), the partner of the door-open
            // button.
            string msg = AutoTestCommon.CalculTestCount(
                    testRslt,
                    btnIsDoorBlock,
                    thePrinter.IsDoorBlock(2).TheBool,
                    logFileName, "门关状态正常", "门关状态异常");
            Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
            ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnIsDoorBlock);
        }

        /// <summary>
        /// SDP_2C-D\DESK\胶片状态2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIsHasScroll_2_Click(object sender, RoutedEventArgs e)
        {
            if (ctucSDP_2C.SwitchBtn(listSelect, btnIsHasScroll_2))
            {
                return;
            }
            // Film sensor 2 is read with IsHasScroll(2), using the same labels as sensor 1.
            string msg = AutoTestCommon.CalculTestCount(
                    testRslt,
                    btnIsHasScroll_2,
                    thePrinter.IsHasScroll(2).TheBool,
                    logFileName, "有胶片", "无胶片");
            Common.UpdateMsgTxt(ucsmSDP_2C.lbMsg, msg + "\r\n");
            ctucSDP_2C.JudgeCirTestingBtnStatus(listSelect, btnIsHasScroll_2);
        }

        /// <summary>
        /// 初始化工作完成后要做的事情
        /// </summary>
        public void AfterInitProcess()
        {
            // Called from Init and OpenCOM on background threads, so every control change goes
            // through Dispatcher.Invoke.
            if (thePrinter.IsFindCOM)
            {
                Dispatcher.Invoke(new Action(
                        () =>
                        {
                            this.UpdateWindowTitle(title + "（串口：" + thePrinter.UsingCOM + "）");
                            // The function buttons open once a barcode has been entered.
                            Common.switch_button_state(gbFunc, !string.IsNullOrEmpty(strBarCode));
                            // gbFunc has just been enabled, so the door and scroll buttons inside
                            // it are switched off again.
                            Common.switch_button_state(listUnUseBtns, false);
                            // No loop is running right after a port opens, so the stop button
                            // starts disabled.
                            ctucSDP_2C.btnStopTest.IsEnabled = false;
                            ucbcocSDP_2C.btnSwitchCOM.IsEnabled = true;
                            ucbcocSDP_2C.btnSwitchCOM.Content = "关闭串口";
                            ucbcocSDP_2C.btnStartWork.IsEnabled = true;
                        }));
            }
            else
            {
                Dispatcher.Invoke(new Action(
                        () =>
                        {
                            this.UpdateWindowTitle(title + "（串口：未找到）");
                            Common.switch_button_state(gbFunc, false);
                            ucbcocSDP_2C.btnSwitchCOM.IsEnabled = true;
                            ucbcocSDP_2C.btnSwitchCOM.Content = "打开串口";
                            ucbcocSDP_2C.btnStartWork.IsEnabled = true;
                        }));
                // The device object's own message explains the failure; it is shown after the UI
                // has been reset.
                MessageBox.Show(thePrinter.Msg);
            }
            // The port name is saved in both branches, so after a failed search whatever UsingCOM
            // holds becomes the next saved port.
            File.WriteAllText(LastComPath, thePrinter.UsingCOM);
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                // Reads the saved port first. With no device object yet, this repeats Init's
                // choice; otherwise the existing object searches again through FindCOM.
                string lastcom = Common.GetLastCom(LastComPath);
                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(lastcom))
                    {
                        thePrinter = new SDP_2D_Class(lastcom);
                        if (!thePrinter.IsFindCOM)
                        {
                            thePrinter = null;
                            thePrinter = new SDP_2D_Class();
                        }
                    }
                    else
                    {
                        thePrinter = new SDP_2D_Class();
                    }
                }
                else
                {
                    // FindCOM is given the saved port, which may be empty.
                    thePrinter.FindCOM(lastcom);
                }

                // Handles both outcomes: a found port opens the UI, and a missing port shows
                // thePrinter.Msg.
                AfterInitProcess();
            }
            catch (Exception ex)
            {
                // Only the switch and start buttons are restored; gbFunc stays disabled as the
                // switch handler left it.
                Dispatcher.Invoke(new Action(
                        () =>
                        {
                            ucbcocSDP_2C.btnSwitchCOM.IsEnabled = true;
                            ucbcocSDP_2C.btnSwitchCOM.Content = "打开串口";
                            ucbcocSDP_2C.btnStartWork.IsEnabled = true;
                        }));
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "查找串口出错：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 测试结果统计
        /// </summary>
        public class TestResult
        {
            /// <summary>
            /// Counters come in threes per operation, Count, SuccessCount and FailCount, plus
            /// planned and actual rounds. Each carries a Description attribute, and the whole
            /// object goes through ReflectCommon.GetClassProperties for the stop report.
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }

            [Description("开电动门测试次数")]
            public int OpenDoorCount { get; set; }
            [Description("开电动门测试成功次数")]
            public int OpenDoorSuccessCount { get; set; }
            [Description("开电动门测试失败次数")]
            public int OpenDoorFailCount { get; set; }

            [Description("门开状态测试次数")]
            public int IsDoorOpenCount { get; set; }
            [Description("门开状态测试成功次数")]
            public int IsDoorOpenSuccessCount { get; set; }
            [Description("门开状态测试失败次数")]
            public int IsDoorOpenFailCount { get; set; }

            [Description("人手感应1测试次数")]
            public int IsTakeAwayScrollCount { get; set; }
            [Description("人手感应1测试成功次数")]
            public int IsTakeAwayScrollSuccessCount { get; set; }
            [Description("人手感应1测试失败次数")]
            public int IsTakeAwayScrollFailCount { get; set; }

            [Description("人手感应2测试次数")]
            public int IsTakeAwayScroll_2Count { get; set; }
            [Description("人手感应2测试成功次数")]
            public int IsTakeAwayScroll_2SuccessCount { get; set; }
            [Description("人手感应2测试失败次数")]
            public int IsTakeAwayScroll_2FailCount { get; set; }

            [Description("胶片状态1测试次数")]
            public int IsHasScroll_1Count { get; set; }
            [Description("胶片状态1测试成功次数")]
            public int IsHasScroll_1SuccessCount { get; set; }
            [Description("胶片状态1测试失败次数")]
            public int IsHasScroll_1FailCount { get; set; }

            [Description("胶片状态2测试次数")]
            public int IsHasScroll_2Count { get; set; }
            [Description("胶片状态2测试成功次数")]
            public int IsHasScroll_2SuccessCount { get; set; }
            [Description("胶片状态2测试失败次数")]
            public int IsHasScroll_2FailCount { get; set; }

            [Description("关电动门测试次数")]
            public int CloseDoorCount { get; set; }
            [Description("关电动门测试成功次数")]
            public int CloseDoorSuccessCount { get; set; }
            [Description("关电动门测试失败次数")]
            public int CloseDoorFailCount { get; set; }

            [Description("门关状态测试次数")]
            public int IsDoorBlockCount { get; set; }
            [Description("门关状态测试成功次数")]
            public int IsDoorBlockSuccessCount { get; set; }
            [Description("门关状态测试失败次数")]
            public int IsDoorBlockFailCount { get; set; }

            [Description("报告灯测试次数")]
            public int SwitchReportLightCount { get; set; }
            [Description("报告灯测试成功次数")]
            public int SwitchReportLightSuccessCount { get; set; }
            [Description("报告灯测试失败次数")]
            public int SwitchReportLightFailCount { get; set; }

            [Description("热敏机照明灯测试次数")]
            public int SwitchThermalMachineLightCount { get; set; }
            [Description("热敏机照明灯测试成功次数")]
            public int SwitchThermalMachineLightSuccessCount { get; set; }
            [Description("热敏机照明灯测试失败次数")]
            public int SwitchThermalMachineLightFailCount { get; set; }

            [Description("指示牌效果灯测试次数")]
            public int SwitchEffectLightCount { get; set; }
            [Description("指示牌效果灯测试成功次数")]
            public int SwitchEffectLightSuccessCount { get; set; }
            [Description("指示牌效果灯测试失败次数")]
            public int SwitchEffectLightFailCount { get; set; }

            [Description("墨水情况测试次数")]
            public int GetInkInfoCount { get; set; }
            [Description("墨水情况测试成功次数")]
            public int GetInkInfoSuccessCount { get; set; }
            [Description("墨水情况测试失败次数")]
            public int GetInkInfoFailCount { get; set; }

            [Description("纸张情况测试次数")]
            public int GetPaperInfoCount { get; set; }
            [Description("纸张情况测试成功次数")]
            public int GetPaperInfoSuccessCount { get; set; }
            [Description("纸张情况测试失败次数")]
            public int GetPaperInfoFailCount { get; set; }

            [Description("人体感应测试次数")]
            public int IsSomeoneStandCount { get; set; }
            [Description("人体感应测试成功次数")]
            public int IsSomeoneStandSuccessCount { get; set; }
            [Description("人体感应测试失败次数")]
            public int IsSomeoneStandFailCount { get; set; }

            [Description("废墨查询测试次数")]
            public int IsWasteInkFullCount { get; set; }
            [Description("废墨查询测试成功次数")]
            public int IsWasteInkFullSuccessCount { get; set; }
            [Description("废墨查询测试失败次数")]
            public int IsWasteInkFullFailCount { get; set; }

            [Description("复位墨水测试次数")]
            public int ResetInkCount { get; set; }
            [Description("复位墨水测试成功次数")]
            public int ResetInkSuccessCount { get; set; }
            [Description("复位墨水测试失败次数")]
            public int ResetInkFailCount { get; set; }
        }

        /// <summary>
        /// 设备广播消息头
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            /// <summary>
            /// Mirrors the Win32 device broadcast header. Only dbch_devicetype is read, to pick out
            /// port records.
            /// </summary>
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        /// <summary>
        /// 串口设备广播消息的固定部分
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            /// <summary>
            /// Same three-field layout; only its marshalled size is used, as the offset of the port
            /// name in WndProc.
            /// </summary>
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }
    }
}
