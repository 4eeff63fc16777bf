/*
 * Drives a serial-port device through SDP_3C_Class from a WPF child window and keeps a pass/fail
 * tally of every function tried. On load, Init runs on a background thread: it tries the last-used
 * port from a text file and falls back to the parameterless constructor. AfterInitProcess then
 * updates the UI through the Dispatcher and writes the chosen port back to that file. A window
 * hook watches for removal of the port in use and closes it. Each function button first asks
 * ctucSDP_3C.SwitchBtn whether to stop; otherwise it calls the device, updates testRslt, shows and
 * logs a message, and hands the button back to JudgeCirTestingBtnStatus. Cycle testing resets
 * testRslt on start and reports the totals on stop.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using Xceed.Wpf.Toolkit;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using JuDingPrinter;
using JuDingPrinter.SDP_3;
using JuDingPrinter.Interface;
using JuDingPrinter.Common;
using MessageBox = System.Windows.MessageBox;

namespace testInterface
{
    /// <summary>
    /// SDP_3C.xaml 的逻辑
    /// </summary>
    public partial class SDP_3C : ChildWindow
    {
        /// <summary>
        /// 条码
        /// </summary>
        static string strBarCode = string.Empty;

        /// <summary>
        /// Stays null until Init or OpenCOM creates it. WndProc and the Closing handler check for
        /// null; the function-button handlers expect it to exist.
        /// </summary>
        private SDP_3C_Class thePrinter;
        /// <summary>
        /// Replaced by a barcode-specific name once a barcode is entered, so later entries go to
        /// that file instead.
        /// </summary>
        private string logFileName = "SDP_3C检测日志.log";
        /// <summary>
        /// Holds only the last port name. AfterInitProcess writes it, Init and OpenCOM read it, and
        /// DeleteComRecordFile is handed it when setup throws.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_3C_LastUsingCom.txt";
        private string title = "SDP_3C测试工具 V1.0 ";
        /// <summary>
        /// WndProc reacts only to the removal-complete code below. The arrival code is declared but
        /// never tested.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 537;                    // *** STANDARD message for device change
        public const int DBT_DEVICEARRIVAL = 32768;                 // *** WPARAM of WM_DEVICE_CHANGE: system detected a new device
        public const int DBT_DEVICE_REMOVE_COMPLETE = 32772;         // *** WPARAM of WM_DEVICE_CHANGE: device is gone      
        /// <summary>
        /// Device type carried in the broadcast header. A removal of any other device type is
        /// ignored by WndProc.
        /// </summary>
        public const uint DBT_DEVTYP_PORT = 0x00000003;
        /// <summary>
        /// Captures whichever window is in the foreground when the constructor runs, before this
        /// window has been shown.
        /// </summary>
        public IntPtr childHwnd;
        public double childWidth;
        public double childHeight;
        /// <summary>
        /// Cleared when WM_CLOSE_CHILD arrives. When it is false, SDP_3C_Closing skips the
        /// confirmation prompt and FlushMemory but still closes the port and removes the hook.
        /// </summary>
        bool closeSelf = true;
        /// <summary>
        /// Milliseconds between cycle-test rounds. StartCircleTest overwrites it from the combo box
        /// in seconds times 1000, and DoRealWorkEvent passes it to TestInterface.
        /// </summary>
        public int interval = 3000;                                  //默认3000毫秒

        /// <summary>
        /// Buttons chosen for a cycle-test round. The 20 is only the starting capacity.
        /// </summary>
        List<Button> listSelect = new List<Button>(20);              //所有测试方法对应的按钮
        TestResult testRslt = new TestResult();                      //每次测试成功和失败的计数器
        /// <summary>
        /// Never assigned inside this class, so TestInterface receives whatever a caller has put in
        /// this public field.
        /// </summary>
        public SDP_3C instance = null;
        /// <summary>
        /// Null until Init collects the Button children of gbFunc. The select-all handlers pass it
        /// straight to SwitchAllBtnStatus.
        /// </summary>
        List<Button> listAllBtns = null;

        #region 窗口基本功能方法
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Wires the cycle-test control and barcode control events here, before the window loads.
        /// The port search itself waits for Window_Loaded.
        /// </summary>
        public SDP_3C()
        {
            InitializeComponent();
            Closing += new EventHandler<CancelEventArgs>(SDP_3C_Closing);
            Caption = "正在自动查找串口...";
            // Function buttons stay disabled until both a port is found and a barcode is entered.
            Common.switch_button_state(gbFunc, false);
            childHwnd = GetForegroundWindow();
            childWidth = Width;
            childHeight = Height;

            ctucSDP_3C.StartCircleTestEvent += CtucSDP_3C_StartCircleTestEvent;
            ctucSDP_3C.StopCircleTestEvent += CtucSDP_3C_StopCircleTestEvent;
            ctucSDP_3C.DoRealWorkEvent += CtucSDP_3C_DoRealWorkEvent;
            ctucSDP_3C.SelectAllEvent += CtucSDP_3C_SelectAllEvent;
            ctucSDP_3C.UnSelectAllEvent += CtucSDP_3C_UnSelectAllEvent;
            ucbcocSDP_3C.InputBarCodeEvent += UcbcocSDP_3C_InputBarCodeEvent;
            ucbcocSDP_3C.SwitchComEvent += UcbcocSDP_3C_SwitchComEvent;
        }

        /// <summary>
        /// Private message number. Receiving it only clears closeSelf; processing then falls
        /// through to the device-change check.
        /// </summary>
        private static int WM_CLOSE_CHILD = 0xAA;

        /// <summary>
        /// Matches the three 32-bit fields at the start of every device broadcast. Only
        /// dbch_devicetype is read, to tell a port from other devices.
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            public UInt32 dbch_size;
            public UInt32 dbch_devicetype;
            public UInt32 dbch_reserved;
        }

        /// <summary>
        /// Only its size matters. The null-terminated port name starts immediately after these
        /// three fields.
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public UInt32 dbcp_size;
            public UInt32 dbcp_devicetype;
            public UInt32 dbcp_reserved;
        }

        /// <summary>
        /// Added as a hook in Window_Loaded and removed in SDP_3C_Closing, and it runs on the UI
        /// thread, so it touches controls directly. It always returns IntPtr.Zero and never sets
        /// handled, so other hooks still see every message.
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
                    //WM_DEVICE_CHANGE message                 
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)         // Is it a device removal?
                    {
                        // lParam points at the broadcast structure for this event. Its header says
                        // what kind of device went away.
                        DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        if (hdr.dbch_devicetype != DBT_DEVTYP_PORT)
                        {
                            return IntPtr.Zero;
                        }
                        else
                        {
                            // A removal before Init has created the device object has nothing to
                            // close.
                            if (thePrinter == null)
                                return IntPtr.Zero;
                        }

                        // Example: a structure at 0x1000 puts the port name at 0x100C. ToInt64
                        // keeps the whole pointer in a 64-bit process.
                        IntPtr pName = new IntPtr(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed)));
                        // Reads UTF-16 characters up to the terminating null.
                        string portName = Marshal.PtrToStringUni(pName);
                        // Only the port currently in use matters. For example, removing COM3 while
                        // UsingCOM is COM5 returns here and changes nothing.
                        if (portName != thePrinter.UsingCOM)
                        {
                            return IntPtr.Zero;
                        }

                        // The cycle test is stopped before CloseCOM so no further round is sent to
                        // a closing port. The stop handler's own thread later re-enables gbFunc
                        // only if IsFindCOM is still true.
                        if (thePrinter.IsFindCOM)//串口已找到
                        {
                            if (ctucSDP_3C.isCircleTesting)
                            {
                                //第一步：停循环测试
                                CtucSDP_3C_StopCircleTestEvent(null, null);
                            }

                            //第二步：关闭串口
                            Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, "串口设备被拔出，自动关闭串口！");
                            thePrinter.CloseCOM();
                            ucbcocSDP_3C.btnSwitchCOM.Content = "打开串口";
                            Common.switch_button_state(gbFunc, false);
                            ucbcocSDP_3C.btnSwitchCOM.IsEnabled = true;

                            //第三步：更新标题
                            Caption = title;
                        }
                        else//串口未找到，直接提示
                        {
                            Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, "串口设备被拔出！");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown in the message label instead of escaping the window
                // procedure.
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Button text starting with "打开" means the port is closed. Opening runs OpenCOM on a
        /// background thread and leaves the button disabled until AfterInitProcess or OpenCOM's
        /// catch re-enables it.
        /// </summary>
        private void UcbcocSDP_3C_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            if (ucbcocSDP_3C.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                ucbcocSDP_3C.btnSwitchCOM.IsEnabled = false;
                ucbcocSDP_3C.btnSwitchCOM.Content = "正在打开串口";
                Common.switch_button_state(gbFunc, false);
                Thread thdOpenCOM = new Thread(OpenCOM);
                thdOpenCOM.IsBackground = true;
                thdOpenCOM.Start();
            }
            else
            {
                // This branch is reachable only after AfterInitProcess set the text to "关闭串口",
                // which happens only when thePrinter exists and found a port.
                thePrinter.CloseCOM();
                ucbcocSDP_3C.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(gbFunc, false);
                ucbcocSDP_3C.btnSwitchCOM.IsEnabled = true;
                Caption = title;
            }
        }

        /// <summary>
        /// Trims the text first, so whitespace-only input counts as empty. A non-empty barcode
        /// enables gbFunc whether or not a port is open. For example, "A1" sends later logs to
        /// "SDP_3C_条码A1检测日志.log".
        /// </summary>
        private void UcbcocSDP_3C_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            strBarCode = ucbcocSDP_3C.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                Common.switch_button_state(gbFunc, false);
            }
            else
            {
                Common.switch_button_state(gbFunc, true);
                logFileName = "SDP_3C_条码" + strBarCode + "检测日志.log";
            }
        }

        private void CtucSDP_3C_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            // Clears the selection for every button collected in listAllBtns.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        private void CtucSDP_3C_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            // Adds every button collected in listAllBtns to listSelect.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }

        /// <summary>
        /// Runs one cycle-test round, calling the selected buttons through TestInterface and
        /// waiting interval milliseconds.
        /// </summary>
        private void CtucSDP_3C_DoRealWorkEvent()
        {
            //虽然调用方式看上去很奇怪 但实际是可以执行的
            AutoTestCommon.TestInterface<SDP_3C>(listSelect, instance, interval);
        }

        /// <summary>
        /// Sets isStop, then waits on a background thread, polling isRunning about every
        /// millisecond. This keeps the UI thread free while the current round finishes. Only then
        /// does it marshal back through Dispatcher.Invoke to report.
        /// </summary>
        private void CtucSDP_3C_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            ctucSDP_3C.isStop = true;
            ctucSDP_3C.StopCircleTest();
            Thread thd = new Thread(new ThreadStart(
                () =>
                {
                    while (ctucSDP_3C.isRunning)
                    {
                        //如果正在运行，就等待ctus.isRunning变为False
                        //否则就直接进行界面线程调用
                        System.Threading.Thread.Sleep(1);
                    }
                    Dispatcher.Invoke(
                        new Action(() =>
                        {
                            // A port closed meanwhile (device unplugged) keeps the function
                            // buttons disabled.
                            Common.switch_button_state(gbFunc, thePrinter.IsFindCOM);
                            // Round counts live on the cycle-test control and are copied in before
                            // the summary is built.
                            testRslt.testCount = ctucSDP_3C.testCount;
                            testRslt.realTestCount = ctucSDP_3C.realTestCount;
                            // The summary is built from the reflected property list of testRslt,
                            // logged, and then shown.
                            string msg = ctucSDP_3C.PrintTestResult(ReflectCommon.GetClassProperties<TestResult>(testRslt));
                            log.WriteLog(logFileName, msg);
                            ctucSDP_3C.btnStopTest.IsEnabled = false;
                            MessageBox.Show(msg);
                        })
                    );
                }
            ));
            thd.IsBackground = true;
            thd.Start();
        }

        /// <summary>
        /// Needs a found port and at least one selected button. The combo box holds seconds, so "5"
        /// becomes 5000 ms; Int32.Parse throws on text that is not a number.
        /// </summary>
        private void CtucSDP_3C_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            //首先判断串口有没有打开
            if (!thePrinter.IsFindCOM)
            {
                MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                return;
            }

            //判断1轮中要操作方法的按钮有没有被选择，如果没有则不会进行循环测试
            if (!(listSelect.Count > 0))
            {
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
                return;
            }

            //启动循环测试时间间隔计数器
            interval = Int32.Parse(ctucSDP_3C.cbboxTestInterval.SelectedItem.ToString());
            interval *= 1000;

            //先将之前的记录清空
            testRslt = new TestResult();

            //首先禁用所有功能按钮
            Common.switch_button_state(gbFunc, false);
            // gbFunc is disabled for the whole run. The stop handler re-enables it.
            ctucSDP_3C.StartCircleTest();
        }

        /// <summary>
        /// Asks for confirmation only when the close was not requested by WM_CLOSE_CHILD; answering
        /// No cancels the close. RemoveHook works with a new delegate because delegates for the
        /// same method and target compare equal.
        /// </summary>
        private void SDP_3C_Closing(object sender, CancelEventArgs e)
        {
            if (this.closeSelf)
            {
                MessageBoxResult result = MessageBox.Show("确定要关闭SDP_3C测试工具?", "提示", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                Common.FlushMemory();
            }
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }
            HwndSource source = HwndSource.FromVisual(this) as HwndSource;
            source.RemoveHook(new HwndSourceHook(WndProc));
        }
        #endregion

        #region 功能按钮
        /// <summary>
        /// 复位系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnResetSystem_Click(object sender, RoutedEventArgs e)
        {
            // When SwitchBtn returns true the click ends here without talking to the device or
            // touching the counters.
            try
            {
                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnResetSystem))
                {
                    return;
                }

                //复位系统
                bool rslt = thePrinter.ResetSystem().TheBool;

                //计算成功和失败
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetSystem, rslt, logFileName, "成功", "失败");

                //显示信息
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, msg);

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnResetSystem);
            }
            catch (Exception ex)
            {
                // Button text may end with "√". It is stripped so the error message names only the
                // function.
                string funcName = Common.RemoveLastChar(Common.GetBtnText(btnResetSystem), "√");
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, funcName + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 打开、关闭导光灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchLight_Click(object sender, RoutedEventArgs e)
        {
            // Light numbers are passed to the device as strings: "2" here, "1" for the paper-exit
            // light, "3" for the card light.
            LightOperate(btnSwitchLight, "2");
        }

        /// <summary>
        /// 打开、关闭取纸口灯
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchGetPaperLed_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSwitchGetPaperLed, "1");
        }

        /// <summary>
        /// Shared by the three light buttons. name is computed inside the try, so if GetBtnText
        /// throws, the error message has an empty name.
        /// </summary>
        private void LightOperate(Button btn, string lightNumber)
        {
            string name = "";
            try
            {
                name = Common.RemoveLastChar(Common.GetBtnText(btn), "√");

                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btn))
                {
                    return;
                }

                TurnOnOffLight(btn, lightNumber);

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, name + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// The button text acts as the state. Text starting with "开" means the next action is
        /// switching on. For example, "开导光灯" calls TurnOnLight and becomes "关导光灯". The first
        /// character flips whatever the result, but not when the device call throws, because
        /// SetBtnText is then skipped. Both directions report IsLight as the result.
        /// </summary>
        private void TurnOnOffLight(Button btn, string lightNumber)
        {
            string btnName = string.Empty;
            string msg = string.Empty;
            btnName = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btn), "√");
            if (btnName.StartsWith("开"))
            {
                msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn, thePrinter.TurnOnLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "关" + btnName.Substring(1));
            }
            else
            {
                msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn, thePrinter.TurnOffLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "开" + btnName.Substring(1));
            }
            Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, msg);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnInit))
                {
                    return;
                }

                // Unlike the ink, paper and sensor queries, this count goes entirely through
                // CalculTestCount.
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnInit, thePrinter.Init().TheBool, logFileName, "成功", "失败");

                //显示信息
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, msg);

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnInit);
            }
            catch (Exception ex)
            {
                string funcName = Common.RemoveLastChar(Common.GetBtnText(btnInit), "√");
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, funcName + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 查询墨水状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInk_Click(object sender, RoutedEventArgs e)
        {
            // Counts by hand: the total before the device call, success only after logging,
            // failure in the catch.
            try
            {
                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnInk))
                {
                    return;
                }
                //测试加1
                testRslt.InkCount++;

                var listInkInfo = thePrinter.GetInkInfo();

                string inkInfo = "墨水情况测试：\r\n";
                // Cartridges are numbered from 1 while the list is indexed from 0. Two entries
                // give "墨盒1" and "墨盒2".
                for (int i = 1; i <= listInkInfo.Count; i++)
                {
                    inkInfo += string.Format("墨盒{0}：{1}  ", i.ToString(), listInkInfo[i - 1].HasInk ? "有墨" : "无墨") + "\r\n";
                }

                log.WriteLog(logFileName, inkInfo);

                //成功加1
                testRslt.InkSuccessCount++;
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, inkInfo);

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnInk);
            }
            catch (Exception ex)
            {
                //失败计数器加1
                testRslt.InkFailCount++;
                string funcName = Common.RemoveLastChar(Common.GetBtnText(btnInk), "√");
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, funcName + "操作异常：" + ex.Message);
                log.WriteLog(logFileName, "查询墨水异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 刷新主窗口标题
        /// </summary>
        /// <param name="msg"></param>
        private void UpdateWindowTitle(string msg)
        {
            // Safe to call from background threads. From the UI thread, as in AfterInitProcess's
            // own Invoke, Dispatcher.Invoke runs the action at once.
            Dispatcher.Invoke(new Action(() =>
            {
                Caption = msg;
            }));
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Runs on the background thread started by Window_Loaded. A saved port is tried first;
            // if it is not found, the object is rebuilt with the parameterless constructor.
            try
            {
                string lastCom = Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(lastCom))//存在最后使用的串口路径
                {
                    this.thePrinter = new SDP_3C_Class(lastCom);
                    if (!this.thePrinter.IsFindCOM)
                    {
                        this.thePrinter = null;
                        this.thePrinter = new SDP_3C_Class();
                    }
                }
                else
                {
                    this.thePrinter = new SDP_3C_Class();
                }

                // Passing true keeps gbFunc disabled; the barcode handler enables it later.
                this.AfterInitProcess(true);
                Dispatcher.Invoke(new Action(() =>
                {
                    // The visual tree is read on the UI thread. Until this line runs, select-all
                    // handlers see a null listAllBtns.
                    listAllBtns = Common.GetChildObjects<Button>(gbFunc, typeof(Button));
                }));
                if (AutoTestCommon.GetCheckBoxValue(ctucSDP_3C.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }
            }
            catch (Exception ex)
            {
                // Disables the whole grid, not just gbFunc, but leaves the port and start buttons
                // usable so the user can retry.
                Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(this.title + "（串口：未找到）");
                    Common.switch_button_state(this.gridSDP_3C, false);
                    ucbcocSDP_3C.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_3C.btnSwitchCOM.Content = "打开串口";
                    ucbcocSDP_3C.btnStartWork.IsEnabled = true;
                }));
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                MessageBox.Show("初始化异常：" + ex.Message);
                //写异常日志
                log.WriteLog(logFileName, "初始化异常：" + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Init runs in the background so the window stays responsive during the search. The hook
        /// is added here because HwndSource.FromVisual needs the window to have a handle.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Thread thdFind = new Thread(new ThreadStart(this.Init));
            thdFind.IsBackground = true;
            thdFind.Start();

            HwndSource source = HwndSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// 查询纸盒状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGetPaper_Click(object sender, RoutedEventArgs e)
        {
            // Counts by hand like the ink query. Boxes are numbered i + 1, so the first entry is
            // "纸盒1".
            try
            {
                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnGetPaper))
                {
                    return;
                }

                //如果正常测试中只打开一个那继续下去方法按钮肯定无效的，否则可以正常进行方法按钮的检测
                //测试加1
                testRslt.GetPaperCount++;

                var listPaperInfo = thePrinter.GetPaperInfo();

                string boxInfo = "查询纸张测试：\r\n";

                for (int i = 0; i < listPaperInfo.Count; i++)
                {
                    boxInfo += string.Format("纸盒{0}：{1}  ",
                                                    (i + 1),
                                                    listPaperInfo[i].HasPaper ? "有纸" : "无纸") + "\r\n";
                }

                //成功加1
                testRslt.GetPaperSuccessCount++;
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, boxInfo);
                log.WriteLog(logFileName, boxInfo);

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnGetPaper);
            }
            catch (Exception ex)
            {
                //失败计数器加1
                testRslt.GetPaperFailCount++;
                string funcName = Common.RemoveLastChar(Common.GetBtnText(btnGetPaper), "√");
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, funcName + "操作异常：" + ex.Message);
                log.WriteLog(logFileName, "查询纸张异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Called from the Init and OpenCOM background threads, so all UI changes go through
        /// Dispatcher.Invoke. firstInit true keeps gbFunc disabled; false, from the open-port
        /// button, enables it. UsingCOM is written to LastComPath in both branches, even when no
        /// port was found.
        /// </summary>
        public void AfterInitProcess(bool firstInit)
        {
            //初始化成功
            if (this.thePrinter.IsFindCOM)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(this.title + "（串口：" + this.thePrinter.UsingCOM + "）");
                    if (firstInit)
                    {
                        Common.switch_button_state(this.gbFunc, false);
                    }
                    else
                    {
                        Common.switch_button_state(this.gbFunc, true);
                    }
                    ctucSDP_3C.btnStopTest.IsEnabled = false;
                    ucbcocSDP_3C.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_3C.btnSwitchCOM.Content = "关闭串口";
                    ucbcocSDP_3C.btnStartWork.IsEnabled = true;
                }));
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(this.title + "（串口：未找到）");
                    Common.switch_button_state(this.gbFunc, false);
                    ucbcocSDP_3C.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_3C.btnSwitchCOM.Content = "打开串口";
                    ucbcocSDP_3C.btnStartWork.IsEnabled = true;
                }));
                MessageBox.Show(this.thePrinter.Msg);
            }

            //写入最后使用的串口
            System.IO.File.WriteAllText(LastComPath, this.thePrinter.UsingCOM);
        }

        /// <summary>
        /// Reuses the existing device object through FindCOM. Only when none exists does it apply
        /// the same saved-port-then-fallback order as Init.
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                string lastCom = Common.GetLastCom(LastComPath);
                if (this.thePrinter == null)//设备对象尚未创建
                {
                    if (string.IsNullOrEmpty(lastCom))
                    {
                        this.thePrinter = new SDP_3C_Class();
                    }
                    else
                    {
                        this.thePrinter = new SDP_3C_Class(lastCom);
                        if (!this.thePrinter.IsFindCOM)
                        {
                            this.thePrinter = null;
                            this.thePrinter = new SDP_3C_Class();
                        }
                    }
                }
                else
                {
                    // lastCom may be empty here when no record file exists.
                    this.thePrinter.FindCOM(lastCom);
                }

                this.AfterInitProcess(false);
            }
            catch (Exception ex)
            {
                // On failure the port and start buttons are re-enabled so another attempt can be
                // made.
                Dispatcher.Invoke(new Action(() =>
                {
                    ucbcocSDP_3C.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_3C.btnSwitchCOM.Content = "打开串口";
                    ucbcocSDP_3C.btnStartWork.IsEnabled = true;
                }));
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                log.WriteLog(logFileName, "查找串口出错：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        private void btnSwitchCheckCardLight_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle path as the other lights, with light number "3".
            LightOperate(btnSwitchCheckCardLight, "3");
        }

        /// <summary>
        /// Each sensor becomes one line of "name：value".
        /// </summary>
        private void btnGetAllSensorStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnGetAllSensorStatus))
                {
                    return;
                }
                //如果正常测试中只打开一个那继续下去方法按钮肯定无效的，否则可以正常进行方法按钮的检测
                string msg = "查询所有传感器状态=>\r\n";
                //测试加1
                testRslt.GetAllSensorStatusCount++;

                List<SensorInfo> listSensorInfo = thePrinter.GetAllSensorStatusList();
                foreach (SensorInfo info in listSensorInfo)
                {
                    msg += info.SensorName + "：" + info.SensorStatusValue + "\r\n";
                }
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, msg);
                //成功加1
                testRslt.GetAllSensorStatusSuccessCount++;
                log.WriteLog(logFileName, msg);

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnGetAllSensorStatus);
            }
            catch (Exception ex)
            {
                //失败计数器加1
                testRslt.GetAllSensorStatusFailCount++;
                string funcName = Common.RemoveLastChar(Common.GetBtnText(btnGetAllSensorStatus), "√");
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, funcName + "操作异常：" + ex.Message);
                log.WriteLog(logFileName, "查询所有传感器状态异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Expects "system status|init status". For example, "待机|初始化完成" fills both lines. A reply
        /// without '|' makes index 1 throw, which the catch counts as a failure.
        /// </summary>
        private void btnGetBinderStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnGetBinderStatus))
                {
                    return;
                }
                //如果正常测试中只打开一个那继续下去方法按钮肯定无效的，否则可以正常进行方法按钮的检测
                //测试加1
                testRslt.GetBinderStatusCount++;

                string msg = "查询装订装置状态=>\r\n";
                string status = thePrinter.GetBinderAllStatus();
                msg += "（1）装订系统状态：" + status.Split('|')[0] + "，\r\n（2）初始化完成状态：" + status.Split('|')[1];
                //成功加1
                testRslt.GetBinderStatusSuccessCount++;
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, msg);

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnGetBinderStatus);
            }
            catch (Exception ex)
            {
                //失败计数器加1
                testRslt.GetBinderStatusFailCount++;
                string funcName = Common.RemoveLastChar(Common.GetBtnText(btnGetBinderStatus), "√");
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, funcName + "操作异常：" + ex.Message);
                log.WriteLog(logFileName, "查询装订装置状态异常：" + ex.Message);
            }
        }

        private void btnBind_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnBind))
                {
                    return;
                }

                // Checks readiness before binding. Only the exact pair "待机" and "初始化完成" lets the
                // bind run. Otherwise the handler returns without counting and without calling
                // JudgeCirTestingBtnStatus.
                string[] res = thePrinter.GetBinderAllStatus().Split('|');
                if (res.Length == 0)
                {
                    Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, "查询装订装置状态异常！\r\n");
                }
                if (res[0] != "待机" || res[1] != "初始化完成")
                {
                    Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, "装订装置未就绪，不执行本次装订动作！\r\n");
                    return;
                }

                // A false result is labelled "装订系统异常" rather than "失败".
                string msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnBind, thePrinter.Bind().TheBool, logFileName, "成功", "装订系统异常");
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, msg + "\r\n");

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnBind);
            }
            catch (Exception ex)
            {
                string funcName = Common.RemoveLastChar(Common.GetBtnText(btnBind), "√");
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, funcName + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// GetAllSensorStatus fills sBadSensor through ref. On failure its '|'-separated names are
        /// listed one per line, so "A|B" adds two lines.
        /// </summary>
        private void btnCheckSensorStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string msg = string.Empty;
                string sBadSensor = string.Empty;

                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnCheckSensorStatus))
                {
                    return;
                }
                BoolInfo result = thePrinter.GetAllSensorStatus(ref sBadSensor);
                //如果正常测试中只打开一个那继续下去方法按钮肯定无效的，否则可以正常进行方法按钮的检测
                msg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnCheckSensorStatus, result.TheBool, logFileName, "状态正常", "状态异常");

                if (result.TheBool == false)
                {
                    msg += "，异常传感器=>\r\n";
                    string[] arr = sBadSensor.Split('|');
                    foreach (string item in arr)
                    {
                        msg += item + "\r\n";
                    }
                }
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, msg);

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnCheckSensorStatus);
            }
            catch (Exception ex)
            {
                string funcName = Common.RemoveLastChar(Common.GetBtnText(btnCheckSensorStatus), "√");
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, funcName + "操作异常：" + ex.Message);
            }
        }

        private void btnGetBinderNailCountStatus_Click(object sender, RoutedEventArgs e)
        {
            // name is computed outside the try, so an exception from GetBtnText here is not caught
            // by this handler.
            string name = Common.RemoveLastChar(Common.GetBtnText(btnGetBinderNailCountStatus), "√");
            try
            {
                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnGetBinderNailCountStatus))
                {
                    return;
                }

                string str = "";
                //如果正常测试中只打开一个那继续下去方法按钮肯定无效的，否则可以正常进行方法按钮的检测
                BoolInfo result = thePrinter.GetBinderNailCountStatus();
                // The device result selects the label: true reads "有钉", false reads "无钉".
                str = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnGetBinderNailCountStatus, result.TheBool, logFileName, "有钉", "无钉");

                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, str);
                log.WriteLog(logFileName, name+str);

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnGetBinderNailCountStatus);
            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, name + "操作异常：" + ex.Message);
                log.WriteLog(logFileName, name + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Same text toggle as TurnOnOffLight: "开" calls OpenBlower and the text flips to "关", and
        /// back again.
        /// </summary>
        private void btnSwitchBlower_Click(object sender, RoutedEventArgs e)
        {
            string name = Common.RemoveLastChar(Common.GetBtnText(btnSwitchBlower), "√");
            try
            {
                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnSwitchBlower))
                {
                    return;
                }
                //如果正常测试中只打开一个那继续下去方法按钮肯定无效的，否则可以正常进行方法按钮的检测
                string str = "";
                BoolInfo result = null;
                if (name.StartsWith("开"))
                {
                    result = thePrinter.OpenBlower();
                    str = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnSwitchBlower, result.TheBool, logFileName, "成功", "失败");
                    Common.SetBtnText(btnSwitchBlower, "关" + name.Substring(1));
                }
                else
                {
                    result = thePrinter.CloseBlower();
                    str = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnSwitchBlower, result.TheBool, logFileName, "成功", "失败");
                    Common.SetBtnText(btnSwitchBlower, "开" + name.Substring(1));
                }

                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, str);
                log.WriteLog(logFileName, name + str);

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnSwitchBlower);
            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, name + "操作异常：" + ex.Message);
                log.WriteLog(logFileName, name + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Same text toggle for manual mode, using OpenBinderManualMode and CloseBinderManualMode.
        /// </summary>
        private void btnSwitchBinderManualMode_Click(object sender, RoutedEventArgs e)
        {
            string name = Common.RemoveLastChar(Common.GetBtnText(btnSwitchBinderManualMode), "√");
            try
            {
                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnSwitchBinderManualMode))
                {
                    return;
                }
                //如果正常测试中只打开一个那继续下去方法按钮肯定无效的，否则可以正常进行方法按钮的检测
                string str = "";
                BoolInfo result = null;
                if (name.StartsWith("开"))
                {
                    result = thePrinter.OpenBinderManualMode();
                    str = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnSwitchBinderManualMode, result.TheBool, logFileName, "成功", "失败");
                    Common.SetBtnText(btnSwitchBinderManualMode, "关" + name.Substring(1));
                }
                else
                {
                    result = thePrinter.CloseBinderManualMode();
                    str = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnSwitchBinderManualMode, result.TheBool, logFileName, "成功", "失败");
                    Common.SetBtnText(btnSwitchBinderManualMode, "开" + name.Substring(1));
                }

                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, str);
                log.WriteLog(logFileName, name + str);

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnSwitchBinderManualMode);
            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, name + "操作异常：" + ex.Message);
                log.WriteLog(logFileName, name + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Counts by hand. A returned result counts as success whichever mode it reports; only an
        /// exception counts as failure.
        /// </summary>
        private void btnGetBinderMode_Click(object sender, RoutedEventArgs e)
        {
            string name = Common.RemoveLastChar(Common.GetBtnText(btnGetBinderMode), "√");
            try
            {
                //先进行循环测试检测
                if (ctucSDP_3C.SwitchBtn(listSelect, btnGetBinderMode))
                {
                    return;
                }
                //如果正常测试中只打开一个那继续下去方法按钮肯定无效的，否则可以正常进行方法按钮的检测
                //测试加1
                testRslt.GetBinderModeCount++;
                string str = name + "：";
                BoolInfo result = thePrinter.GetBinderMode();
                // true means manual mode.
                str += result.TheBool ? "手动模式" : "自动模式";

                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, str);
                log.WriteLog(logFileName, name + str);
                testRslt.GetBinderModeSuccessCount++;

                //循环测试相关，如果该按钮在循环测试中，则禁用该按钮等待下次测试，否则就启用该按钮以免影响正常测试操作
                ctucSDP_3C.JudgeCirTestingBtnStatus(listSelect, btnGetBinderMode);
            }
            catch (Exception ex)
            {
                testRslt.GetBinderModeFailCount++;
                Common.UpdateMsgTxt(UsrCtlShowMsg.lbMsg, name + "操作异常：" + ex.Message);
                log.WriteLog(logFileName, name + "操作异常：" + ex.Message);
            }
        }
    }
}
