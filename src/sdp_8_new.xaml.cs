/*
 * Drives a test window for an SDP_8 unit that has one serial port for ink and one for paper, with
 * LEDs on the paper side. On load, Init runs on a background thread: it builds the printer object
 * from the port pair last saved in a text file (falling back to the parameterless constructor) and
 * then calls AfterInitProcess, which sets the title, rewrites the file and sets button states
 * through the Dispatcher. A barcode must be entered before the whole panel is enabled, and that
 * barcode also renames the log file. Each function button either runs one test, updating the
 * shared testRslt counters and the log, or is taken into listSelect for the circular test run by
 * ctucSDP_8_new. WndProc watches Windows device messages so that unplugging a port in use stops
 * any test and closes the ports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using JuDingPrinter.Common;
using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;
using JuDingPrinter;
using System.Windows.Interop;
using Xceed.Wpf.Toolkit;
using System.IO.Ports;
using System.IO;
using JuDingPrinter.Interface;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using Common = JuDingPrinter.Common;

namespace testInterface
{
    /// <summary>
    /// SDP_8_new.xaml 的交互逻辑
    /// </summary>
    public partial class SDP_8_new : ChildWindow
    {
        #region
        /// <summary>
        /// Replaced by a per-barcode name in UcbcocSDP_8_InputBarCodeEvent, so entries written
        /// before a barcode is entered go to this default file.
        /// </summary>
        string logFileName = "SDP_8_new检测日志.log";

        /// <summary>
        /// Holds the last port pair as "ink|paper", written by AfterInitProcess and split on '|' by
        /// Init and OpenCOM, e.g. "COM3|COM5" gives coms[0] = "COM3" for ink and coms[1] = "COM5"
        /// for paper.
        /// </summary>
        string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_8_new_LastUsingCom.txt";

        string title = "SDP_8_new 测试工具 V1.0";

        /// <summary>
        /// Cleared only when WndProc receives WM_CLOSE_CHILD; while true, SDP_8_Closing asks the
        /// user before letting the window close.
        /// </summary>
        bool closeSelf = true;//是否可以自由关闭主界面
        /// <summary>
        /// The 3000 default is replaced when a circular test starts, by the selected seconds times
        /// 1000.
        /// </summary>
        public int interval = 3000;//测试间隔（毫秒）

        /// <summary>
        /// Buttons chosen for the circular test; CtucSDP_8_DoRealWorkEvent removes those whose port
        /// was not found before handing the list to TestInterface.
        /// </summary>
        List<Button> listSelect = new List<Button>();

        /// <summary>
        /// Counters for the current session; CtucSDP_8_StartCircleTestEvent replaces it with a
        /// fresh object, so each run reports from zero.
        /// </summary>
        TestResult testRslt = new TestResult();//记录测试次数

        /// <summary>
        /// Stays null until Init or OpenCOM builds it; most handlers dereference it without a
        /// check, so they rely on Init having run first.
        /// </summary>
        JuDingPrinter.SDP_8.SDP_8_Class thePrinter = null;//操作类定义

        public SDP_8_new instance = null;

        public IntPtr childHwnd = IntPtr.Zero;//子窗体句柄

        /// <summary>
        /// Static, so its value is shared by every instance of this window.
        /// </summary>
        private static string strBarCode = string.Empty;

        /// <summary>
        /// Compared directly with the incoming message id in WndProc; a match only clears
        /// closeSelf.
        /// </summary>
        private static int WM_CLOSE_CHILD = 170;

        //子窗体初始宽度和高度
        public double childWidth = 0.00;
        public double childHeight = 0.00;

        //全部功能按钮
        List<Button> listAllBtns = null;

        /// <summary>
        /// These values are the Windows device-change message, its arrival and removal-complete
        /// codes, and the port device type, matched in WndProc.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x219;
        public const int DBT_DEVICEARRIVAL = 0x8000; // system detected a new device        
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004; // device is gone      
        public const uint DBT_DEVTYP_PORT = 0x00000003; // serial, parallel

        /// <summary>
        /// Called once in the constructor to record whichever window has the foreground at that
        /// moment.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// 使用Windows消息机制监听USB拔插情况
        /// </summary>
        /// <param name="hwnd">窗体句柄</param>
        /// <param name="msg">Windows消息类型</param>
        /// <param name="wParam">附加参数</param>
        /// <param name="lParam">附加参数</param>
        /// <param name="handled">是否已经处理消息</param>
        /// <returns>返回值</returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                //子窗体监听消息
                if (msg == WM_CLOSE_CHILD)
                {
                    // With closeSelf false, SDP_8_Closing skips the confirmation dialog and goes
                    // straight to closing the ports and removing the hook.
                    this.closeSelf = false;
                }

                // Only removal of a device is acted on; arrival and every other device-change code
                // fall through to the final return.
                if (msg == WM_DEVICE_CHANGE)
                {
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                    {
                        // lParam points at a device broadcast block whose leading fields match
                        // DEV_BROADCAST_HDR, so reading the header first reveals the device type
                        // before anything else is read.
                        DEV_BROADCAST_HDR bdh = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        // Non-port devices such as storage or network adapters are ignored here.
                        if (bdh.dbch_devicetype != DBT_DEVTYP_PORT)
                        {
                            return IntPtr.Zero;
                        }

                        // A removal can arrive before Init has built thePrinter; without this
                        // check the port names below would throw on null.
                        if (thePrinter == null)
                        {
                            return IntPtr.Zero;
                        }

                        // The port name is a UTF-16 string stored right after the three fixed uint
                        // fields, so the offset is Marshal.SizeOf of the fixed struct, 3 × 4 = 12
                        // bytes past lParam.
                        string portName = Marshal.PtrToStringUni((IntPtr)(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                        // Only a port this tester is using matters; unplugging some other serial
                        // device leaves the session running.
                        if (portName != thePrinter.UsingInkCOM && portName != thePrinter.UsingPaperCOM)
                        {
                            return IntPtr.Zero;
                        }

                        // If either port had been found, the session is shut down: a running
                        // circular test is stopped first so it does not keep calling the closed
                        // ports, then the ports are closed and the UI returns to the "open port"
                        // state.
                        if (thePrinter.IsFindInkCOM || thePrinter.IsFindPaperCOM)
                        {
                            // Passing null sender and args is fine because
                            // CtucSDP_8_StopCircleTestEvent reads neither.
                            if (ctucSDP_8_new.isCircleTesting) CtucSDP_8_StopCircleTestEvent(null, null);
                            Common.Common.UpdateMsgTxt(ucsmSDP_8_new.lbMsg, "串口设备被拔出，自动关闭串口！");
                            thePrinter.CloseCOM();
                            ucbcocSDP_8_new.btnSwitchCOM.Content = "打开串口";
                            Common.Common.switch_button_state(gbFunc, false); //关闭按钮
                            ucbcocSDP_8_new.btnSwitchCOM.IsEnabled = true;
                            this.Caption = title;
                        }
                        else
                        {
                            Common.Common.UpdateMsgTxt(ucsmSDP_8_new.lbMsg, "串口设备被拔出！");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmSDP_8_new.lbMsg, $"WndProc处理函数异常：{ex.Message}");
            }

            // Every path returns IntPtr.Zero without setting handled, so WPF and other hooks still
            // see each message.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Matches the header every device broadcast starts with: total size, device type and a
        /// reserved field, all 32-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        /// <summary>
        /// DEV_BROADCAST_PORT结构体
        /// 当dbch_devicetype为DBT_DEVTYP_PORT时，该结构体应替换DEV_BROADCAST_HDR来使用。
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            /// <summary>
            /// Only the fixed part of the port broadcast is declared; the variable-length name that
            /// follows is read by WndProc using this struct's size as the offset.
            /// </summary>
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }
        #endregion




        #region 核心
        /// <summary>
        /// Starts with the whole panel disabled and a "searching" caption; Window_Loaded then
        /// starts the port search, and AfterInitProcess turns controls back on once it finishes.
        /// </summary>
        public SDP_8_new()
        {
            InitializeComponent();

            this.Closing += new EventHandler<CancelEventArgs>(SDP_8_Closing);
            this.Caption = "自动寻找串口中...";
            Common.Common.switch_button_state(this.gridSDP_8_new, false);

            // Taken during construction, before the window is shown, so it records whatever window
            // is foreground then.
            this.childHwnd = SDP_8_new.GetForegroundWindow();
            //获取子窗体初始宽高
            childWidth = this.Width;
            childHeight = this.Height;

            //注册委托
            ctucSDP_8_new.StartCircleTestEvent += CtucSDP_8_StartCircleTestEvent;
            // The circular-test control raises these events; the handlers below supply port
            // checks, interval and counters, while the control runs the rounds.
            ctucSDP_8_new.StopCircleTestEvent += CtucSDP_8_StopCircleTestEvent;
            ctucSDP_8_new.DoRealWorkEvent += CtucSDP_8_DoRealWorkEvent;
            ctucSDP_8_new.SelectAllEvent += CtucSDP_8_SelectAllEvent;
            ctucSDP_8_new.UnSelectAllEvent += CtucSDP_8_UnSelectAllEvent;
            ucbcocSDP_8_new.InputBarCodeEvent += UcbcocSDP_8_InputBarCodeEvent;
            ucbcocSDP_8_new.SwitchComEvent += UcbcocSDP_8_SwitchComEvent;
        }

        /// <summary>
        /// 开关串口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UcbcocSDP_8_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            // The open or close action is picked from the button label: text starting with "打开"
            // means the ports are closed and should be opened.
            if (ucbcocSDP_8_new.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                // The button is disabled and relabelled until AfterInitProcess or OpenCOM's catch
                // block sets it again, so a second click cannot start another search.
                ucbcocSDP_8_new.btnSwitchCOM.IsEnabled = false;
                ucbcocSDP_8_new.btnSwitchCOM.Content = "正在打开串口";
                Common.Common.switch_button_state(gbFunc, false);
                //打开
                Thread thr = new Thread(OpenCOM);
                // OpenCOM runs on a background thread so the port search does not block the UI,
                // and IsBackground stops it from keeping the process alive after exit.
                thr.IsBackground = true;
                thr.Start();
            }
            else
            {
                //关闭串口
                thePrinter.CloseCOM();
                // After closing, the function group stays disabled until the ports are opened
                // again.
                ucbcocSDP_8_new.btnSwitchCOM.Content = "打开串口";
                Common.Common.switch_button_state(gbFunc, false);
                ucbcocSDP_8_new.btnSwitchCOM.IsEnabled = true;

                this.Caption = title;
            }
        }

        /// <summary>
        /// 输入条码事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UcbcocSDP_8_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            // Trimmed before the empty check, so a barcode of spaces counts as empty.
            strBarCode = ucbcocSDP_8_new.txtBarCode.Text.Trim();

            // An empty barcode keeps the function group disabled, so no single test can run
            // without one.
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                Common.Common.switch_button_state(gbFunc, false);
            }
            else
            {
                // Enables the whole panel, function buttons included, even if no port was found.
                Common.Common.switch_button_state(gridSDP_8_new, true);
                // E.g. barcode "A123" gives "SDP_8_new_条码A123检测日志.log", so results are logged per
                // barcode.
                logFileName = $"SDP_8_new_条码{strBarCode}检测日志.log";
            }
        }

        private void CtucSDP_8_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(this.listAllBtns, this.listSelect, false);
        }

        private void CtucSDP_8_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(this.listAllBtns, this.listSelect, true);
        }

        /// <summary>
        /// Called by the circular-test control before a round; it prunes the selection to the ports
        /// that exist and then runs the chosen interfaces with the current interval.
        /// </summary>
        private void CtucSDP_8_DoRealWorkEvent()
        {
            // Without the ink port, the ink, waste-ink and ink reset buttons are unselected and
            // taken out of listSelect so TestInterface never calls them.
            if (!thePrinter.IsFindInkCOM)
            {
                List<Button> btns = new List<Button>() { btnInk, btnWastedInk, btnResetInkSystem };

                foreach (var btn in btns)
                {
                    AutoTestCommon.UnSelectBtn(btn);
                    this.listSelect.Remove(btn);
                }
                Common.Common.UpdateMsgTxt(ucsmSDP_8_new.lbMsg, $"未能找到墨水串口，不进行墨水相关接口测试！！！{Environment.NewLine}");
            }
            // The paper port also serves the six LED buttons, so all of them are dropped when it
            // is missing.
            if (!thePrinter.IsFindPaperCOM)
            {
                List<Button> btns = new List<Button>() { btnPaper, btnResetPaperSystem, btnLED1, btnLED2, btnLED3, btnLED4, btnLED5, btnLED6 };

                foreach (var btn in btns)
                {
                    AutoTestCommon.UnSelectBtn(btn);
                    this.listSelect.Remove(btn);
                }
                Common.Common.UpdateMsgTxt(ucsmSDP_8_new.lbMsg, $"未能找到纸张串口，不进行纸张相关接口测试！！！{Environment.NewLine}");
            }

            // listSelect is already pruned here, so the pruning lasts for later rounds too.
            AutoTestCommon.TestInterface(this.listSelect, instance, interval);//执行接口
        }

        /// <summary>
        /// 停止测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucSDP_8_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // isStop is set before StopCircleTest so the running round can see the request, and
            // the wait below lasts until isRunning clears.
            ctucSDP_8_new.isStop = true;
            ctucSDP_8_new.StopCircleTest();

            //线程，防止用户界面卡死，等待测试轮数任务结束后再终止测试
            Thread thrStopCircleTest = new Thread(() =>
            {
                // Polls every millisecond on a background thread so the UI stays responsive while
                // the current round finishes.
                while (ctucSDP_8_new.isRunning)
                {
                    Thread.Sleep(1);
                }
                // Dispatcher.Invoke is needed because the controls, testRslt and the message box
                // belong to the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    //激活用户操作界面
                    Common.Common.switch_button_state(this.gridSDP_8_new, true);
                    // A port closed meanwhile (device unplugged) keeps the function buttons disabled.
                    Common.Common.switch_button_state(gbFunc, thePrinter.IsFindInkCOM || thePrinter.IsFindPaperCOM);

                    // The planned and actual round counts live in the test control, so they are
                    // copied into testRslt before the report is built.
                    testRslt.testCount = ctucSDP_8_new.testCount;
                    testRslt.realTestCount = ctucSDP_8_new.realTestCount;
                    // The report is built from testRslt's properties, and the same text goes to
                    // the log and to a message box.
                    string msg = ctucSDP_8_new.PrintTestResult(ReflectCommon.GetClassProperties(testRslt));
                    log.WriteLog(logFileName, msg);
                    ctucSDP_8_new.btnStopTest.IsEnabled = false;
                    MessageBox.Show(msg);
                }));

            });
            thrStopCircleTest.IsBackground = true;
            thrStopCircleTest.Start();
        }

        /// <summary>
        /// 开始连续测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucSDP_8_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // Both port flags are checked because a test can run on either side alone.
            if (!thePrinter.IsFindPaperCOM && !thePrinter.IsFindInkCOM)
            {
                MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                return;
            }
            // An empty selection returns before the interval is read or the panel is disabled.
            if (listSelect.Count <= 0)
            {
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
                return;//若listSelect个数为0，则说明未选择按钮，应该提示选择
            }

            // The combo box holds whole seconds, so e.g. a selected "5" becomes 5000 ms after the
            // multiply below.
            interval = int.Parse(ctucSDP_8_new.cbboxTestInterval.SelectedItem.ToString());
            this.interval *= 1000;//秒数
            // A new TestResult discards counts from earlier single tests and runs, so the final
            // report covers only this run.
            this.testRslt = new TestResult();
            // The panel stays disabled during the run and is re-enabled by the stop handler once
            // the last round ends.
            Common.Common.switch_button_state(this.gridSDP_8_new, false);
            ctucSDP_8_new.StartCircleTest();
        }

        /// <summary>
        /// 关闭本窗体时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDP_8_Closing(object sender, CancelEventArgs e)
        {
            // closeSelf is true unless WndProc received WM_CLOSE_CHILD, in which case the window
            // closes without asking.
            if (this.closeSelf)
            {
                // Answering No sets e.Cancel and returns at once, so the ports stay open and the
                // hook stays attached.
                MessageBoxResult mbr = MessageBox.Show("确定要关闭SDP_8_new测试工具?", "提示", MessageBoxButton.YesNo);
                if (mbr == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    // Reached only after a confirmed Yes; the port closing and hook removal below
                    // run in both cases.
                    Common.Common.FlushMemory();//清除内存
                }
            }
            // The ports are released, so a panel opened after this one can open them again.
            if (thePrinter != null) thePrinter.CloseCOM();

            //解开监听
            ((HwndSource)PresentationSource.FromVisual(this)).RemoveHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// 更新标题
        /// </summary>
        /// <param name="msg">消息内容</param>
        private void UpdateWindowTitle(string msg)
        {
            // Invoke marshals the change onto the UI thread, so Init and OpenCOM can call this
            // from their worker threads.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Caption = msg;
            }));
        }

        /// <summary>
        /// 初始化串口
        /// </summary>
        private void Init()
        {
            try
            {
                //测试功能
                listAllBtns = new List<Button>() { btnInk, btnWastedInk, btnResetInkSystem, btnPaper, btnResetPaperSystem, btnLED1, btnLED2, btnLED3,
                    btnLED4, btnLED5, btnLED6};
                // If the "select all" box is already checked when the search starts, every
                // function button goes into listSelect right away.
                if (AutoTestCommon.GetCheckBoxValue(ctucSDP_8_new.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(this.listAllBtns, listSelect, true);
                }

                // A one-element array is the default; when lastCom stays empty the coms branches
                // below are not entered.
                string lastCom = string.Empty;
                string[] coms = new string[1];
                try
                {
                    // Any failure reading or splitting the record is treated as "never connected"
                    // instead of aborting initialisation.
                    lastCom = Common.Common.GetLastCom(LastComPath);
                    coms = lastCom.Split('|');
                }
                catch
                {
                    lastCom = string.Empty;
                }

                // An empty record skips the saved-port attempt and goes straight to the
                // parameterless constructor.
                if (!string.IsNullOrEmpty(lastCom))//以前有链接过
                {
                    // A record such as "|COM5" still counts, because one known port is enough to
                    // try the saved pair.
                    if (!string.IsNullOrEmpty(coms[0]) || !string.IsNullOrEmpty(coms[1]))//SDP_8_new至少一个COM口
                    {
                        // Tries the saved ink and paper ports first; if neither is found, the
                        // object is rebuilt with the parameterless constructor.
                        thePrinter = new JuDingPrinter.SDP_8.SDP_8_Class(coms[0], coms[1]);
                        if (!thePrinter.IsFindInkCOM && !thePrinter.IsFindPaperCOM)//使用以前连接的串口找不到
                        {
                            thePrinter = null;
                            thePrinter = new JuDingPrinter.SDP_8.SDP_8_Class();
                        }
                    }
                    else
                    {
                        thePrinter = new JuDingPrinter.SDP_8.SDP_8_Class();
                    }
                }
                else//从未连接过
                {
                    thePrinter = new JuDingPrinter.SDP_8.SDP_8_Class();
                }

                // true tells AfterInitProcess to leave the function group disabled, so single
                // tests wait for a barcode.
                AfterInitProcess(true);
            }
            catch (Exception ex)//串口初始化失败跳转至此
            {
                // Controls belong to the UI thread, so the failure state is set through the
                // Dispatcher: title says no port, panel disabled, but start and open-port buttons
                // usable so the user can retry.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(this.title + "（串口：未找到）");
                    Common.Common.switch_button_state(this.gridSDP_8_new, false);
                    ucbcocSDP_8_new.btnStartWork.IsEnabled = true;
                    ucbcocSDP_8_new.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8_new.btnSwitchCOM.Content = "打开串口";
                }));
                MessageBox.Show($"初始化异常：{ex.Message}");
                // Hands the record path and the error text to DeleteComRecordFile after the user
                // has seen the message.
                Common.Common.DeleteComRecordFile(LastComPath, ex.Message);
            }
        }

        /// <summary>
        /// 窗体加载完成后触发初始化进程
        /// </summary>
        /// <param name="sender">对象</param>
        /// <param name="e">传入参数</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Init runs on a background thread so searching the ports does not freeze the window
            // as it appears.
            Thread t = new Thread(Init);
            t.IsBackground = true;
            t.Start();

            //监听Usb设备插拔
            ((HwndSource)PresentationSource.FromVisual(this)).AddHook(new HwndSourceHook(WndProc));
        }
        #endregion




        #region 功能


        private void btnInk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When SwitchBtn returns true, the click only changes the selection and no test
                // runs.
                if (ctucSDP_8_new.SwitchBtn(listSelect, btnInk))//用于切换主窗体展示连续测试界面，子窗体隐藏输出框和进度条
                {
                    return;
                }
                // The label may end with "√", e.g. "墨水√" becomes "墨水", so reports name the
                // function without the mark.
                string strbtnText = Common.Common.GetBtnText(btnInk);
                if (strbtnText.EndsWith("√")) strbtnText = strbtnText.Substring(0, strbtnText.IndexOf('√'));
                // The total is counted before the device call, so a throwing call adds to InkCount
                // and InkFailCount but not InkSuccessCount.
                this.testRslt.InkCount++;
                List<InkBoxInfo> rslt = thePrinter.GetInkInfo();
                string msg = $"{strbtnText}测试：{Environment.NewLine}";
                foreach (InkBoxInfo item in rslt)
                {
                    msg += $"墨盒{item.BoxNumber}:{(item.HasInk ? "有墨" : "无墨")}{Environment.NewLine}";
                }
                // An empty box list is still a success; only a note that there is no ink box
                // information is added.
                if (rslt.Count <= 0) msg += $"无墨盒信息{Environment.NewLine}";
                // Success is only reached if GetInkInfo returned without throwing; what each box
                // reports does not affect it.
                testRslt.InkSuccessCount++;
                Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, msg);
                log.WriteLog(this.logFileName, msg);
                ctucSDP_8_new.JudgeCirTestingBtnStatus(listSelect, btnInk);
            }
            catch (Exception ex)
            {
                // Only exceptions count as failures in this test, matching the success counting
                // above.
                testRslt.InkFailCount++;
                log.WriteLog(this.logFileName, $"墨水异常：{ex.Message}");
                string btnContent = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnInk), "√");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, $"{btnContent}操作异常：{ex.Message}");
            }
        }

        private void btnWastedInk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_8_new.SwitchBtn(listSelect, btnWastedInk))//用于切换主窗体展示连续测试界面，子窗体隐藏输出框和进度条
                {
                    return;
                }
                // The device's bool and both label words ("满" full, "未满" not full) go to the
                // shared helper, and its returned text is shown.
                string calRslt = AutoTestCommon.CalculTestCount(testRslt, btnWastedInk, thePrinter.IsWasteInkFull().TheBool, logFileName, "满", "未满");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, calRslt);
                ctucSDP_8_new.JudgeCirTestingBtnStatus(listSelect, btnWastedInk);
            }
            catch (Exception ex)
            {
                // In the catch, false is passed with the exception text as the label, and the
                // returned text is not used since the error message is shown directly below.
                AutoTestCommon.CalculTestCount(testRslt, btnWastedInk, false, logFileName, "", $"异常：{ex.Message}");
                string btnContent = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnWastedInk), "√");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, $"{btnContent}操作异常：{ex.Message}");
            }
        }

        private void btnResetInkSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_8_new.SwitchBtn(listSelect, btnResetInkSystem))//用于切换主窗体展示连续测试界面，子窗体隐藏输出框和进度条
                {
                    return;
                }
                // Uses the same helper pattern as the waste-ink test, labelled "成功" or "失败" from
                // ResetInk's bool.
                string calRslt = AutoTestCommon.CalculTestCount(testRslt, btnResetInkSystem, thePrinter.ResetInk().TheBool, logFileName, "成功", "失败");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, $"{calRslt}{Environment.NewLine}");
                ctucSDP_8_new.JudgeCirTestingBtnStatus(listSelect, btnResetInkSystem);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount(testRslt, btnResetInkSystem, false, logFileName, "", $"异常：{ex.Message}");
                string btnContent = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnResetInkSystem), "√");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, $"{btnContent}操作异常：{ex.Message}");
            }
        }

        private void btnPaper_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_8_new.SwitchBtn(listSelect, btnPaper))//用于切换主窗体展示连续测试界面，子窗体隐藏输出框和进度条
                {
                    return;
                }
                string strbtnText = Common.Common.GetBtnText(btnPaper);
                if (strbtnText.EndsWith("√")) strbtnText = strbtnText.Substring(0, strbtnText.IndexOf('√'));
                // Counts the same way as the ink test: total first, success after the call, fail
                // in the catch.
                testRslt.PaperCount++;
                List<PaperBoxInfo> rslt = thePrinter.GetPaperInfo();
                string msg = $"{strbtnText}测试：{Environment.NewLine}";
                // Unlike the ink test, an empty list adds no extra line, so the report is just the
                // heading.
                foreach (PaperBoxInfo item in rslt)
                {
                    msg += $"纸盒{item.BoxNumber}:{(item.HasPaper ? "有纸" : "无纸")}{Environment.NewLine}";
                }
                testRslt.PaperSuccessCount++;
                Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, msg);
                log.WriteLog(this.logFileName, msg);
                ctucSDP_8_new.JudgeCirTestingBtnStatus(listSelect, btnPaper);
            }
            catch (Exception ex)
            {
                testRslt.PaperFailCount++;
                // The log label here is a fixed text, not the button's text.
                log.WriteLog(this.logFileName, $"纸盒7280(1)异常：{ex.Message}");
                string btnContent = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnPaper), "√");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, $"{btnContent}操作异常：{ex.Message}");
            }
        }

        private void btnResetPaperSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_8_new.SwitchBtn(listSelect, btnResetPaperSystem))//用于切换主窗体展示连续测试界面，子窗体隐藏输出框和进度条
                {
                    return;
                }
                // Same pattern as the ink reset, using ResetPaper's bool.
                string calRslt = AutoTestCommon.CalculTestCount(testRslt, btnResetPaperSystem, thePrinter.ResetPaper().TheBool, logFileName, "成功", "失败");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, $"{calRslt}{Environment.NewLine}");
                ctucSDP_8_new.JudgeCirTestingBtnStatus(listSelect, btnResetPaperSystem);
            }
            catch (Exception ex)
            {
                AutoTestCommon.CalculTestCount(testRslt, btnResetPaperSystem, false, logFileName, "", $"异常：{ex.Message}");
                string btnContent = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnResetPaperSystem), "√");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, $"{btnContent}操作异常：{ex.Message}");
            }
        }

        /// <summary>
        /// 开关灯;依据当前按钮显示进行操作
        /// </summary>
        /// <param name="btn">按钮--位于主窗体上</param>
        /// <param name="lightNumber">灯号</param>
        private void TurnOnOffLight(Button btn, string lightNumber)
        {
            string btnContent = string.Empty;
            string calRslt = string.Empty;
            // The action comes from the current label, so the button itself stores the light's on
            // or off state.
            btnContent = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btn), "√");//获取所执行按钮
            // A label starting with "开" (on) turns the light on and relabels to "关" (off); e.g.
            // "开LED1" calls TurnOnLight("1") and becomes "关LED1".
            if (btnContent.StartsWith("开"))
            {
                calRslt = AutoTestCommon.CalculTestCount(testRslt, btn, thePrinter.TurnOnLight(lightNumber).IsLight, logFileName, "成功", "失败");
                // Substring(1) keeps everything after the first character, so only the on/off
                // prefix changes.
                Common.Common.SetBtnText(btn, $"关{btnContent.Substring(1)}");
            }
            else
            {
                // Any label not starting with "开" turns the light off, and the IsLight value from
                // TurnOffLight is what the helper receives as the result flag.
                calRslt = AutoTestCommon.CalculTestCount(testRslt, btn, thePrinter.TurnOffLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.Common.SetBtnText(btn, $"开{btnContent.Substring(1)}");
            }
            Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, $"{calRslt}{Environment.NewLine}");
        }

        /// <summary>
        /// SDP_8型号LED1灯测试按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLED1_Click(object sender, RoutedEventArgs e)
        {
            // Each LED handler passes its own button and light number as a string, "1" to "6".
            LightOperate(this.btnLED1, "1");
        }

        /// <summary>
        /// 灯操作统一方法
        /// </summary>
        /// <param name="btn">按钮--操作按钮</param>
        /// <param name="lightNumber">灯号</param>
        private void LightOperate(Button btn, string lightNumber)
        {
            // Declared outside the try so the catch block can still name the button in its
            // message.
            string btnContent = "";
            try
            {
                // The label is read before SwitchBtn, so the error message names the button even
                // when the failure happens inside TurnOnOffLight.
                btnContent = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btn), "√");
                if (ctucSDP_8_new.SwitchBtn(listSelect, btn))//用于切换主窗体展示连续测试界面，子窗体隐藏输出框和进度条
                {
                    return;
                }
                // If the device call throws, the relabel inside TurnOnOffLight is skipped, so the
                // label still matches the state before the click.
                TurnOnOffLight(btn, lightNumber);
                ctucSDP_8_new.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception ex)
            {
                // A failed light command is passed to the counting helper as false, with the
                // exception text as the label.
                AutoTestCommon.CalculTestCount(testRslt, btn, false, logFileName, "", $"异常：{ex.Message}");
                Common.Common.UpdateMsgTxt(this.ucsmSDP_8_new.lbMsg, $"{btnContent}操作异常：{ex.Message}");
            }
        }

        /// <summary>
        /// SDP_8型号LED2灯测试按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLED2_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnLED2, "2");
        }

        /// <summary>
        /// SDP_8型号LED3灯测试按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLED3_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnLED3, "3");
        }
        #endregion







        #region 开关串口
        /// <summary>
        /// Called from worker threads after a port search: Init passes true and OpenCOM passes
        /// false, which controls how much of the panel is re-enabled.
        /// </summary>
        public void AfterInitProcess(bool firstInit)
        {
            // The four branches cover found/not-found for each port, so the title always shows
            // both port states.
            if (thePrinter.IsFindPaperCOM && thePrinter.IsFindInkCOM)//纸测试线缆有链接
            {
                UpdateWindowTitle($"{title}（纸张串口：{thePrinter.UsingPaperCOM}， 墨水串口：{thePrinter.UsingInkCOM}）");
            }
            else if (thePrinter.IsFindPaperCOM)//纸测试线缆有链接
            {
                UpdateWindowTitle(this.title + $"（纸张串口：{thePrinter.UsingPaperCOM} 墨水串口：未找到）");
            }
            else if (thePrinter.IsFindInkCOM)
            {
                UpdateWindowTitle(this.title + $"（纸张串口：未找到， 墨水串口：{thePrinter.UsingInkCOM}）");
            }
            else
            {
                UpdateWindowTitle(this.title + "（纸张串口：未找到， 墨水串口：未找到）");
            }

            // The record is rewritten even when neither port was found, as "ink|paper" with
            // whatever names the printer object holds.
            File.WriteAllText(this.LastComPath, $"{thePrinter.UsingInkCOM}|{thePrinter.UsingPaperCOM}");
            // If either port is found, the session counts as open and the switch button becomes
            // "关闭串口" (close port).
            if (thePrinter.IsFindPaperCOM || thePrinter.IsFindInkCOM)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // On first load only the function group is disabled, leaving single tests to
                    // wait for a barcode; after a manual open, the whole panel is enabled.
                    if (firstInit) Common.Common.switch_button_state(this.gbFunc, false);
                    else Common.Common.switch_button_state(this.gridSDP_8_new, true);
                    ctucSDP_8_new.btnStopTest.IsEnabled = false;
                    ucbcocSDP_8_new.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8_new.btnStartWork.IsEnabled = true;
                    ucbcocSDP_8_new.btnSwitchCOM.Content = "关闭串口";
                }));
            }
            else//未找到串口
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Common.Common.switch_button_state(this.gbFunc, false);
                    ucbcocSDP_8_new.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8_new.btnStartWork.IsEnabled = true;
                    ucbcocSDP_8_new.btnSwitchCOM.Content = "打开串口";
                }));
                // Shown from the calling worker thread with the printer object's Msg text when no
                // port was found.
                MessageBox.Show(thePrinter.Msg);
            }
        }

        /// <summary>
        /// 查找并锁定并保存串口设备
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                string lastCom = string.Empty;
                string[] coms = new string[1];
                try
                {
                    lastCom = Common.Common.GetLastCom(LastComPath);
                    coms = lastCom.Split('|');
                }
                catch
                {
                    lastCom = string.Empty;
                }

                // A null printer means Init never finished building one, so it is built the same
                // way Init does; otherwise the existing object searches again with FindCOM.
                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(lastCom))//以前有链接过
                    {
                        if (!string.IsNullOrEmpty(coms[0]) || !string.IsNullOrEmpty(coms[1]))//SDP_8_new至少一个COM口
                        {
                            thePrinter = new JuDingPrinter.SDP_8.SDP_8_Class(coms[0], coms[1]);
                            if (!thePrinter.IsFindInkCOM && !thePrinter.IsFindPaperCOM)//使用以前连接的串口找不到
                            {
                                thePrinter = null;
                                thePrinter = new JuDingPrinter.SDP_8.SDP_8_Class();
                            }
                        }
                        else
                        {
                            thePrinter = new JuDingPrinter.SDP_8.SDP_8_Class();
                        }
                    }
                    else//从未连接过
                    {
                        thePrinter = new JuDingPrinter.SDP_8.SDP_8_Class();
                    }
                }
                else
                {
                    // With a saved record, the saved ink and paper ports go to FindCOM; otherwise
                    // two empty strings are passed.
                    if (!string.IsNullOrEmpty(lastCom))
                    {
                        thePrinter.FindCOM(coms[0], coms[1]);
                    }
                    else
                    {
                        thePrinter.FindCOM("", "");
                    }
                }

                // false makes AfterInitProcess enable the whole panel when a port is found, since
                // the barcode step is already behind the user.
                AfterInitProcess(false);

            }
            catch (Exception ex)//串口初始化失败跳转至此
            {
                // Only the switch button is restored here; the function group stays disabled from
                // the click handler.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ucbcocSDP_8_new.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8_new.btnSwitchCOM.Content = "打开串口";
                }));
                Common.Common.DeleteComRecordFile(LastComPath, ex.Message);
                log.WriteLog(this.logFileName, "查找串口出错：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// LED4 to LED6 follow the same path as LED1 to LED3 through LightOperate.
        /// </summary>
        private void btnLED4_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnLED4, "4");
        }

        private void btnLED5_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnLED5, "5");
        }

        private void btnLED6_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnLED6, "6");
        }

        /// <summary>
        /// 测试结果统计
        /// </summary>
        public class TestResult
        {
            /// <summary>
            /// Each function has a total, success and fail count, and each property carries a
            /// Description text; testCount and realTestCount are copied from the test control when
            /// a run stops.
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }

            [Description("墨水测试次数")]
            public int InkCount { get; set; }
            [Description("墨水测试成功次数")]
            public int InkSuccessCount { get; set; }
            [Description("墨水测试失败次数")]
            public int InkFailCount { get; set; }

            [Description("废墨测试次数")]
            public int WastedInkCount { get; set; }
            [Description("废墨测试成功次数")]
            public int WastedInkSuccessCount { get; set; }
            [Description("废墨测试失败次数")]
            public int WastedInkFailCount { get; set; }

            [Description("复位墨系统测试次数")]
            public int ResetInkSystemCount { get; set; }
            [Description("复位墨系统测试成功次数")]
            public int ResetInkSystemSuccessCount { get; set; }
            [Description("复位墨系统测试失败次数")]
            public int ResetInkSystemFailCount { get; set; }

            [Description("纸盒测试次数")]
            public int PaperCount { get; set; }
            [Description("纸盒测试成功次数")]
            public int PaperSuccessCount { get; set; }
            [Description("纸盒测试失败次数")]
            public int PaperFailCount { get; set; }

            [Description("复位纸系统测试次数")]
            public int ResetPaperSystemCount { get; set; }
            [Description("复位纸系统测试成功次数")]
            public int ResetPaperSystemSuccessCount { get; set; }
            [Description("复位纸系统测试失败次数")]
            public int ResetPaperSystemFailCount { get; set; }

            [Description("LED1灯测试次数")]
            public int LED1Count { get; set; }
            [Description("LED1灯测试成功次数")]
            public int LED1SuccessCount { get; set; }
            [Description("LED1灯测试失败次数")]
            public int LED1FailCount { get; set; }

            [Description("LED2灯测试次数")]
            public int LED2Count { get; set; }
            [Description("LED2灯测试成功次数")]
            public int LED2SuccessCount { get; set; }
            [Description("LED2灯测试失败次数")]
            public int LED2FailCount { get; set; }

            [Description("LED3灯测试次数")]
            public int LED3Count { get; set; }
            [Description("LED3灯测试成功次数")]
            public int LED3SuccessCount { get; set; }
            [Description("LED3灯测试失败次数")]
            public int LED3FailCount { get; set; }

            [Description("LED4灯测试次数")]
            public int LED4Count { get; set; }
            [Description("LED4灯测试成功次数")]
            public int LED4SuccessCount { get; set; }
            [Description("LED4灯测试失败次数")]
            public int LED4FailCount { get; set; }

            [Description("LED5灯测试次数")]
            public int LED5Count { get; set; }
            [Description("LED5灯测试成功次数")]
            public int LED5SuccessCount { get; set; }
            [Description("LED5灯测试失败次数")]
            public int LED5FailCount { get; set; }

            [Description("LED6灯测试次数")]
            public int LED6Count { get; set; }
            [Description("LED6灯测试成功次数")]
            public int LED6SuccessCount { get; set; }
            [Description("LED6灯测试失败次数")]
            public int LED6FailCount { get; set; }
        }
    }
}
