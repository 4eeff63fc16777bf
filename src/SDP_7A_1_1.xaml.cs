/*
 * Drives a device test panel over a serial port from a WPF child window. When the window loads, a
 * background thread looks for the port, reusing the port saved in a small config file when it can.
 * Once a port is found, the function buttons are enabled. Each button handler calls one operation
 * on the shared device wrapper, writes the outcome to a log and the message label, and adds it to
 * the counters in TestResult. A circle-test control repeats the selected buttons at an interval
 * and shows the counters when it stops. A window-procedure hook, added on load and removed on
 * close, closes the port when the device in use is unplugged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DaldaRelPrinter.SDP_7A_1_1;
using DaldaRelPrinter;
using DaldaRelPrinter.Interface;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using DaldaRelPrinter.Common;
using System.Threading;
using System.ComponentModel;
using Xceed.Wpf.Toolkit;
using MessageBox = System.Windows.MessageBox;

namespace testInterface
{
    /// <summary>
    /// SDP_7A_1_1.xaml 的交互逻辑
    /// </summary>
    public partial class SDP_7A_1_1 : ChildWindow
    {
        /// <summary>
        /// Win32 import; the constructor uses it to record the handle of whichever window is in the
        /// foreground at that moment into childHwnd.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Device wrapper shared by every handler. It is null until Init or OpenCOM assigns it on a
        /// background thread, and WndProc and the Closing handler test for null before using it.
        /// </summary>
        private SDP_7A_1_1Class thePrinter;

        #region 消息循环处理
        /// <summary>
        /// Windows message for hardware changes; WndProc reacts to it only when wParam reports a
        /// completed removal.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219;   // device change event 
        public const int DBT_DEVICEARRIVAL = 0x8000;  // 已添加到系统中的设备，根据硬件的明确管理，设备现在是全功能
        /// <summary>
        /// The wParam value for a device that has been fully removed; this is the only
        /// device-change event WndProc acts on.
        /// </summary>
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;
        /// <summary>
        /// Device type stored in the broadcast header for ports, so removals of any other device
        /// type are ignored.
        /// </summary>
        public const uint DBT_DEVTYP_PORT = 0x00000003;
        /// <summary>
        /// Managed copy of the header that lParam points to. It is read with Marshal.PtrToStructure
        /// only to get dbch_devicetype.
        /// </summary>
        struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        /// <summary>
        /// Fixed leading part of the port broadcast. Its marshalled size is three uints, 12 bytes,
        /// which is the offset at which the NUL-terminated UTF-16 port name begins. For example,
        /// lParam + 12 is read as "COM3".
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
            /**
             * dbcp_name为以‘\0’结束的字符串用于指示串口的名字，
             * 如果要使用，那还必须类似VARIANT的结构那样使用。
             */
        }
        /// <summary>
        /// Static, so it is shared by every instance of this window. It is set from the barcode box
        /// and becomes part of the log file name.
        /// </summary>
        private static string strBarCode=string.Empty;
        /// <summary>
        /// Message number checked in WndProc; receiving it lets the next close skip the
        /// confirmation prompt.
        /// </summary>
        private static int WM_CLOSE_CHILD = 0xAA;
        /// <summary>
        /// Target of every log.WriteLog call. The barcode handler replaces it with a name that
        /// contains the barcode, and AfterInitProcess replaces it for version 1.0 devices.
        /// </summary>
        private string logFileName="SDP_7A_1_1检测日志.log";        
        /// <summary>
        /// File next to the executable that holds the last port used. Init and OpenCOM read it,
        /// AfterInitProcess writes it, and both catch blocks delete it through DeleteComRecordFile.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_7A_1_1_UsingCOM.config";
        /// <summary>
        /// Base caption; AfterInitProcess appends either the port in use or a not-found note.
        /// </summary>
        private string title = "SDP_7A_1_1 测试工具 V1.0";

        /// <summary>
        /// Hook added in Window_Loaded. It never sets handled, so every message still reaches WPF.
        /// It acts only when the port being removed is the one the wrapper is using. If the port is
        /// open, it stops a running circle test, closes the port and puts the controls back into
        /// the same state as a manual close. Any exception is reported in the message label instead
        /// of escaping into the message loop.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                // Clearing the flag makes SDP_7A_1_1_Closing skip its Yes/No prompt on the next
                // close.
                if (msg == WM_CLOSE_CHILD)
                {
                    closeSelf = false;
                }

                if (msg == WM_DEVICE_CHANGE)
                {
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                    {
                        // Only the header is read at first; the port name is read only after the
                        // device type confirms that a port broadcast follows.
                        DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        if (hdr.dbch_devicetype == DBT_DEVTYP_PORT)
                        {
                            // A removal that arrives before Init or OpenCOM has created the
                            // wrapper is ignored.
                            if (thePrinter == null)
                            {
                                return IntPtr.Zero;
                            }

                            //将lParam+DEV_BROADCAST_PORT_Fixed 就能得到设备名  
                            string portName = Marshal.PtrToStringUni((IntPtr)(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                            // Removing a different port does nothing. For example, with the
                            // wrapper on COM3, unplugging COM5 returns here.
                            if (portName != thePrinter.UsingCOM)
                            {
                                return IntPtr.Zero;
                            }

                            // IsFindCOM distinguishes an open port, which is closed and reset in
                            // the UI, from one that is already closed, which only gets a message.
                            if (thePrinter.IsFindCOM)
                            {
                                // The circle test is stopped before CloseCOM. The stop handler
                                // then waits on its own thread for the loop to finish before it
                                // logs the counters.
                                if (ctucSDP_7A_1_1.isCircleTesting)
                                {
                                    this.CtucSDP_7A_1_1_StopCircleTestEvent(null, null);
                                }

                                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg,
                                             "串口设备被拔出，自动关闭串口！");
                                // These steps match the close branch of
                                // ucbcocSDP_7A_1_1_SwitchComEvent, so a later click on the switch
                                // button opens the port again.
                                thePrinter.CloseCOM();
                                ucbcocSDP_7A_1_1.btnSwitchCOM.Content = "打开串口";
                                Common.switch_button_state(gbFunc, false);
                                ucbcocSDP_7A_1_1.btnSwitchCOM.IsEnabled = true;
                                this.Caption = title;
                            }
                            else
                            {
                                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg,
                                             "串口设备被拔出！");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions stop here; the hook still returns IntPtr.Zero below.
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg,
                             "WndProc处理函数异常：" + ex.Message);
            }
            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// Public fields captured in the constructor: the foreground window handle and the window's
        /// initial size.
        /// </summary>
        public IntPtr childHwnd;
        public double childWidth;
        public double childHeight;

        /// <summary>
        /// Builds the window with the whole grid disabled and a searching caption, then subscribes
        /// to the events of the circle-test control and the barcode/port control. The port search
        /// itself starts in Window_Loaded, which also adds the message hook.
        /// </summary>
        public SDP_7A_1_1()
        {
            InitializeComponent();
            this.Closing += new EventHandler<CancelEventArgs>(SDP_7A_1_1_Closing);
            this.Caption = "自动寻找串口中...";
            Common.switch_button_state(gridSDP_7A_1_1, false);
            childHwnd = GetForegroundWindow();
            this.childWidth = this.Width;
            this.childHeight = this.Height;
            ctucSDP_7A_1_1.StartCircleTestEvent += new CircleTestUsrCtl.StartCircleTestDele(CtucSDP_7A_1_1_StartCircleTestEvent);
            ctucSDP_7A_1_1.StopCircleTestEvent += new CircleTestUsrCtl.StopCircleTestDele(CtucSDP_7A_1_1_StopCircleTestEvent);
            ctucSDP_7A_1_1.DoRealWorkEvent += new CircleTestUsrCtl.DoRealWorkDele(CtucSDP_7A_1_1_DoRealWorkEvent);
            ctucSDP_7A_1_1.SelectAllEvent += new CircleTestUsrCtl.SelectAllDele(CtucSDP_7A_1_1_SelectAllEvent);
            ctucSDP_7A_1_1.UnSelectAllEvent += new CircleTestUsrCtl.UnSelectAllDele(CtucSDP_7A_1_1_UnSelectAllEvent);
            ucbcocSDP_7A_1_1.InputBarCodeEvent += new UsrCtlBarCodeOpenCom.InputBarCodeDele(ucbcocSDP_7A_1_1_InputBarCodeEvent);
            ucbcocSDP_7A_1_1.SwitchComEvent += new UsrCtlBarCodeOpenCom.SwitchComDele(ucbcocSDP_7A_1_1_SwitchComEvent);
        }

        /// <summary>
        /// The button caption decides the direction: text starting with "打开" opens the port and
        /// anything else closes it. Opening runs on a background thread with the button disabled.
        /// AfterInitProcess, or the catch block in OpenCOM, re-enables the button and sets its
        /// caption.
        /// </summary>
        private void ucbcocSDP_7A_1_1_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            if (ucbcocSDP_7A_1_1.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                ucbcocSDP_7A_1_1.btnSwitchCOM.IsEnabled = false;
                ucbcocSDP_7A_1_1.btnSwitchCOM.Content = "正在打开串口";
                Common.switch_button_state(gbFunc, false);
                // A background thread keeps the UI responsive during the port search and does not
                // keep the process alive after the window closes.
                System.Threading.Thread ts = new System.Threading.Thread(new System.Threading.ThreadStart(OpenCOM));
                ts.IsBackground = true;
                ts.Start();
            }
            else
            {
                thePrinter.CloseCOM();
                ucbcocSDP_7A_1_1.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(gridFunc, false);
                ucbcocSDP_7A_1_1.btnSwitchCOM.IsEnabled = true;
                this.Caption = title;
            }
        }

        /// <summary>
        /// 输入条码按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ucbcocSDP_7A_1_1_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            // The text is trimmed first, so input made only of spaces counts as empty and disables
            // the function grid.
            strBarCode = ucbcocSDP_7A_1_1.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                Common.switch_button_state(gridFunc, false);
                return;
            }
            // Function buttons become usable only after a barcode is entered. The barcode then
            // goes into the log name: for barcode "A123" on a 1.1 device, the log is
            // "SDP_7A_1_1_条码A123检测日志.log".
            Common.switch_button_state(listAllBtns, true);
            // If the barcode is entered before the wrapper exists, the 1_1 log name is used.
            if (thePrinter != null && thePrinter.IsVerson_1_0)
            {
                logFileName = "SDP_7A_1_0_条码" + strBarCode + "检测日志.log";
            }
            else
            {
                logFileName = "SDP_7A_1_1_条码" + strBarCode + "检测日志.log";
            }
        }

        /// <summary>
        /// Clears the selection by asking the helper to switch every button in listAllBtns off in
        /// listSelect.
        /// </summary>
        private void CtucSDP_7A_1_1_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        /// <summary>
        /// Selects every button in listAllBtns for the circle test through the same helper.
        /// </summary>
        private void CtucSDP_7A_1_1_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }
        /// <summary>
        /// Buttons chosen for the circle test. It is filled through SwitchAllBtnStatus and
        /// SwitchBtn, and the start handler refuses to run while it is empty.
        /// </summary>
        List<Button> listSelect = new List<Button>();

        /// <summary>
        /// 需要反射出的测试信息结果
        /// </summary>
        private TestResult testRslt = new TestResult();

        /// <summary>
        /// Passed as the target object to AutoTestCommon.TestInterface on every circle-test round.
        /// </summary>
        public SDP_7A_1_1 instance = null;

        /// <summary>
        /// 执行循环测试的业务
        /// </summary>
        private void CtucSDP_7A_1_1_DoRealWorkEvent()
        {
            // Called by the circle-test control for each round. It hands over the selected buttons
            // and the interval in milliseconds.
            AutoTestCommon.TestInterface<SDP_7A_1_1>(listSelect, instance, interval);
        }

        /// <summary>
        /// Flags the control to stop and then waits on a background thread, polling isRunning every
        /// millisecond so the UI thread stays free while the last round ends. Only after that does
        /// it switch to the UI thread to copy the round counts, format and log the counters,
        /// re-enable the buttons and show the result. Dispatcher.Invoke blocks the waiting thread
        /// until the UI work is done.
        /// </summary>
        private void CtucSDP_7A_1_1_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            ctucSDP_7A_1_1.isStop = true;
            ctucSDP_7A_1_1.StopCircleTest();
            Thread stopthread = new Thread(new ThreadStart(delegate()
            {
                while (ctucSDP_7A_1_1.isRunning)
                {
                    Thread.Sleep(1);
                }

                this.Dispatcher.Invoke(new Action(delegate()
                {
                    testRslt.testCount = ctucSDP_7A_1_1.testCount;
                    testRslt.realTestCount = ctucSDP_7A_1_1.realTestCount;
                    // The counters are turned into text through reflection over TestResult, so a
                    // new property shows up here with no change to this code.
                    string strTestRslt = ctucSDP_7A_1_1.PrintTestResult(ReflectCommon.GetClassProperties<TestResult>(testRslt));
                    log.WriteLog(logFileName, strTestRslt);
                    SetBtnEnable(true);
                    // A port closed meanwhile (device unplugged) keeps the function buttons disabled.
                    Common.switch_button_state(gbFunc, thePrinter.IsFindCOM);
                    MessageBox.Show(strTestRslt);
                }), null);
            }));
            stopthread.IsBackground = true;
            stopthread.Start();
        }

        /// <summary>
        /// Refuses to start when no port is open or nothing is selected. Otherwise it sets the
        /// interval, starts fresh counters and locks the controls before the loop starts.
        /// </summary>
        private void CtucSDP_7A_1_1_StartCircleTestEvent(object sender, RoutedEventArgs e)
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

            // The combo box holds seconds: an item "3" gives interval 3 × 1000 = 3000 ms.
            // int.Parse throws if the item is not a number.
            interval = int.Parse(ctucSDP_7A_1_1.cbboxTestInterval.SelectedItem.ToString());
            interval = interval * 1000;
            // New counters, so the totals shown when the test stops cover only this run plus any
            // clicks made during it.
            testRslt = new TestResult();
            SetBtnEnable(false);
            ctucSDP_7A_1_1.StartCircleTest();
        }

        /// <summary>
        /// 设置控件是否允许使用
        /// </summary>
        /// <param name="state"></param>
        private void SetBtnEnable(bool state)
        {
            DaldaRelPrinter.Common.Common.switch_button_state(listAllBtns, state);

            ctucSDP_7A_1_1.btnStopTest.IsEnabled = !state;
            ucbcocSDP_7A_1_1.btnStartWork.IsEnabled = state;
            ucbcocSDP_7A_1_1.btnSwitchCOM.IsEnabled = state;
        }

        /// <summary>
        /// While true, closing asks for confirmation; WndProc sets it false when it receives
        /// WM_CLOSE_CHILD, and nothing here sets it back.
        /// </summary>
        private bool closeSelf = true;
        /// <summary>
        /// Answering No cancels the close and leaves the port and hook untouched. Otherwise, and
        /// always when closeSelf is false, it releases the port and removes the hook.
        /// </summary>
        private void SDP_7A_1_1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (closeSelf)
            {
                MessageBoxResult dr = MessageBox.Show("确定要关闭SDP_7A_1_1测试工具?", "提示",
                          MessageBoxButton.YesNo);
                if (dr == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    Common.FlushMemory();
                }
            }
            // The port is released, so a panel opened after this one can open it again.
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            // A new delegate for the same method on the same instance compares equal, so this
            // removes the hook added in Window_Loaded.
            source.RemoveHook(new HwndSourceHook(this.WndProc));
        }

        /// <summary>
        /// Runs the caption change through the Dispatcher, so both background threads and UI-thread
        /// code can call it; on the UI thread the Invoke runs at once.
        /// </summary>
        private void UpdateWindowTitle(string msg)
        {
            this.Dispatcher.Invoke(new Action(delegate
            {
                this.Caption = msg;
            }), null);
        }

        #region 取得的发卡机信息

        private bool isStop = false;

        /// <summary>
        /// Circle-test interval in milliseconds; it stays 5000 until the start handler reads the
        /// combo box.
        /// </summary>
        private int interval = 5000;

        /// <summary>
        /// Null until Init builds it. For version 1.0 devices Init narrows it to five buttons, and
        /// it is the set that select-all, SetBtnEnable and the barcode handler act on.
        /// </summary>
        List<Button> listAllBtns = null;

        #endregion

        /// <summary>
        /// 查找串口并打开
        /// </summary>
        private void Init()
        {
            try
            {
                this.listAllBtns = new List<Button> { btnSwitch7280_1Light, btnSwitch7280_2Light
                ,btnSwitchHealthyPatientIDCardLight,btnSwitchSocialSecurityCardLight,btnSwitchUnionPayCardLight
                ,btnSwitchCardSenderLight,btnSwitchReceiptExportLight,btnSwitchMoneyEntryLight
                ,btnSwitchIDCardLight,btnSwitchLGPLight,btnSwitchPwdKeyBoardLight
                ,btnSwitchMoneyEntryCameraLight,btnSwitchAlarm,btnIsAlarmIng
                ,btnGet7280WastedInkStatus,btnPaper7280,btnIsSomeStandFront
                ,btnResetSystem};
                if (AutoTestCommon.GetCheckBoxValue(ctucSDP_7A_1_1.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }

                // The port saved by a previous AfterInitProcess is tried first.
                string strLastCom = Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(strLastCom))
                {
                    thePrinter = new SDP_7A_1_1Class(strLastCom);
                    // The remembered port failed, so a wrapper is built again with the
                    // parameterless constructor.
                    if (!thePrinter.IsFindCOM)
                    {
                        thePrinter = null;
                        thePrinter = new SDP_7A_1_1Class();
                    }
                }
                else
                {
                    thePrinter = new SDP_7A_1_1Class();
                }

                #region 因SDP_7A_1_0没有健康就诊卡网关支付,发卡机，导光条，入钞口摄像头，密码键盘照明灯，身份证阅读器灯,整理这七个
                // On a 1.0 device only the two 7280 lights, paper box, person-in-front and reset
                // buttons stay in the list, so select-all and enabling skip the rest.
                if (thePrinter != null && thePrinter.IsVerson_1_0)
                {
                    this.listAllBtns = new List<Button> { btnSwitch7280_1Light, btnSwitch7280_2Light
                    , btnPaper7280, btnIsSomeStandFront ,btnResetSystem};
                }
                #endregion
                // With firstInit true, the function grid stays disabled until a barcode is
                // entered.
                AfterInitProcess(true);

            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(new Action(delegate()
                {
                    this.UpdateWindowTitle(title + "（串口：未找到）");
                    //获取不到打印信息，将页面的按钮全部设置为不可用
                    Common.switch_button_state(gridSDP_7A_1_1, false);
                    ucbcocSDP_7A_1_1.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7A_1_1.btnSwitchCOM.Content = "打开串口";
                }), null);
                MessageBox.Show("初始化异常：" + ex.Message);
                // The port record file is deleted after a failure.
                Common.DeleteComRecordFile(LastComPath, ex.Message);
            }
        }

        /// <summary>
        /// These three delegates match the no-argument bool methods below. Each callback casts
        /// AsyncState back to its delegate type, so BeginInvoke must pass the delegate itself as
        /// the state object.
        /// </summary>
        public delegate bool AsyncdelegateLight();
        public delegate bool AsyncdelegatePaper();
        public delegate bool AsyncdelegateResetSystem();

        /// <summary>
        /// Reports completion in the label and then calls EndInvoke, which finishes the
        /// asynchronous call and rethrows any exception the call raised.
        /// </summary>
        private void CallbackMethodLight(IAsyncResult ar)
        {
            AsyncdelegateLight deleLight = (AsyncdelegateLight)ar.AsyncState;
            Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, "灯异步调用完了");

            deleLight.EndInvoke(ar);
        }
        /// <summary>
        /// Toggles the 7280(1) light through LightOperate with number "1" on a 1.0 device and "7"
        /// otherwise, then returns true whatever the outcome.
        /// </summary>
        private bool testLight()
        {
            if (thePrinter.IsVerson_1_0)
            {
                LightOperate(btnSwitch7280_1Light, "1");
            }
            else
            {
                LightOperate(btnSwitch7280_1Light, "7");
            }
            return true;
        }

        /// <summary>
        /// Wrapper with the delegate's signature; it returns true even when the handler caught an
        /// exception.
        /// </summary>
        private bool testPaper()
        {
            btnPaper7280_Click(null, null);
            return true;
        }
        /// <summary>
        /// Expects the AsyncdelegatePaper as AsyncState.
        /// </summary>
        private void CallbackMethodPaper(IAsyncResult ar)
        {
            AsyncdelegatePaper delePaper = (AsyncdelegatePaper)ar.AsyncState;
            Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, "纸张异步调用完了");

            delePaper.EndInvoke(ar);
        }

        /// <summary>
        /// Wrapper with the delegate's signature; it returns true even when the reset handler
        /// caught an exception.
        /// </summary>
        private bool testResetSystem()
        {
            btnResetSystem_Click(null, null);
            return true;
        }
        private void CallbackMethodResetSystem(IAsyncResult ar)
        {
            // Same pattern as the light callback: the state must be the AsyncdelegateResetSystem,
            // and EndInvoke rethrows any exception from the call.
            AsyncdelegateResetSystem deleResetSystem = (AsyncdelegateResetSystem)ar.AsyncState;
            Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, "重置系统异步调用完了");

            deleResetSystem.EndInvoke(ar);
        }

        /// <summary>
        /// The loop runs for i = 0 to 300 inclusive, which is 301 passes. Each pass starts three
        /// background threads that call the light, paper and reset handlers at the same time, off
        /// the UI thread.
        /// </summary>
        private void test()
        {
            int loopCount = 300;
            for (int i = 0; i <= loopCount; i++)
            {
                Thread lightThread = new Thread(new ThreadStart(delegate()
                {
                    if (thePrinter.IsVerson_1_0)
                    {
                        LightOperate(btnSwitch7280_1Light, "1");
                    }
                    else
                    {
                        LightOperate(btnSwitch7280_1Light, "7");
                    }
                }));
                lightThread.IsBackground = true;

                Thread paperThread = new Thread(new ThreadStart(delegate()
                {
                    btnPaper7280_Click(null, null);
                }));
                paperThread.IsBackground = true;

                Thread resetThread = new Thread(new ThreadStart(delegate()
                {
                    btnResetSystem_Click(null, null);
                }));
                resetThread.IsBackground = true;

                lightThread.Start();
                paperThread.Start();
                resetThread.Start();
            }
        }
        

        /// <summary>
        /// 窗口加载时的初始化工作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The port search runs off the UI thread. The hook is added here because the window's
            // HwndSource exists once it is loaded.
            System.Threading.Thread ts = new System.Threading.Thread(new System.Threading.ThreadStart(Init));
            ts.IsBackground = true;
            ts.Start();
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(this.WndProc));
        }

        /// <summary>
        /// 获取纸盒信息 7280
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPaper7280_Click(object sender, RoutedEventArgs e)
        {
            string strBtnText = "";
            string strReturn;
            List<PaperBoxInfo> listPaperBoxInfo;
            try
            {
                // When SwitchBtn returns true, the handler leaves before touching the device or
                // the counters.
                if (ctucSDP_7A_1_1.SwitchBtn(listSelect, btnPaper7280))
                {
                    return;
                }

                strBtnText = Common.GetBtnText(btnPaper7280);
                // Cuts the caption at the first "√": "纸盒信息√" becomes "纸盒信息".
                if (strBtnText.EndsWith("√"))
                {
                    strBtnText = strBtnText.Substring(0, strBtnText.IndexOf('√'));
                }
                strReturn = strBtnText + "测试：\r\n";
                testRslt.paper7280Count++;
                listPaperBoxInfo = thePrinter.GetPaperInfo();
                // A null list would throw here and be counted as a failure by the catch block.
                foreach (PaperBoxInfo paper in listPaperBoxInfo)
                {
                    strReturn += string.Format("纸盒{0}:{1}\r\n", paper.BoxNumber, paper.HasPaper ? "有纸" : "无纸");
                }
                log.WriteLog(logFileName, strReturn);
                testRslt.paper7280SuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, strReturn);

                ctucSDP_7A_1_1.JudgeCirTestingBtnStatus(listSelect, btnPaper7280);
            }
            catch (Exception ex)
            {
                testRslt.paper7280FailCount++;
                log.WriteLog(logFileName, "获取纸盒7280异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, strBtnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 机前站人 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIsSomeStandFront_Click(object sender, RoutedEventArgs e)
        {
            string strName=string.Empty;
            try
            {
                strName = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnIsSomeStandFront), "√");
                if (ctucSDP_7A_1_1.SwitchBtn(listSelect, btnIsSomeStandFront))
                {
                    return;
                }

                string str = 
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnIsSomeStandFront,
                thePrinter.IsSomeoneStandFront().TheBool, logFileName, "有人", "无人");

                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, str);

                ctucSDP_7A_1_1.JudgeCirTestingBtnStatus(listSelect, btnIsSomeStandFront);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnIsSomeStandFront, false, logFileName, "", "异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, strName + "操作异常：" + ex.Message);
            }

        }

        /// <summary>
        /// 系统复位
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnResetSystem_Click(object sender, RoutedEventArgs e)
        {
            string strName = string.Empty;
            try
            {
                strName = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnResetSystem), "√");
                if (ctucSDP_7A_1_1.SwitchBtn(listSelect, btnResetSystem))
                {
                    return;
                }

                string str =
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetSystem,
                thePrinter.ResetPaper().TheBool, logFileName, "成功", "失败");

                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, str);

                ctucSDP_7A_1_1.JudgeCirTestingBtnStatus(listSelect, btnResetSystem);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetSystem, false, logFileName, "", "异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, strName + "操作异常：" + ex.Message);
            }

        }
        /// <summary>
        /// 根据按钮名判断如何操作灯
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="lightNumber"></param>
        private void TurnOnOffLight(Button btn, string lightNumber)
        {
            string btnText = string.Empty;
            string strMsg = string.Empty;

            btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btn), "√");

            if (btnText.StartsWith("开"))
            {
                strMsg = AutoTestCommon.CalculTestCount<TestResult>(testRslt,
                btn, thePrinter.TurnOnLight(lightNumber).IsLight, logFileName, "成功", "失败");
                // Substring(1) keeps everything after the first character, so only the on/off
                // prefix changes.
                Common.SetBtnText(btn, "关" + btnText.Substring(1));
            }
            else
            {
                strMsg = AutoTestCommon.CalculTestCount<TestResult>(testRslt,
                btn, thePrinter.TurnOffLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "开" + btnText.Substring(1));
            }
            Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, strMsg);
        }
        /// <summary>
        /// 测试7280(1)灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitch7280_1Light_Click(object sender, RoutedEventArgs e)
        {
            // Both 7280 light buttons share LightOperate, each with its own fixed light number.
            LightOperate(btnSwitch7280_1Light, "7");
        }

        /// <summary>
        /// 测试7280(2)灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitch7280_2Light_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitch7280_2Light, "8");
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
                btnText = Common.RemoveLastChar(Common.GetBtnText(btn), "√");
                if (ctucSDP_7A_1_1.SwitchBtn(listSelect, btn))
                {
                    return;
                }
                TurnOnOffLight(btn, lightNumber);
                ctucSDP_7A_1_1.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn, false, logFileName, "", "异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 显示测试结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            string str = string.Empty;
            foreach (string item in ReflectCommon.GetClassProperties<TestResult>(testRslt))
            {
                str = str + item + "\r\n";
            }
            MessageBox.Show(str);
        }
        
        /// <summary>
        /// Called from the background threads of Init and OpenCOM. It switches the title, log name
        /// and config path for 1.0 devices first, so everything below uses them. UI changes go
        /// through the Dispatcher, and the port name is written to the config file in both
        /// branches.
        /// </summary>
        public void AfterInitProcess(bool firstInit)
        {
            #region 因SDP_7A_1_0没有健康就诊卡网关支付,发卡机，导光条，入钞口摄像头，密码键盘照明灯，身份证阅读器灯,整理这七个
            if (thePrinter.IsVerson_1_0)
            {
                this.title = "SDP_7A_1_0 测试工具 V1.0";
                logFileName = "SDP_7A_1_0检测log.txt";
                LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_7A_1_0_UsingCOM.config";
            }
            #endregion

            if (thePrinter.IsFindCOM)
            {
                this.Dispatcher.Invoke(new Action(delegate()
                {
                    this.UpdateWindowTitle(title + "（串口：" + 
                        thePrinter.UsingCOM + "）");
                    //获取到打印信息，将页面的按钮全部设置为可用
                    if (firstInit)
                    {
                        Common.switch_button_state(gridFunc, false);
                    }
                    else
                    {
                        Common.switch_button_state(listAllBtns, true);
                    }
                    ctucSDP_7A_1_1.btnStopTest.IsEnabled = false;
                    ucbcocSDP_7A_1_1.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7A_1_1.btnSwitchCOM.Content = "关闭串口";
                    ucbcocSDP_7A_1_1.btnStartWork.IsEnabled = true;
                }), null);
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate()
                {
                    this.UpdateWindowTitle(title + "（串口：未找到）");
                    //获取不到打印信息，将页面的按钮全部设置为不可用
                    Common.switch_button_state(gridFunc, false);
                    ucbcocSDP_7A_1_1.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7A_1_1.btnSwitchCOM.Content = "打开串口";
                }), null);
                // Shows the wrapper's own message explaining why no port was found.
                MessageBox.Show(thePrinter.Msg);
            }

            // Whatever UsingCOM holds is saved, even when no port was found, and the next Init or
            // OpenCOM tries it first.
            System.IO.File.WriteAllText(LastComPath, thePrinter.UsingCOM);
        }
        /// <summary>
        /// 打开串口
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                string strLastCom = Common.GetLastCom(LastComPath);
                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(strLastCom))
                    {
                        thePrinter = new SDP_7A_1_1Class(strLastCom);
                    }
                    else
                    {
                    thePrinter = new SDP_7A_1_1Class();
                    }
                    AfterInitProcess(false);
                }
                else
                {
                    thePrinter.FindCOM(strLastCom);
                    AfterInitProcess(false);
                }
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(new Action(delegate()
                {
                    ucbcocSDP_7A_1_1.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7A_1_1.btnSwitchCOM.Content = "打开串口";
                }), null);
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                log.WriteLog(logFileName, "查找串口出错：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 测试健康就诊卡/网关支付灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchHealthyPatientIDCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchHealthyPatientIDCardLight, "3");
        }

        /// <summary>
        /// 测试社保卡网关支付灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchSocialSecurityCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchSocialSecurityCardLight, "6");
        }

        /// <summary>
        /// 测试银联网关支付灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchUnionPayCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchUnionPayCardLight, "9");
            
        }

        /// <summary>
        /// 测试发卡机灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchCardSenderLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchCardSenderLight, "2");
        }

        /// <summary>
        /// 测试凭条口灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchReceiptExportLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchReceiptExportLight, "4");
        }

        /// <summary>
        /// 测试入钞口灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchMoneyEntryLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchMoneyEntryLight, "5");
        }

        /// <summary>
        /// 测试身份证阅读器指示灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchIDCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchIDCardLight, "1");
        }

        /// <summary>
        /// 导光条灯测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchLGPLight_Click(object sender, RoutedEventArgs e)
        {
            string btnText = "";
            string strResult = "";

            try
            {
                btnText = Common.RemoveLastChar(Common.GetBtnText(btnSwitchLGPLight), "√");
                if (ctucSDP_7A_1_1.SwitchBtn(listSelect, btnSwitchLGPLight))
                {
                    return;
                }

                if (btnText.StartsWith("开"))
                {
                    strResult = AutoTestCommon.CalculTestCount<TestResult>(testRslt,
                    btnSwitchLGPLight, thePrinter.SwitchLight("").TheBool, logFileName, "成功", "失败");
                    Common.SetBtnText(btnSwitchLGPLight, "关" + btnText.Substring(1));
                }
                else
                {
                    strResult = AutoTestCommon.CalculTestCount<TestResult>(testRslt,
                    btnSwitchLGPLight, thePrinter.SwitchLight("").TheBool, logFileName, "成功", "失败");
                    Common.SetBtnText(btnSwitchLGPLight, "开" + btnText.Substring(1));
                }
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, strResult);

                ctucSDP_7A_1_1.JudgeCirTestingBtnStatus(listSelect, btnSwitchLGPLight);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnSwitchLGPLight, false, logFileName, "", "异常：" + ex.Message);
                MessageBox.Show(btnText + "操作异常：" + ex.Message);
            }

        }

        /// <summary>
        /// 测试密码键盘照明灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchPwdKeyBoardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchPwdKeyBoardLight, "11");
        }

        /// <summary>
        /// 测试入钞口摄像头照明灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchMoneyEntryCameraLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchMoneyEntryCameraLight, "10");
        }

        /// <summary>
        /// 测试震动报警器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchAlarm_Click(object sender, RoutedEventArgs e)
        {
            string btnText = "";
            string strResult = "";

            try
            {
                btnText = Common.RemoveLastChar(Common.GetBtnText(btnSwitchAlarm),"√");
                if (ctucSDP_7A_1_1.SwitchBtn(listSelect, btnSwitchAlarm))
                {
                    return;
                }

                if (btnText.StartsWith("开"))
                {
                    strResult = AutoTestCommon.CalculTestCount<TestResult>(testRslt,
                    btnSwitchAlarm, thePrinter.OpenAlarm().TheBool, logFileName, "成功", "失败");
                    Common.SetBtnText(btnSwitchAlarm, "关" + btnText.Substring(1));
                }
                else
                {
                    strResult = AutoTestCommon.CalculTestCount<TestResult>(testRslt,
                    btnSwitchAlarm, thePrinter.CloseAlarm().TheBool, logFileName, "成功", "失败");
                    Common.SetBtnText(btnSwitchAlarm, "开" + btnText.Substring(1));
                }
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, strResult);

                ctucSDP_7A_1_1.JudgeCirTestingBtnStatus(listSelect, btnSwitchAlarm);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnSwitchAlarm, false, logFileName, "", "异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 获取震动报警器状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnIsAlarmIng_Click(object sender, RoutedEventArgs e)
        {
            string btnText = "";
            string strResult = "";

            try
            {
                btnText = Common.RemoveLastChar(Common.GetBtnText(btnIsAlarmIng), "√");
                if (ctucSDP_7A_1_1.SwitchBtn(listSelect, btnIsAlarmIng))
                {
                    return;
                }

                strResult = AutoTestCommon.CalculTestCount<TestResult>(testRslt,
                    btnIsAlarmIng, thePrinter.IsAlarmIng().TheBool, logFileName, "报警", "无");
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, strResult);

                ctucSDP_7A_1_1.JudgeCirTestingBtnStatus(listSelect, btnIsAlarmIng);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnIsAlarmIng, false, logFileName, "", "异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 废墨查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGet7280WastedInkStatus_Click(object sender, RoutedEventArgs e)
        {
            string btnText = "";
            string strResult = "";

            try
            {
                btnText = Common.RemoveLastChar(Common.GetBtnText(btnGet7280WastedInkStatus),"√") ;
                if (ctucSDP_7A_1_1.SwitchBtn(listSelect, btnGet7280WastedInkStatus))
                {
                    return;
                }

                strResult = AutoTestCommon.CalculTestCount<TestResult>(testRslt,
                btnGet7280WastedInkStatus, thePrinter.IsWasteInkFull().TheBool, logFileName, "满", "未满");
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, strResult);

                ctucSDP_7A_1_1.JudgeCirTestingBtnStatus(listSelect, btnGet7280WastedInkStatus);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnGet7280WastedInkStatus, false, logFileName, "", "异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_7A_1_1.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Counters for one test session. Each device has a total, success and failure triple, and
        /// the Description texts are what ReflectCommon returns for display. Each property name
        /// repeats a button's name without the "btn" prefix, apart from the first letter's case in
        /// a few.
        /// </summary>
        public class TestResult
        {
            
            #region  记录测试轮数
            /// <summary>
            /// 要测试的次数
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            /// <summary>
            /// 实际测试的次数
            /// </summary>
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }
            #endregion

            /// <summary>
            /// 测试7280灯
            /// </summary>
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
            /// <summary>
            /// 测试健康就诊卡灯
            /// </summary>
            [Description("健康就诊卡灯测试次数")]
            public int SwitchHealthyPatientIDCardLightCount { get; set; }
            [Description("健康就诊卡灯测试成功次数")]
            public int SwitchHealthyPatientIDCardLightSuccessCount { get; set; }
            [Description("健康就诊卡灯测试失败次数")]
            public int SwitchHealthyPatientIDCardLightFailCount { get; set; }
            /// <summary>
            /// 测试社保卡灯
            /// </summary>
            [Description("社保卡灯测试次数")]
            public int SwitchSocialSecurityCardLightCount { get; set; }
            [Description("社保卡灯测试成功次数")]
            public int SwitchSocialSecurityCardLightSuccessCount { get; set; }
            [Description("社保卡灯测试失败次数")]
            public int SwitchSocialSecurityCardLightFailCount { get; set; }
            /// <summary>
            /// 测试银联卡灯
            /// </summary>
            [Description("银联卡灯测试次数")]
            public int SwitchUnionPayCardLightCount { get; set; }
            [Description("银联卡灯测试成功次数")]
            public int SwitchUnionPayCardLightSuccessCount { get; set; }
            [Description("银联卡灯测试失败次数")]
            public int SwitchUnionPayCardLightFailCount { get; set; }
            /// <summary>
            /// 发卡机灯
            /// </summary>
            [Description("发卡机灯测试次数")]
            public int SwitchCardSenderLightCount { get; set; }
            [Description("发卡机灯测试成功次数")]
            public int SwitchCardSenderLightSuccessCount { get; set; }
            [Description("发卡机灯测试失败次数")]
            public int SwitchCardSenderLightFailCount { get; set; }
            /// <summary>
            ///  测试凭条口灯
            /// </summary>
            [Description("凭条口灯测试次数")]
            public int SwitchReceiptExportLightCount { get; set; }
            [Description("凭条口灯测试成功次数")]
            public int SwitchReceiptExportLightSuccessCount { get; set; }
            [Description("凭条口灯测试失败次数")]
            public int SwitchReceiptExportLightFailCount { get; set; }
            /// <summary>
            /// 测试入钞口灯
            /// </summary>
            [Description("入钞口灯测试次数")]
            public int SwitchMoneyEntryLightCount { get; set; }
            [Description("入钞口灯测试成功次数")]
            public int SwitchMoneyEntryLightSuccessCount { get; set; }
            [Description("入钞口灯测试失败次数")]
            public int SwitchMoneyEntryLightFailCount { get; set; }
            /// <summary>
            ///  测试身份证阅读器指示灯
            /// </summary>
            [Description("身份证灯测试次数")]
            public int SwitchIDCardLightCount { get; set; }
            [Description("身份证灯测试成功次数")]
            public int SwitchIDCardLightSuccessCount { get; set; }
            [Description("身份证灯测试失败次数")]
            public int SwitchIDCardLightFailCount { get; set; }
            /// <summary>
            ///  测试导光条灯
            /// </summary>
            [Description("导光条灯测试次数")]
            public int SwitchLGPLightCount { get; set; }
            [Description("导光条灯测试成功次数")]
            public int SwitchLGPLightSuccessCount { get; set; }
            [Description("导光条灯测试失败次数")]
            public int SwitchLGPLightFailCount { get; set; }
            /// <summary>
            /// 测试密码键盘照明灯
            /// </summary>
            [Description("密码键盘照明灯测试次数")]
            public int SwitchPwdKeyBoardLightCount { get; set; }
            [Description("密码键盘照明灯测试成功次数")]
            public int SwitchPwdKeyBoardLightSuccessCount { get; set; }
            [Description("密码键盘照明灯测试失败次数")]
            public int SwitchPwdKeyBoardLightFailCount { get; set; }
            /// <summary>
            /// 测试入钞口照明灯
            /// </summary>
            [Description("入钞口照明灯测试次数")]
            public int SwitchMoneyEntryCameraLightCount { get; set; }
            [Description("入钞口照明灯测试成功次数")]
            public int SwitchMoneyEntryCameraLightSuccessCount { get; set; }
            [Description("入钞口照明灯测试失败次数")]
            public int SwitchMoneyEntryCameraLightFailCount { get; set; }
            /// <summary>
            /// 测试震动报警器
            /// </summary>
            [Description("震动报警器测试次数")]
            public int SwitchAlarmCount { get; set; }
            [Description("震动报警器测试成功次数")]
            public int SwitchAlarmSuccessCount { get; set; }
            [Description("震动报警器测试失败次数")]
            public int SwitchAlarmFailCount { get; set; }
            /// <summary>
            /// 测试震动报警器状态
            /// </summary>
            [Description("震动报警器状态测试次数")]
            public int IsAlarmIngCount { get; set; }
            [Description("震动报警器状态测试成功次数")]
            public int IsAlarmIngSuccessCount { get; set; }
            [Description("震动报警器状态测试失败次数")]
            public int IsAlarmIngFailCount { get; set; }
            /// <summary>
            /// 测试废墨查询
            /// </summary>
            [Description("废墨查询测试次数")]
            public int Get7280WastedInkStatusCount { get; set; }
            [Description("废墨查询测试成功次数")]
            public int Get7280WastedInkStatusSuccessCount { get; set; }
            [Description("废墨查询测试失败次数")]
            public int Get7280WastedInkStatusFailCount { get; set; }

             /// <summary>
            /// 测试纸盒7280
            /// </summary>
            [Description("纸盒7280测试次数")]
            public int paper7280Count { get; set; }
            /// <summary>
            /// Raised directly by btnPaper7280_Click after the paper list has been logged.
            /// </summary>
            [Description("纸盒7280测试成功次数")]
            public int paper7280SuccessCount { get; set; }
            /// <summary>
            /// Raised directly in the catch block of btnPaper7280_Click.
            /// </summary>
            [Description("纸盒7280测试失败次数")]
            public int paper7280FailCount { get; set; }

            /// <summary>
            /// 测试机前站人
            /// </summary>
            [Description("机前站人测试次数")]
            public int isSomeStandFrontCount { get; set; } 
            [Description("机前站人测试成功次数")]
            public int isSomeStandFrontSuccessCount { get; set; }
            [Description("机前站人测试失败次数")]
            public int isSomeStandFrontFailCount { get; set; }

            /// <summary>
            /// 测试系统复位
            /// </summary>
            [Description("系统复位测试次数")]
            public int resetSystemCount { get; set; }
            [Description("系统复位测试成功次数")]
            public int resetSystemSuccessCount { get; set; }
            [Description("系统复位测试失败次数")]
            public int resetSystemFailCount { get; set; }
        }
    }
}
