/*
 * Runs an interactive WPF test window for an SDP_7B device over a serial port, with one button per
 * device function (five lights, paper box, person-in-front sensor, system reset) and a TestResult
 * tally of tries, successes and failures. On load a background thread finds the port, trying the
 * port name saved in a text file first, and a window hook watches device-removal messages so that
 * unplugging the port in use closes it. The function group stays off until a barcode is entered,
 * and the barcode also renames the log file. Selected buttons can be replayed in a timed loop
 * through the ctucSDP_7B control, and stopping it logs and shows the tallied results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Windows.Interop;

using JuDingPrinter.Interface;
using JuDingPrinter;
using JuDingPrinter.Common;
using JuDingPrinter.SDP_7B;

using MessageBox = System.Windows.MessageBox;

namespace testInterface
{
    /// <summary>
    /// SDP_7B.xaml 的交互逻辑
    /// </summary>
    public partial class SDP_7B : ChildWindow
    {
        #region 字段属性

        /// <summary>
        /// Log file name used by every WriteLog call here; UcbcocSDP_7B_InputBarCodeEvent replaces
        /// it with a name that embeds the barcode.
        /// </summary>
        private string logFileName = "SDP_7B检测日志.log";
        /// <summary>
        /// Text file next to the executable that holds the last port name used; AfterInitProcess
        /// writes it and Init and OpenCOM read it back.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_7B_LastUsingCom.txt";
        private string title = "SDP_7B 测试工具 V1.4";

        /// <summary>
        /// Whether closing asks for confirmation; WndProc clears it when the WM_CLOSE_CHILD message
        /// arrives, so that close skips the prompt.
        /// </summary>
        bool closeSelf = true;
        bool isStop = false;

        /// <summary>
        /// Device object shared by the UI thread, the Init and OpenCOM background threads and
        /// WndProc; it stays null until a port search has run.
        /// </summary>
        SDP_7B_Class thePrinter = null;
        /// <summary>
        /// Delay between looped tests in milliseconds; StartCircleTest overwrites the 5000 default
        /// from the combo box.
        /// </summary>
        private int interval = 5000;

        private List<Button> listSelect = new List<Button>();

        /// <summary>
        /// Static, so every SDP_7B window in the process shares the last barcode entered.
        /// </summary>
        private static string strBarCode = string.Empty;

        TestResult testRslt = new TestResult();

        public SDP_7B instance = null;
        private List<Button> listAllBtns = null;

        /// <summary>
        /// Handle and size captured in the constructor; the handle is whatever window is in the
        /// foreground at that moment.
        /// </summary>
        public IntPtr childHwnd;
        public double childWidth;
        public double childHeight;

        /// <summary>
        /// Standard Windows device-change message and event codes; only the removal-complete event
        /// with a port-type header reaches the port check in WndProc.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x219;
        public const int DBT_DEVICEARRIVAL = 0x8000;
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;
        public const uint DBT_DEVTYP_PORT = 0x00000003;

        /// <summary>
        /// Message number that WndProc treats as a close request from outside, turning off the
        /// confirmation prompt.
        /// </summary>
        private static int WM_CLOSE_CHILD = 170;

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();

        #endregion

        #region 构造函数

        /// <summary>
        /// Wires the looped-test and barcode/port control events and starts with the caption
        /// showing a port search and the function group passed false; the actual search begins in
        /// Window_Loaded.
        /// </summary>
        public SDP_7B()
        {
            InitializeComponent();

            this.Closing += SDP_7B_Closing;

            this.Caption = "自动寻找串口中...";
            Common.switch_button_state(gbFunc, false);

            childHwnd = GetForegroundWindow();
            childWidth = this.Width;
            childHeight = this.Height;
            ctucSDP_7B.StartCircleTestEvent += CtucSDP_7B_StartCircleTestEvent;
            ctucSDP_7B.StopCircleTestEvent += CtucSDP_7B_StopCircleTestEvent;
            ctucSDP_7B.DoRealWorkEvent += CtucSDP_7B_DoRealWorkEvent;
            ctucSDP_7B.SelectAllEvent += CtucSDP_7B_SelectAllEvent;
            ctucSDP_7B.UnSelectAllEvent += CtucSDP_7B_UnSelectAllEvent;

            ucbcocSDP_7B.InputBarCodeEvent += UcbcocSDP_7B_InputBarCodeEvent;
            ucbcocSDP_7B.SwitchComEvent += UcbcocSDP_7B_SwitchComEvent;
        }

        /// <summary>
        /// The button text tells the state: text starting with "打开" means no port is open, so it
        /// opens on a background thread, keeping the button disabled until AfterInitProcess or
        /// OpenCOM's error path enables it again; any other text closes the port synchronously and
        /// resets the button and caption.
        /// </summary>
        private void UcbcocSDP_7B_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            var btntext = ucbcocSDP_7B.btnSwitchCOM.Content.ToString();
            if (btntext.StartsWith("打开"))
            {
                ucbcocSDP_7B.btnSwitchCOM.IsEnabled = false;

                ucbcocSDP_7B.btnSwitchCOM.Content = "正在打开串口";
                Common.switch_button_state(gbFunc, false);

                Thread th = new Thread(OpenCOM);
                th.IsBackground = true;
                th.Start();
            }
            else
            {
                thePrinter.CloseCOM();
                ucbcocSDP_7B.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(gbFunc, false);
                ucbcocSDP_7B.btnSwitchCOM.IsEnabled = true;
                this.Caption = title;
            }
        }

        /// <summary>
        /// A blank or whitespace-only barcode shows a prompt and leaves the function group off; any
        /// other value turns the group on and renames the log, e.g. barcode "A1" gives
        /// "SDP_7B_条码A1检测日志.log".
        /// </summary>
        private void UcbcocSDP_7B_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            strBarCode = ucbcocSDP_7B.txtBarCode.Text.Trim();
            if (String.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = String.Empty;
                Common.switch_button_state(gbFunc, false);
                ucbcocSDP_7B.btnStartWork.IsEnabled = true;
            }
            else
            {
                Common.switch_button_state(gbFunc, true);
                ucbcocSDP_7B.btnStartWork.IsEnabled = true;

                logFileName = "SDP_7B_条码" + strBarCode + "检测日志.log";
            }
        }

        private void CtucSDP_7B_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        private void CtucSDP_7B_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }
        /// <summary>
        /// Called by the loop control for each round; replays the buttons in listSelect using the
        /// current interval.
        /// </summary>
        private void CtucSDP_7B_DoRealWorkEvent()
        {
            AutoTestCommon.TestInterface<SDP_7B>(listSelect, instance, this.interval);
        }
        /// <summary>
        /// Stopping runs in two stages: the flags are set here, then a background thread polls
        /// isRunning every 1 ms so the UI thread is not blocked while the current round finishes,
        /// and only afterwards updates the UI through the Dispatcher. WndProc calls this with null
        /// sender and args, which the handler never reads.
        /// </summary>
        private void CtucSDP_7B_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            ctucSDP_7B.isStop = true;
            ctucSDP_7B.StopCircleTest();

            Thread stopCirTestThread = new Thread(() =>
            {
                while (ctucSDP_7B.isRunning)
                {
                    Thread.Sleep(1);
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Common.switch_button_state(gridSDP_7B, true);
                    // A port closed meanwhile (device unplugged) keeps the function buttons disabled.
                    Common.switch_button_state(gbFunc, thePrinter.IsFindCOM);
                    // Copies the planned and actual round counts into testRslt so that they are
                    // included in the printed result list.
                    testRslt.testCount = ctucSDP_7B.testCount;
                    testRslt.realTestCount = ctucSDP_7B.realTestCount;
                    //获取测试结果 流水号和结果
                    string theRslt = ctucSDP_7B.PrintTestResult(ReflectCommon.GetClassProperties<TestResult>(testRslt));
                    log.WriteLog(logFileName, theRslt);
                    ctucSDP_7B.btnStopTest.IsEnabled = false;
                    MessageBox.Show(theRslt);
                }));
            });
            stopCirTestThread.IsBackground = true;
            stopCirTestThread.Start();
        }

        /// <summary>
        /// Refuses to start when no port was found or no button is selected; otherwise it reads the
        /// interval in seconds, resets the tallies and passes false for the whole grid before
        /// starting the loop.
        /// </summary>
        private void CtucSDP_7B_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            //如果没有找到串口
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
            //获取当前间隔时间
            this.interval = int.Parse(ctucSDP_7B.cbboxTestInterval.SelectedItem.ToString());
            // Seconds to milliseconds, e.g. choosing "3" gives 3000.
            interval = interval * 1000;

            // A fresh TestResult so each loop run counts from zero.
            testRslt = new TestResult();
            Common.switch_button_state(gridSDP_7B, false);
            ctucSDP_7B.StartCircleTest();
        }
        #endregion

        #region 窗口关闭与Loaded事件
        /// <summary>
        /// With closeSelf set the user must confirm, and answering No cancels the close; after a
        /// confirmed or external close the port is closed and the message hook is removed.
        /// RemoveHook with a new delegate removes the one added in Window_Loaded because delegates
        /// on the same target and method compare equal.
        /// </summary>
        private void SDP_7B_Closing(object sender, CancelEventArgs e)
        {
            if (closeSelf)
            {
                MessageBoxResult result = MessageBox.Show("确定要关闭SDP_7B测试工具?", "提示", MessageBoxButton.YesNo);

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
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.RemoveHook(new HwndSourceHook(WndProc));
        }
        /// <summary>
        /// Hook on this window's messages. It always returns IntPtr.Zero and never sets handled, so
        /// WPF still processes every message. Any exception is shown in lbMsg instead of escaping
        /// the hook.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                if (msg == WM_CLOSE_CHILD)
                {
                    closeSelf = false;
                }

                //接收设备拔插消息，并进行串口检测
                if (msg == WM_DEVICE_CHANGE)
                {
                    // Only removal-complete events go further; arrivals and all other device
                    // events are ignored here.
                    if (wParam.ToInt32() != DBT_DEVICE_REMOVE_COMPLETE)
                    {
                        return IntPtr.Zero;
                    }

                    // Reads just the common header to learn the device type before treating lParam
                    // as a port broadcast.
                    DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(
                        lParam, typeof(DEV_BROADCAST_HDR));

                    if (hdr.dbch_devicetype != DBT_DEVTYP_PORT)
                    {
                        return IntPtr.Zero;
                    }

                    //通行证打印机未初始化，对象为空
                    if (thePrinter == null)
                    {
                        return IntPtr.Zero;
                    }

                    // The port name string starts right after the fixed three-uint header of
                    // DEV_BROADCAST_PORT (12 bytes), so its offset is lParam + 12, taken on the
                    // whole 64-bit pointer.
                    string sComPort = Marshal.PtrToStringUni(new IntPtr(lParam.ToInt64() + Marshal.SizeOf(
                        typeof(DEV_BROADCAST_PORT_Fixed)))
                        );

                    //不是自身正在使用的串口，则退出
                    if (sComPort != thePrinter.UsingCOM)
                    {
                        // A removed port whose name differs from the one in use, such as COM5
                        // while COM3 is open, leaves the device untouched.
                        return IntPtr.Zero;
                    }

                    //如果查找到了串口，说明正在使用的串口被拔出，关闭自身的串口
                    if (thePrinter.IsFindCOM)
                    {
                        // A running loop is stopped first so its rounds do not call the device
                        // after the port is closed.
                        if (ctucSDP_7B.isCircleTesting)
                        {
                            CtucSDP_7B_StopCircleTestEvent(null, null);
                        }
                        Common.UpdateMsgTxt(ucsmSDP_7B.lbMsg, "串口设备被拔出，自动关闭串口！");
                        thePrinter.CloseCOM();

                        ucbcocSDP_7B.btnSwitchCOM.Content = "打开串口";
                        Common.switch_button_state(gbFunc, false);
                        ucbcocSDP_7B.btnSwitchCOM.IsEnabled = true;
                        this.Caption = title;
                    }
                    else
                    {
                        Common.UpdateMsgTxt(ucsmSDP_7B.lbMsg, "串口设备被拔出！");
                    }
                }

            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(ucsmSDP_7B.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Marshals a caption change onto the UI thread; when already on that thread, Invoke runs
        /// the action at once.
        /// </summary>
        private void UpdateWindowTitle(string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Caption = msg;
            }));
        }
        /// <summary>
        /// Runs on the background thread started in Window_Loaded. The saved port is tried first;
        /// if it is missing or the device is not found there, the parameterless SDP_7B_Class
        /// constructor is used instead.
        /// </summary>
        private void Init()
        {
            try
            {
                //查找串口
                string theLastCom = Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(theLastCom))
                {
                    thePrinter = new SDP_7B_Class(theLastCom);
                    if (!thePrinter.IsFindCOM)
                    {
                        thePrinter = null;
                        thePrinter = new SDP_7B_Class();
                    }
                }
                else
                {
                    thePrinter = new SDP_7B_Class();
                }

                // true means first start: on success the function group stays off until a barcode
                // is entered.
                AfterInitProcess(true);

                // Select-all and the startup pre-selection cover only these six buttons; the paper
                // box and person-in-front buttons are not among them.
                listAllBtns = new List<Button>() {btnGetCardExportLight,btnReceiptExportLight
                ,btnIDCardLight,btnLightGuidePanelLight,btnPwdKeyBoardLight,btnResetSystem};

                //全选
                if (AutoTestCommon.GetCheckBoxValue(ctucSDP_7B.chbSelectAll))
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
            }
            catch (Exception ex)
            {
                // On failure the grid is passed false, the port button offers "打开串口" again and the
                // saved port file is handed to DeleteComRecordFile.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(gridSDP_7B, false);
                    ucbcocSDP_7B.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7B.btnSwitchCOM.Content = "打开串口";
                }));
                MessageBox.Show("初始化异常：" + ex.Message);
                Common.DeleteComRecordFile(LastComPath, ex.Message);
            }
        }
        /// <summary>
        /// The port search goes to a background thread so the window can appear while the device is
        /// probed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //查找串口
            Thread initComThread = new Thread(Init);
            initComThread.IsBackground = true;
            initComThread.Start();


            //注册回调，截获系统消息
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            // The HwndSource exists once the window is loaded, so the hook is added here rather
            // than in the constructor.
            source.AddHook(new HwndSourceHook(WndProc));
        }

        #endregion

        #region 7280纸盒检测
        /// <summary>
        /// Reads which paper boxes have paper and lists them one per line. The try count rises
        /// before the device call, and success is counted only after GetPaperInfo and the log write
        /// both return; any exception counts as a failure instead.
        /// </summary>
        private void btnPaper7280_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When SwitchBtn returns true the handler returns before touching the device.
                if (ctucSDP_7B.SwitchBtn(listSelect, btnPaper7280))
                {
                    return;
                }

                // Drops everything from the check mark on, e.g. "纸盒检测√" becomes "纸盒检测".
                string theText = Common.GetBtnText(btnPaper7280);
                if (theText.EndsWith("√"))
                {
                    theText = theText.Substring(0, theText.IndexOf('√'));

                }
                string showMsg = theText + "测试：\r\n";


                testRslt.paper7280Count++;
                List<PaperBoxInfo> lstPaperBoxInfo = thePrinter.GetPaperInfo();
                foreach (PaperBoxInfo p in lstPaperBoxInfo)
                {
                    showMsg += string.Format("纸盒{0}:{1}\r\n", p.BoxNumber, p.HasPaper ? "有纸" : "无纸");
                }
                log.WriteLog(logFileName, showMsg);
                testRslt.paper7280SuccessCount++;

                Common.UpdateMsgTxt(ucsmSDP_7B.lbMsg, showMsg);

                ctucSDP_7B.JudgeCirTestingBtnStatus(listSelect, btnPaper7280);
            }
            catch (Exception ex)
            {
                testRslt.paper7280FailCount++;
                log.WriteLog(logFileName, "获取纸盒7280异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmSDP_7B.lbMsg, "获取纸盒7280异常：" + ex.Message);
            }
        }

        #endregion

        #region 机前站人测试
        /// <summary>
        /// The sensor result goes to CalculTestCount with the labels "有人" and "无人", which builds
        /// the message shown.
        /// </summary>
        private void btnIsSomeStandFront_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_7B.SwitchBtn(listSelect, btnIsSomeStandFront))
                {
                    return;
                }

                string showMsg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnIsSomeStandFront,
                    thePrinter.IsSomeoneStandFront().TheBool, logFileName, "有人", "无人");
                Common.UpdateMsgTxt(ucsmSDP_7B.lbMsg, showMsg + "\r\n");

                ctucSDP_7B.JudgeCirTestingBtnStatus(listSelect, btnIsSomeStandFront);
            }
            catch (Exception ex)
            {
                string btnText = Common.RemoveLastChar(Common.GetBtnText(btnIsSomeStandFront), "√");
                Common.UpdateMsgTxt(ucsmSDP_7B.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        #endregion

        #region 系统复位测试
        /// <summary>
        /// Same flow as the sensor test, labelling the reset result "成功" or "失败".
        /// </summary>
        private void btnResetSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_7B.SwitchBtn(listSelect, btnResetSystem))
                {
                    return;
                }

                string showMsg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetSystem,
                    thePrinter.ResetSystem().TheBool, logFileName, "成功", "失败");
                Common.UpdateMsgTxt(ucsmSDP_7B.lbMsg, showMsg + "\r\n");

                ctucSDP_7B.JudgeCirTestingBtnStatus(listSelect, btnResetSystem);
            }
            catch (Exception ex)
            {
                string btnText = Common.RemoveLastChar(Common.GetBtnText(btnResetSystem), "√");
                Common.UpdateMsgTxt(ucsmSDP_7B.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }


        #endregion

        #region 开灯关灯的方法
        /// <summary>
        /// The first character of the button text picks the action and is swapped afterwards, so
        /// successive clicks alternate. For example "开取卡口灯√" is stripped to "开取卡口灯", the light is
        /// turned on and the text becomes "关取卡口灯"; the next click turns it off and restores "开".
        /// </summary>
        private void TurnOnOffLight(Button btn, string lightNumber)
        {
            string btnText = string.Empty;
            string showMsg = string.Empty;

            btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btn), "√");
            if (btnText.StartsWith("开"))
            {

                showMsg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn,
                    thePrinter.TurnOnLight(lightNumber).IsLight, logFileName, "成功", "失败");
                // The new text is built from the stripped text, so it carries no check mark.
                Common.SetBtnText(btn, "关" + btnText.Substring(1));
            }
            else
            {
                showMsg = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn,
                    thePrinter.TurnOffLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "开" + btnText.Substring(1));
            }
            Common.UpdateMsgTxt(ucsmSDP_7B.lbMsg, showMsg + "\r\n");
        }

        #endregion

        #region 取卡口灯点击事件
        private void btnGetCardExportLight_Click(object sender, RoutedEventArgs e)
        {

            LightOperate(btnGetCardExportLight, "1");
        }

        /// <summary>
        /// Shared by the five light buttons, each passing its own number "1" to "5". The text is
        /// read before SwitchBtn so that an error message can name the button.
        /// </summary>
        private void LightOperate(Button btn, string lightNumber)
        {
            string btnText = "";
            try
            {
                btnText = Common.RemoveLastChar(Common.GetBtnText(btn), "√");
                if (ctucSDP_7B.SwitchBtn(listSelect, btn))
                {
                    return;
                }

                TurnOnOffLight(btn, lightNumber);

                ctucSDP_7B.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(ucsmSDP_7B.lbMsg, btnText + "操作异常：" + ex.Message);
            }

        }
        #endregion

        #region 凭条出口灯点击事件
        private void btnReceiptExportLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnReceiptExportLight, "2");
        }

        #endregion

        #region 身份证入口灯点击事件
        private void btnIDCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnIDCardLight, "3");
        }

        #endregion

        #region 导光板灯
        private void btnLightGuidePanelLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnLightGuidePanelLight, "4");
        }


        #endregion

        #region 密码键盘灯
        private void btnPwdKeyBoardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnPwdKeyBoardLight, "5");
        }

        #endregion

        /// <summary>
        /// Shows every string from ReflectCommon.GetClassProperties for the current tallies, one
        /// per line.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            string mess = string.Empty;

            var allProps = ReflectCommon.GetClassProperties<TestResult>(testRslt);
            foreach (string s in allProps)
            {
                mess += s + "\r\n";
            }
            MessageBox.Show(mess);
        }

        /// <summary>
        /// Called from Init with true and from OpenCOM with false, and sets up the UI through the
        /// Dispatcher because both run on background threads. On success the caption shows the
        /// port; the function group is turned on only when reopening, since a first start waits for
        /// a barcode. The port in use is then saved to LastComPath whether or not a port was found.
        /// </summary>
        public void AfterInitProcess(bool firstInit)
        {
            if (thePrinter.IsFindCOM)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：" + thePrinter.UsingCOM + "）");
                    if (firstInit)
                    {
                        Common.switch_button_state(gbFunc, false);
                    }
                    else
                    {
                        Common.switch_button_state(gbFunc, true);
                    }
                    ctucSDP_7B.btnStopTest.IsEnabled = false;
                    ucbcocSDP_7B.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7B.btnSwitchCOM.Content = "关闭串口";
                    ucbcocSDP_7B.btnStartWork.IsEnabled = true;
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(gbFunc, false);
                    ucbcocSDP_7B.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7B.btnSwitchCOM.Content = "打开串口";
                    ucbcocSDP_7B.btnStartWork.IsEnabled = true;
                }));

                // Shows the device's message text when no port was found.
                MessageBox.Show(thePrinter.Msg);
            }

            //记录使用过的串口
            File.WriteAllText(LastComPath, thePrinter.UsingCOM);
        }

        /// <summary>
        /// Background work for the open-port button. Without a device object it tries the saved
        /// port and falls back like Init; with one it reuses the object and calls FindCOM with the
        /// saved port name.
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                //查找串口
                string theLastCom = Common.GetLastCom(LastComPath);

                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(theLastCom))
                    {
                        thePrinter = new SDP_7B_Class(theLastCom);
                        if (!thePrinter.IsFindCOM)
                        {
                            thePrinter = null;
                            thePrinter = new SDP_7B_Class();
                        }
                    }
                    else
                    {
                        thePrinter = new SDP_7B_Class();
                    }
                }
                else
                {
                    thePrinter.FindCOM(theLastCom);
                }


                // false turns the function group on after a successful reopen.
                AfterInitProcess(false);
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ucbcocSDP_7B.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7B.btnSwitchCOM.Content = "打开串口";
                    ucbcocSDP_7B.btnStartWork.IsEnabled = true;
                }));

                // After an error the saved port file is handed to DeleteComRecordFile and the
                // error is logged and shown.
                Common.DeleteComRecordFile(LastComPath, ex.Message);

                log.WriteLog(logFileName, "查找串口出错：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        #region 测试结果
        /// <summary>
        /// Tallies per function, as Count, SuccessCount and FailCount properties, plus the planned
        /// and actual round counts. Each Description text is Chinese and names its property.
        /// </summary>
        public class TestResult
        {
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }

            [Description("取卡口灯测试次数")]
            public int cardExportLightCount { get; set; }
            [Description("取卡口灯测试成功次数")]
            public int cardExportLightSuccessCount { get; set; }
            [Description("取卡口灯测试失败次数")]
            public int cardExportLightFailCount { get; set; }

            [Description("凭条出口灯测试次数")]
            public int receiptExportLightCount { get; set; }
            [Description("凭条出口灯测试成功次数")]
            public int receiptExportLightSuccessCount { get; set; }
            [Description("凭条出口灯测试失败次数")]
            public int receiptExportLightFailCount { get; set; }

            [Description("身份证入口灯测试次数")]
            public int IDCardLightCount { get; set; }
            [Description("身份证入口灯测试成功次数")]
            public int IDCardLightSuccessCount { get; set; }
            [Description("身份证入口灯测试失败次数")]
            public int IDCardLightFailCount { get; set; }

            [Description("导光板灯测试次数")]
            public int lightGuidePanelLightCount { get; set; }
            [Description("导光板灯测试成功次数")]
            public int lightGuidePanelLightSuccessCount { get; set; }
            [Description("导光板灯测试失败次数")]
            public int lightGuidePanelLightFailCount { get; set; }

            [Description("密码键盘灯测试次数")]
            public int pwdKeyBoardLightCount { get; set; }
            [Description("密码键盘灯测试成功次数")]
            public int pwdKeyBoardLightSuccessCount { get; set; }
            [Description("密码键盘灯测试失败次数")]
            public int pwdKeyBoardLightFailCount { get; set; }

            [Description("纸盒7280测试次数")]
            public int paper7280Count { get; set; }
            [Description("纸盒7280测试成功次数")]
            public int paper7280SuccessCount { get; set; }
            [Description("纸盒7280测试失败次数")]
            public int paper7280FailCount { get; set; }

            [Description("机前站人测试次数")]
            public int isSomeStandFrontCount { get; set; }
            [Description("机前站人测试成功次数")]
            public int isSomeStandFrontSuccessCount { get; set; }
            [Description("机前站人测试失败次数")]
            public int isSomeStandFrontFailCount { get; set; }

            [Description("系统复位测试次数")]
            public int resetSystemCount { get; set; }
            [Description("系统复位测试成功次数")]
            public int resetSystemSuccessCount { get; set; }
            [Description("系统复位测试失败次数")]
            public int resetSystemFailCount { get; set; }
        }
        #endregion

        #region 设备广播结构
        /// <summary>
        /// Common header of a device broadcast; three uints make up 12 bytes with the default
        /// sequential struct layout.
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        /// <summary>
        /// Fixed leading part of a port broadcast, used only for its size; the port name string
        /// follows it in memory.
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }
        #endregion
    }
}
