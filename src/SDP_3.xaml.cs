/*
 * Runs a WPF child window that tests a serial-port printer's functions (two lights, ink, two paper
 * boxes and an infrared sensor), one click at a time or in a repeated cycle. At load a background
 * thread creates the printer object, trying the last saved port first, and then calls
 * AfterInitProcess, which moves title and button updates onto the UI thread. Each function button
 * either toggles its selection for cycle testing or queries the device, and the outcome is added
 * to a TestResult whose counters are logged and shown when a cycle stops. A bar code must be
 * entered to enable the main grid, and the same bar code names the log file. A hooked window
 * procedure watches for serial-port removal and, when the port in use disappears, stops any cycle
 * and closes the port.
 */
namespace testInterface
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using Xceed.Wpf.Toolkit;
    using System.Threading;
    using JuDingPrinter;
    using JuDingPrinter.Common;
    using System.IO;
    using System.Collections.Generic;
    using System.Windows.Threading;
    using MessageBox = System.Windows.MessageBox;

    /// <summary>
    /// SDP_3.xaml 的交互逻辑
    /// </summary>
    public partial class SDP_3 : ChildWindow
    {
        #region 公共变量
        /// <summary>
        /// Printer driver object; null until Init or OpenCOM creates it. When the saved port cannot
        /// be found, a new object is created without a port argument instead of reusing this one.
        /// </summary>
        private JuDingPrinter.SDP_3.SDP_3_Class thePrinter;
        public IntPtr childHwnd = IntPtr.Zero;
        public double childWidth = 0.0, childHeight = 0.0;
        /// <summary>
        /// Log file name; UcbcocSDP_3_InputBarCodeEvent replaces it with a bar-code-specific name.
        /// </summary>
        private string logFileName = "SDP_3检测日志.log";
        /// <summary>
        /// Static, so the last entered bar code is shared by every instance of this window.
        /// </summary>
        private static string strBarCode = string.Empty;
        /// <summary>
        /// File next to the executable that holds the last port name; AfterInitProcess writes it
        /// after each find attempt, and Init and OpenCOM read it so that port is tried first.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_3_LastUsingCom.txt";
        /// <summary>
        /// 窗口标题
        /// </summary>
        private string title = "SDP_3测试工具 V1.6 ";
        /// <summary>
        /// Stays true for a close started by the user. WndProc clears it when the custom close
        /// message arrives, so SDP_3_Closing then skips the confirmation dialog and the memory
        /// flush.
        /// </summary>
        private bool closeSelf = true;
        /// <summary>
        /// Delay in milliseconds for cycle testing. A cycle start overwrites the 3000 default with
        /// the chosen number of seconds times 1000.
        /// </summary>
        public int interval = 3000;
        /// <summary>
        /// Buttons currently chosen for cycle testing; filled by the select-all handlers and by
        /// ctucSDP_3.SwitchBtn, and handed to AutoTestCommon.TestInterface.
        /// </summary>
        private List<Button> listSelect = new List<Button>();
        /// <summary>
        /// Counters for the current session. Starting a cycle replaces this with a new instance, so
        /// counts from single clicks made before the cycle are dropped from its report.
        /// </summary>
        private TestResult testRslt = new TestResult();

        /// <summary>
        /// Passed to AutoTestCommon.TestInterface on each cycle round; it is public and nothing in
        /// this class assigns it.
        /// </summary>
        public SDP_3 instance = null;

        //保存所有按钮
        private List<Button> listAllBtns = null;
        #endregion

        #region 构造函数
        /// <summary>
        /// Controls start disabled and the caption says the port search is running; the search
        /// itself starts from Window_Loaded, not here.
        /// </summary>
        public SDP_3()
        {

            this.InitializeComponent();

            this.Closing += new EventHandler<System.ComponentModel.CancelEventArgs>(this.SDP_3_Closing);
            this.Caption = "正在自动查找串口...";
            Common.switch_button_state(gridSDP_3, false);

            childHwnd = GetForegroundWindow();//获得子窗口的句柄

            childWidth = this.Width;
            childHeight = this.Height;

            // Choices for the ink-cycle duration in minutes, read by btnCircleTestInk_Click; Init
            // selects the third item, which is 3.
            cbboxTestTimeSpan.Items.Add("1");
            cbboxTestTimeSpan.Items.Add("2");
            cbboxTestTimeSpan.Items.Add("3");
            cbboxTestTimeSpan.Items.Add("4");
            cbboxTestTimeSpan.Items.Add("5");
            cbboxTestTimeSpan.Items.Add("10");
            cbboxTestTimeSpan.Items.Add("15");
            cbboxTestTimeSpan.Items.Add("20");

            //订阅事件
            ctucSDP_3.StartCircleTestEvent += CtucSDP_3_StartCircleTestEvent;
            ctucSDP_3.StopCircleTestEvent += CtucSDP_3_StopCircleTestEvent;
            ctucSDP_3.DoRealWorkEvent += CtucSDP_3_DoRealWorkEvent;
            ctucSDP_3.SelectAllEvent += CtucSDP_3_SelectAllEvent;
            ctucSDP_3.UnSelectAllEvent += CtucSDP_3_UnSelectAllEvent;
            ucbcocSDP_3.InputBarCodeEvent += UcbcocSDP_3_InputBarCodeEvent;
            ucbcocSDP_3.SwitchComEvent += UcbcocSDP_3_SwitchComEvent;
        }
        #endregion

        #region 事件函数
        /// <summary>
        /// The button text decides the direction. Text beginning with 打开 means the port is closed,
        /// so OpenCOM runs on a background thread and the button stays disabled until
        /// AfterInitProcess or OpenCOM's catch enables it again.
        /// </summary>
        private void UcbcocSDP_3_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            if (ucbcocSDP_3.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                ucbcocSDP_3.btnSwitchCOM.IsEnabled = false;
                ucbcocSDP_3.btnSwitchCOM.Content = "正在打开串口";
                Common.switch_button_state(gbFunc, false);
                Thread theThread = new Thread(new ThreadStart(OpenCOM));
                theThread.IsBackground = true;
                theThread.Start();
            }
            else
            {
                // Closing runs directly on the UI thread. The function group is disabled because
                // every function needs an open port.
                thePrinter.CloseCOM();
                ucbcocSDP_3.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(gbFunc, false);
                ucbcocSDP_3.btnSwitchCOM.IsEnabled = true;
                this.Caption = title;
            }
        }
        /// <summary>
        /// Trimmed text is required. An empty or all-space entry disables the whole grid again and
        /// leaves the current log file name unchanged.
        /// </summary>
        private void UcbcocSDP_3_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            strBarCode = ucbcocSDP_3.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                Common.switch_button_state(gridSDP_3, false);
                return;
            }
            Common.switch_button_state(gridSDP_3, true);
            // For example, bar code 123 gives the name SDP_3_条码123检测日志.log, so each unit's results
            // go to its own file.
            logFileName = "SDP_3_条码" + strBarCode + "检测日志.log";
        }
        /// <summary>
        /// Clears listSelect through the shared helper. listAllBtns is built in Init, so it is null
        /// if this runs before Init has reached that point.
        /// </summary>
        private void CtucSDP_3_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }
        private void CtucSDP_3_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }
        /// <summary>
        /// Called by the cycle control for each round; it passes listSelect, instance and interval
        /// to the shared runner.
        /// </summary>
        private void CtucSDP_3_DoRealWorkEvent()
        {
            // instance is set by the main window when it opens this panel.
            AutoTestCommon.TestInterface<SDP_3>(listSelect, instance, interval);
        }
        /// <summary>
        /// Sets the stop flag first so the running cycle can see it. Then a background thread polls
        /// isRunning, so the UI thread is not blocked while the current round finishes.
        /// </summary>
        private void CtucSDP_3_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            ctucSDP_3.isStop = true;
            ctucSDP_3.StopCircleTest();
            Thread theThread = new Thread(new ThreadStart(() =>
            {
                //等待线程安全完成
                while (ctucSDP_3.isRunning)
                {
                    Thread.Sleep(1);
                }
                // The report is built only after isRunning has gone false, so the copied testCount
                // and realTestCount are the final values for this cycle.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Common.switch_button_state(gridSDP_3, true);
                    // A port closed meanwhile (device unplugged) keeps the function buttons
                    // disabled.
                    Common.switch_button_state(gbFunc, thePrinter.IsFindCOM);
                    testRslt.testCount = ctucSDP_3.testCount;
                    testRslt.realTestCount = ctucSDP_3.realTestCount;
                    // The whole TestResult is passed in through ReflectCommon.GetClassProperties
                    // rather than counter by counter.
                    string result = ctucSDP_3.PrintTestResult(ReflectCommon.GetClassProperties<TestResult>(testRslt));
                    log.WriteLog(logFileName, result);
                    ctucSDP_3.btnStopTest.IsEnabled = false;
                    MessageBox.Show(result);
                }));
            }));
            theThread.IsBackground = true;
            theThread.Start();
        }
        /// <summary>
        /// The checks run in order: a port must be found, then at least one button must be
        /// selected, and only then is the interval read. Choosing 5 in cbboxTestInterval gives 5 ×
        /// 1000 = 5000 ms.
        /// </summary>
        private void CtucSDP_3_StartCircleTestEvent(object sender, RoutedEventArgs e)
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
            interval = int.Parse(ctucSDP_3.cbboxTestInterval.SelectedItem.ToString());
            interval = interval * 1000;
            // Fresh counters, so the report built when the cycle stops covers only this cycle.
            testRslt = new TestResult();
            // The grid stays disabled for the whole cycle; CtucSDP_3_StopCircleTestEvent enables
            // it again.
            Common.switch_button_state(gridSDP_3, false);
            ctucSDP_3.StartCircleTest();
        }
        /// <summary>
        /// The confirmation dialog appears only while closeSelf is true. After WndProc has received
        /// the custom close message, the window closes without asking and without flushing memory.
        /// The port is closed and the hook removed in both cases.
        /// </summary>
        private void SDP_3_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (closeSelf)
            {
                MessageBoxResult r = MessageBox.Show("确定要关闭SDP_3测试工具?", "提示", MessageBoxButton.YesNo);
                if (r == MessageBoxResult.No)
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
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            // Removes WndProc, which Window_Loaded added, from the window that is closing.
            hwndSource.RemoveHook(WndProc);
        }
        /// <summary>
        /// Every function handler follows one pattern. If ctucSDP_3.SwitchBtn, given listSelect and
        /// the button, returns true, the handler returns without contacting the printer. Otherwise
        /// it queries the device, counts and shows the result, and calls JudgeCirTestingBtnStatus.
        /// </summary>
        private void btnIR_CUT_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_3.SwitchBtn(listSelect, btnIR_CUT))
                    return;
                // CalculTestCount receives the sensor's boolean together with the two labels 有人
                // and 无人, and returns the text that is shown.
                string result = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnIR_CUT, thePrinter.IsSomeoneStandFront().TheBool, logFileName, "有人", "无人");
                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, result + "\r\n");
                ctucSDP_3.JudgeCirTestingBtnStatus(listSelect, btnIR_CUT);
            }
            catch (Exception err)
            {
                // The trailing √ mark is stripped from the button text so the error message names
                // only the function.
                string btnText = Common.RemoveLastChar(Common.GetBtnText(btnIR_CUT), "√");
                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, btnText + "操作异常：" + err.Message);
            }
        }
        private void btnSwitchLight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_3.SwitchBtn(listSelect, btnSwitchLight))
                    return;
                // Light number 2 belongs to this button; btnSwitchLed_Click uses 1.
                TurnOnOffLight(btnSwitchLight, "2");
                ctucSDP_3.JudgeCirTestingBtnStatus(listSelect, btnSwitchLight);
            }
            catch (Exception err)
            {
                string btnText = Common.RemoveLastChar(Common.GetBtnText(btnSwitchLight), "√");
                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, btnText + "操作异常：" + err.Message);
            }
        }
        private void btnSwitchLed_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_3.SwitchBtn(listSelect, btnSwitchLed))
                    return;
                TurnOnOffLight(btnSwitchLed, "1");
                ctucSDP_3.JudgeCirTestingBtnStatus(listSelect, btnSwitchLed);
            }
            catch (Exception err)
            {
                string btnText = Common.RemoveLastChar(Common.GetBtnText(btnSwitchLed), "√");
                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, btnText + "操作异常：" + err.Message);
            }
        }
        /// <summary>
        /// The button text works as a toggle. Text beginning with 开 sends turn-on and relabels the
        /// button 关 plus the remaining characters; any other text sends turn-off and relabels it 开
        /// plus the rest, so 开X becomes 关X and back. The label changes whatever IsLight reports. If
        /// the call throws, the exception skips the relabel and reaches the caller's catch.
        /// </summary>
        private void TurnOnOffLight(Button btn, string lightNumber)
        {
            string sTitle = string.Empty;
            string result = string.Empty;
            sTitle = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btn), "√");
            if (sTitle.StartsWith("开"))
            {
                result = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn, thePrinter.TurnOnLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "关" + sTitle.Substring(1));
            }
            else
            {
                result = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn, thePrinter.TurnOffLight(lightNumber).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "开" + sTitle.Substring(1));
            }
            Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, result + "\r\n");
        }
        /// <summary>
        /// The attempt is counted before the query. Success is counted after the text is built and
        /// logged; an exception counts as a failure instead.
        /// </summary>
        private void btnPaperTwo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_3.SwitchBtn(listSelect, btnPaperTwo))
                    return;
                testRslt.PaperTwoCount++;
                List<JuDingPrinter.Interface.PaperBoxInfo> thePaperInfo = thePrinter.GetPaperInfo();
                string forShow = "纸张二测试：\r\n";
                // Only the second entry of the paper box list is read and shown as box 2. A list
                // with fewer than two entries throws, and the catch counts that as a failure.
                forShow += string.Format("纸盒{0}：{1}  ", 2, thePaperInfo[1].HasPaper ? "有纸" : "无纸") + "\r\n";
                log.WriteLog(logFileName, forShow);
                testRslt.PaperTwoSuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, forShow);
                ctucSDP_3.JudgeCirTestingBtnStatus(listSelect, btnPaperTwo);
            }
            catch (Exception ex)
            {
                testRslt.PaperTwoFailCount++;
                string btnText = Common.RemoveLastChar(Common.GetBtnText(btnPaperTwo), "√");
                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, btnText + "操作异常：" + ex.Message);
                log.WriteLog(logFileName, "纸张二异常：" + ex.Message);
            }
        }
        /// <summary>
        /// Lists every cartridge the printer reports, numbered from 1. For example, three entries
        /// with the second empty give 墨盒1：有墨, 墨盒2：无墨 and 墨盒3：有墨 on separate lines.
        /// </summary>
        private void btnInk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_3.SwitchBtn(listSelect, btnInk))
                    return;
                testRslt.InkCount++;
                List<JuDingPrinter.Interface.InkBoxInfo> theInkInfo = thePrinter.GetInkInfo();
                string forShow = "墨水情况测试：\r\n";
                var total = theInkInfo.Count;
                for (int i = 1; i <= total; i++)
                {
                    forShow += string.Format("墨盒{0}：{1}  ", i.ToString(), theInkInfo[i - 1].HasInk ? "有墨" : "无墨") + "\r\n";
                }
                log.WriteLog(logFileName, forShow);
                testRslt.InkSuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, forShow);
                ctucSDP_3.JudgeCirTestingBtnStatus(listSelect, btnInk);
            }
            catch (Exception ex)
            {
                testRslt.InkFailCount++;
                string btnText = Common.RemoveLastChar(Common.GetBtnText(btnInk), "√");
                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, btnText + "操作异常：" + ex.Message);
                log.WriteLog(logFileName, "墨水情况异常：" + ex.Message);
            }
        }
        private void btnPaperOne_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_3.SwitchBtn(listSelect, btnPaperOne))
                    return;
                testRslt.PaperOneCount++;
                List<JuDingPrinter.Interface.PaperBoxInfo> thePaperInfo = thePrinter.GetPaperInfo();
                string forShow = "纸张一测试：\r\n";
                // Only the first entry of the paper box list is read; an empty list throws and the
                // catch counts it as a failure.
                forShow += string.Format("纸盒{0}：{1}  ", 1, thePaperInfo[0].HasPaper ? "有纸" : "无纸") + "\r\n";
                testRslt.PaperOneSuccessCount++;
                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, forShow);
                log.WriteLog(logFileName, forShow);
                ctucSDP_3.JudgeCirTestingBtnStatus(listSelect, btnPaperOne);
            }
            catch (Exception ex)
            {
                testRslt.PaperOneFailCount++;
                string btnText = Common.RemoveLastChar(Common.GetBtnText(btnPaperOne), "√");
                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, btnText + "操作异常：" + ex.Message);
                log.WriteLog(logFileName, "纸张一异常：" + ex.Message);
            }
        }
        /// <summary>
        /// Polls ink status until every cartridge has been seen with ink at least once, or until
        /// the chosen number of minutes has passed. The first read, the setup and the locking of
        /// the controls run through Dispatcher.Invoke. Polling then runs on a background thread and
        /// collects its text in forShow, which is logged once at the end.
        /// </summary>
        private void btnCircleTestInk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    //获得墨水信息
                    List<JuDingPrinter.Interface.InkBoxInfo> theInkInfo = thePrinter.GetInkInfo();
                    string forShow = "";
                    var total = theInkInfo.Count;
                    //已经检测到有墨的墨水集合
                    var checkInks = new List<JuDingPrinter.Interface.InkBoxInfo>();
                    // Minutes taken from the duration box; selecting 3 lets polling run for at
                    // most three minutes from startTime.
                    var testTimespan = int.Parse(cbboxTestTimeSpan.SelectedItem.ToString());
                    DateTime startTime = DateTime.Now;
                    cbboxTestTimeSpan.IsEnabled = false;
                    btnCircleTestInk.IsEnabled = false;
                    btnCircleTestInk.Content = "循环测试墨水中...";
                    Thread theThread = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            // The time limit is checked before each poll. The loop also ends early
                            // once checkInks holds total entries.
                            while ((DateTime.Now - startTime).TotalMinutes < testTimespan)
                            {
                                // Checked at the top of each pass, so the finish message appears
                                // on the pass after the last cartridge is found.
                                if (checkInks.Count >= total)
                                {
                                    forShow += total.ToString() + "个墨水测试结束\r\n";
                                    Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, total.ToString() + "个墨水测试结束\r\n");
                                    break;
                                }
                                theInkInfo = thePrinter.GetInkInfo();
                                // total is taken from the first read before the thread starts, so a
                                // later poll with fewer entries ends the loop through the catch below.
                                for (int i = 1; i <= total; i++)
                                {
                                    // Cartridges already recorded are skipped, so each one is
                                    // reported only once, as judged by checkInks.Contains.
                                    if (checkInks.Contains(theInkInfo[i - 1]))
                                        continue;
                                    if (theInkInfo[i - 1].HasInk)
                                    {
                                        checkInks.Add(theInkInfo[i - 1]);
                                        forShow += "墨盒" + i.ToString() + "：有墨\r\n";
                                        Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, "墨盒" + i.ToString() + "：有墨\r\n");
                                    }
                                }
                                // Waits 50 ms between polls, on top of the time each GetInkInfo
                                // call takes.
                                Thread.Sleep(50);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed poll (for example the device unplugged) ends the loop; the
                            // controls are still reset below.
                            forShow += "循环测试墨水异常：" + ex.Message + "\r\n";
                            Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, "循环测试墨水异常：" + ex.Message + "\r\n");
                        }
                        // The controls are reset and forShow is logged back on the UI thread,
                        // because the combo box and the button belong to that thread.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (checkInks.Count < total && (DateTime.Now - startTime).TotalMinutes >= testTimespan)
                            {
                                // Fewer inked cartridges than total once the time is up means the
                                // loop ended because time ran out.
                                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, "检测时间超过预定时间：" + cbboxTestTimeSpan.SelectedItem.ToString() + "分钟，本次测试自动结束。\r\n");
                            }
                            cbboxTestTimeSpan.IsEnabled = true;
                            btnCircleTestInk.IsEnabled = true;
                            btnCircleTestInk.Content = "循环测试墨水";
                            log.WriteLog(logFileName, forShow);
                        }));
                    }));
                    theThread.IsBackground = true;
                    theThread.Start();
                }));

            }
            catch (ThreadAbortException ex)
            {
                MessageBox.Show("循环测试墨水线程异常：" + ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show("循环测试墨水异常：" + ex.Message);
                log.WriteLog(logFileName, "循环测试墨水异常：" + ex.Message);
            }
        }
        #endregion

        #region 窗口加载
        /// <summary>
        /// The port search runs in Init on a background thread. The hook is added here because by
        /// Loaded the window has a presentation source that can take it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Thread theThread = new Thread(new ThreadStart(Init));
            theThread.IsBackground = true;
            theThread.Start();
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            hwndSource.AddHook(WndProc);
        }
        #endregion
        /// <summary>
        ///打开COM口后调用此方法
        /// </summary>
        public void AfterInitProcess(bool firstInit)
        {
            // firstInit true, the call from Init, keeps the function group disabled even when a
            // port is found. false, the call from OpenCOM, enables it.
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
                    ucbcocSDP_3.btnStartWork.IsEnabled = true;
                    ctucSDP_3.btnStopTest.IsEnabled = false;
                    ucbcocSDP_3.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_3.btnSwitchCOM.Content = "关闭串口";
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(gbFunc, false);
                    ucbcocSDP_3.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_3.btnStartWork.IsEnabled = true;
                    ucbcocSDP_3.btnSwitchCOM.Content = "打开串口";
                }));
                // Runs on the calling background thread after the UI update has been queued and
                // completed.
                MessageBox.Show(thePrinter.Msg);
            }
            // The current UsingCOM value is saved whether or not a port was found, so Init and
            // OpenCOM try it first next time.
            File.WriteAllText(LastComPath, thePrinter.UsingCOM);
        }

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();


        /// <summary>
        /// 窗口消息循环
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam">数值是32772的设备被拔出</param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Always returns zero and never sets handled, so every message still gets its default
            // processing.
            try
            {
                // The custom message only clears closeSelf; the close itself arrives separately
                // and SDP_3_Closing then skips confirmation.
                if (msg == WM_CLOSE_CHILD)
                {
                    closeSelf = false; //在关闭窗口前赋值
                }
                if (msg == WM_DEVICE_CHANGE)	// we got a device change we need to check for mounting and unmounting
                {
                    if ((int)wParam == DBT_DEVICE_REMOVE_COMPLETE)	// triggered when a device has been removed
                    {
                        // lParam points to a broadcast header whose device type tells which
                        // structure follows; only port broadcasts go further.
                        DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));

                        if (hdr.dbch_devicetype != DBT_DEVTYP_PORT) // Not a port
                            return IntPtr.Zero;
                        if (thePrinter == null)
                            return IntPtr.Zero;
                        // The port name follows the three fixed 32-bit fields of the port
                        // structure, so it starts 12 bytes past lParam and is read as a UTF-16
                        // string.
                        string ComName = Marshal.PtrToStringUni(lParam + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed)));
                        //拔出的串口不是正在使用的串口，则退出
                        if (ComName != thePrinter.UsingCOM)
                            return IntPtr.Zero;
                        // With the port open, any running cycle is stopped through the same
                        // handler as the stop button. The port is then closed and the controls
                        // reset the same way as in the close branch of UcbcocSDP_3_SwitchComEvent.
                        if (thePrinter.IsFindCOM)
                        {
                            if (ctucSDP_3.isCircleTesting)
                            {
                                //停止循环
                                CtucSDP_3_StopCircleTestEvent(null, null);
                            }
                            Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, "串口设备被拔出，自动关闭串口！");
                            thePrinter.CloseCOM();
                            ucbcocSDP_3.btnSwitchCOM.Content = "打开串口";
                            Common.switch_button_state(gbFunc, false);
                            ucbcocSDP_3.btnSwitchCOM.IsEnabled = true;
                            //更新窗口标题
                            this.Caption = title;
                        }
                        else
                        {
                            Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, "串口设备被拔出！");
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Common.UpdateMsgTxt(ucsmSDP_3.lbMsg, "WndProc处理函数异常：" + err.Message);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 更新UI；实例化打印机
        /// </summary>
        private void Init()
        {
            // Runs on the background thread started by Window_Loaded. It tries the port saved in
            // LastComPath and falls back to a printer created without a port argument, then hands
            // off to AfterInitProcess(true).
            try
            {
                //创建所有按钮的列表
                listAllBtns = new List<Button>() { btnSwitchLed, btnInk, btnIR_CUT, btnSwitchLight, btnPaperOne, btnPaperTwo };
                //如果默认全选
                if (AutoTestCommon.GetCheckBoxValue(ctucSDP_3.chbSelectAll))
                {
                    // When the select-all box is checked, listSelect is filled with all six
                    // buttons before any port is opened.
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }
                //默认选中第三个时间间隔
                cbboxTestTimeSpan.Dispatcher.Invoke(new Action(() => cbboxTestTimeSpan.SelectedItem = cbboxTestTimeSpan.Items[2]));
                string lastComStr = Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(lastComStr))
                {
                    thePrinter = new JuDingPrinter.SDP_3.SDP_3_Class(lastComStr);
                    // A saved port that is not found is dropped, and a printer is created without
                    // a port argument in its place.
                    if (!thePrinter.IsFindCOM)
                    {
                        thePrinter = null;
                        thePrinter = new JuDingPrinter.SDP_3.SDP_3_Class();
                    }
                }
                else
                {
                    thePrinter = new JuDingPrinter.SDP_3.SDP_3_Class();
                }
                AfterInitProcess(true);
            }
            catch (Exception err)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(gridSDP_3, false);
                    ucbcocSDP_3.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_3.btnSwitchCOM.Content = "打开串口";
                }));
                // A failure also passes the error message to Common.DeleteComRecordFile along with
                // the saved-port path.
                Common.DeleteComRecordFile(LastComPath, err.Message);
                MessageBox.Show("初始化异常：" + err.Message);
                log.WriteLog(logFileName, "初始化异常：" + err.Message);
            }
        }
        /// <summary>
        /// 更新窗口标题
        /// </summary>
        /// <param name="msg"></param>
        private void UpdateWindowTitle(string msg)
        {
            // The caption is set through the dispatcher so this can be called from the background
            // threads in Init and OpenCOM.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Caption = msg;
            }));
        }
        /// <summary>
        /// Runs on the thread started by the open-port button. With no printer object yet, it
        /// follows the same saved-port-first logic as Init; with one, it calls FindCOM with the
        /// saved name. Either way, AfterInitProcess(false) enables the function group if a port is
        /// found.
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                string lastComStr = Common.GetLastCom(LastComPath);
                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(lastComStr))
                    {
                        thePrinter = new JuDingPrinter.SDP_3.SDP_3_Class(lastComStr);
                        if (!thePrinter.IsFindCOM)
                        {
                            thePrinter = null;
                            thePrinter = new JuDingPrinter.SDP_3.SDP_3_Class();
                        }
                    }
                    else
                    {
                        thePrinter = new JuDingPrinter.SDP_3.SDP_3_Class();
                    }
                }
                else
                {
                    thePrinter.FindCOM(lastComStr);
                }
                AfterInitProcess(false);
            }
            catch (Exception ex)
            {
                // Only the open button is restored here; the function group stays disabled from
                // UcbcocSDP_3_SwitchComEvent.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ucbcocSDP_3.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_3.btnSwitchCOM.Content = "打开串口";
                }));
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                log.WriteLog(logFileName, "查找串口出错：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 测试结果类
        /// </summary>
        public class TestResult
        {
            /// <summary>
            /// 计划测试轮数
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount { set; get; }
            /// <summary>
            /// 实际测试轮数
            /// </summary>
            [Description("实际测试轮数")]
            public int realTestCount { set; get; }
            /// <summary>
            /// 测试led灯
            /// </summary>
            [Description("led灯测试次数")]
            public int SwitchLedCount { set; get; }
            /// <summary>
            /// 测试led灯
            /// </summary>
            [Description("led灯测试成功次数")]
            public int SwitchLedSuccessCount { set; get; }
            /// <summary>
            /// 测试led灯
            /// </summary>
            [Description("led灯测试失败次数")]
            public int SwitchLedFailCount { set; get; }
            /// <summary>
            /// 测试墨水
            /// </summary>
            [Description("墨水情况测试次数")]
            public int InkCount { set; get; }
            /// <summary>
            /// 测试墨水
            /// </summary>
            [Description("墨水情况测试成功次数")]
            public int InkSuccessCount { set; get; }
            /// <summary>
            /// 测试墨水
            /// </summary>
            [Description("墨水情况测试失败次数")]
            public int InkFailCount { set; get; }
            /// <summary>
            /// 测试感应器
            /// </summary>
            [Description("红外感应测试次数")]
            public int IR_CUTCount { set; get; }
            /// <summary>
            /// 测试感应器
            /// </summary>
            [Description("红外感应测试成功次数")]
            public int IR_CUTSuccessCount { set; get; }
            /// <summary>
            /// 测试感应器
            /// </summary>
            [Description("红外感应测试失败次数")]
            public int IR_CUTFailCount { set; get; }
            /// <summary>
            /// 测试导光灯
            /// </summary>
            [Description("导光灯测试次数")]
            public int SwitchLightCount { set; get; }
            /// <summary>
            /// 测试导光灯
            /// </summary>
            [Description("导光灯测试成功次数")]
            public int SwitchLightSuccessCount { set; get; }
            /// <summary>
            /// 测试导光灯
            /// </summary>
            [Description("导光灯测试失败次数")]
            public int SwitchLightFailCount { set; get; }
            /// <summary>
            /// 测试纸盒一
            /// </summary>
            [Description("纸张一测试次数")]
            public int PaperOneCount { set; get; }
            /// <summary>
            /// 测试纸盒一
            /// </summary>
            [Description("纸张一测试成功次数")]
            public int PaperOneSuccessCount { set; get; }
            /// <summary>
            /// 测试纸盒一
            /// </summary>
            [Description("纸张一测试失败次数")]
            public int PaperOneFailCount { set; get; }
            /// <summary>
            /// 测试测试纸盒二
            /// </summary>
            [Description("纸张二测试次数")]
            public int PaperTwoCount { set; get; }
            /// <summary>
            /// 测试测试纸盒二
            /// </summary>
            [Description("纸张二测试成功次数")]
            public int PaperTwoSuccessCount { set; get; }
            /// <summary>
            /// 测试测试纸盒二
            /// </summary>
            [Description("纸张二测试失败次数")]
            public int PaperTwoFailCount { set; get; }

        }


        #region USB消息处理
        /// <summary>
        /// 窗口消息
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219;        // 设备状态改变
        /// <summary>
        /// Private window message that WndProc treats as a request to close without confirmation;
        /// it is a static field, while the other message values are constants.
        /// </summary>
        private static int WM_CLOSE_CHILD = 0x00AA;
        // 检测到一个新设备：符合DEV_BROADCAST_HDR结构
        public const int DBT_DEVICEARRIVAL = 0x8000;        // A device or piece of media has been inserted and is now available.

        /// <summary>
        /// 0x8004 is the 32772 mentioned in the comment on WndProc's wParam.
        /// </summary>
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;
        public const uint DBT_DEVTYP_PORT = 0x00000003;  // serial, parallel
        /// <summary>
        /// Matches the three leading fields that every device broadcast starts with; WndProc reads
        /// only dbch_devicetype.
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        };
        /// <summary>
        /// Used only for its size: with sequential layout, the port name string starts right after
        /// these 12 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }
        #endregion

    }
}
