/*
 * Runs a WPF child window that tests an SDP_8 device over two serial links, an ink port and a
 * paper port, both held by one SDP8_IF_EXTHARD_OBJ in thePrinter. Once the window has loaded, Init
 * runs on a background thread. It reuses the port names saved in a text file or starts a fresh
 * search, then AfterInitProcess sets the title, writes the names back to the file and sets the
 * buttons; OpenCOM takes the same path when the user reopens the ports. Entering a bar code
 * enables the controls and renames the log file. Each test handler calls the device, tallies the
 * outcome in a shared TestResult and writes to the message box and the log. A window hook watches
 * for serial port removal and shuts the ports when one of the printer's ports disappears.
 */
using JuDingPrinter;
using JuDingPrinter.Common;
using JuDingPrinter.SDP_8;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using Common = JuDingPrinter.Common;
using MessageBox = System.Windows.MessageBox;

namespace testInterface
{
    public partial class SDP_8 : ChildWindow
    {
        /// <summary>
        /// SDP_8系统驱动对象
        /// </summary>
        SDP8_IF_EXTHARD_OBJ thePrinter = null;

        /// <summary>
        /// log日志文件名称
        /// </summary>
        string logFileName = "SDP_8检测日志.log";

        /// <summary>
        /// [串口文件]上次使用的COM口路径，COM名称用竖线分隔
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory + "SDP_8_LastUsingCom.txt";

        /// <summary>
        /// 窗口名称
        /// </summary>
        private string title = "SDP_8 测试工具 V1.0";

        /// <summary>
        /// 是否要关闭自己
        /// </summary>
        private bool closeSelf = true;

        /// <summary>
        /// 本窗口句柄
        /// </summary>
        public IntPtr childHwnd;

        /// <summary>
        /// 窗口本身的宽度
        /// </summary>
        public double childWidth;

        /// <summary>
        /// 窗口本身的高度
        /// </summary>
        public double childHeight;

        /// <summary>
        /// Pause value in milliseconds handed to AutoTestCommon.TestInterface. The start handler
        /// overwrites it with the chosen combo box value times 1000, so a selection of "5" becomes
        /// 5000.
        /// </summary>
        public int interval = 3000;

        /// <summary>
        /// 选中的按钮
        /// </summary>
        private List<Button> listSelect = new List<Button>();

        /// <summary>
        /// 测试结果
        /// </summary>
        private TestResult testRslt = new TestResult();

        public SDP_8 instance = null;

        /// <summary>
        /// 条码
        /// </summary>
        private static string strBarCode = string.Empty;

        #region 设备热插拔监听
        /// <summary>
        /// Called once, in the constructor, to fill childHwnd with whatever window is in the
        /// foreground at that moment.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();
        /// <summary>
        /// Standard Win32 device change message number. For this message wParam carries the event
        /// code and lParam points at a broadcast header.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 537;
        public const int DBT_DEVICEARRIVAL = 32768;
        /// <summary>
        /// Event code for a device that has been fully removed. It is the only device event that
        /// WndProc acts on.
        /// </summary>
        public const int DBT_DEVICE_REMOVE_COMPLETE = 32772;
        /// <summary>
        /// Header device type for ports. A removal of any other device type is ignored before the
        /// port name is read.
        /// </summary>
        public const uint DBT_DEVTYP_PORT = 3;
        /// <summary>
        /// Compared with every message reaching WndProc. When it arrives, closeSelf is cleared, so
        /// the next Closing skips the confirmation prompt.
        /// </summary>
        private static int WM_CLOSE_CHILD = 170;

        /// <summary>
        /// Mirror of the Win32 broadcast header, read from lParam. Only dbch_devicetype is
        /// consulted.
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        /// <summary>
        /// Used only for its size. Three uints make 12 bytes, and the port's UTF-16 name starts
        /// right after them, so WndProc reads the name at lParam + 12.
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }

        /// <summary>
        /// Hook added in Window_Loaded and removed in SDP_8_Closing. It reacts to the close-child
        /// message and to port removals, and it never sets handled, so each message still reaches
        /// WPF's own processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                ////监听子窗口关闭消息
                if (msg == WM_CLOSE_CHILD)
                {
                    // Marks the close as driven from outside, so SDP_8_Closing neither asks for
                    // confirmation nor calls FlushMemory, but still releases the ports.
                    closeSelf = false;
                }

                #region 设备热插拔

                if (msg == WM_DEVICE_CHANGE)
                {
                    // Only the removal-complete event is handled; arrivals and other device events
                    // fall through to the final return.
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                    {
                        // The header is read first so the device type can be checked before the
                        // port-specific name is read at the fixed offset.
                        DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        //非设备端口类型
                        if (hdr.dbch_devicetype != DBT_DEVTYP_PORT)
                        {
                            // A removed non-port device (for example a USB storage stick) leaves
                            // the printer untouched.
                            return IntPtr.Zero;
                        }
                        //打印通讯接口驱动对象为null，说明是启动本工具时的监测，不是一个可用的端口
                        if (thePrinter == null)
                        {
                            // No printer object exists yet while Init is still searching, so there
                            // is nothing to compare the removed port with.
                            return IntPtr.Zero;
                        }
                        //拔出设备的BSTR类型端口名称
                        string PortName = Marshal.PtrToStringUni((IntPtr)(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                        //拔除的端口不是打印机使用的端口
                        if (PortName != thePrinter.UsingInkCOM && PortName != thePrinter.UsingPaperCOM)
                        {
                            return IntPtr.Zero;
                        }

                        // Reached only when the removed port name equals the ink or the paper port
                        // in use. If at least one port was found, the connection is torn down and
                        // the UI is put back to the closed state, as in the close branch of the
                        // switch handler.
                        if (thePrinter.IsFindInkCOM || thePrinter.IsFindPaperCOM)
                        {
                            #region 自动关闭串口连接

                            //如果正在循环测试，则关闭循环
                            if (ctucSDP_8.isCircleTesting)
                            {
                                // Stops any running loop first, so the stop handler's background
                                // wait starts before the ports are terminated below.
                                CtucSDP_8_StopCircleTestEvent(null, null);
                            }

                            Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, "串口设备被拔出，自动关闭串口！");
                            //通知关闭串口
                            thePrinter.ComTerminated();
                            //按钮恢复为查找串口
                            ucbcocSDP_8.btnSwitchCOM.Content = "打开串口";
                            //按钮禁用
                            Common.Common.switch_button_state(gbFunc, false);
                            //允许打开串口按钮操作
                            ucbcocSDP_8.btnSwitchCOM.IsEnabled = true;
                            //主窗口标题状态恢复
                            Caption = title;
                            #endregion
                        }
                        else
                        {
                            // The removed port matched a saved name, but neither port is open, so
                            // only a notice is shown.
                            Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, "串口设备被拔出！");
                        }
                    }
                }

                #endregion
            }
            catch (Exception err)
            {
                // Any failure here, such as a bad lParam read, is reported in the message box
                // instead of escaping the window procedure.
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, "WndProc处理函数异常：" + err.Message);
            }
            // Returning zero with handled left false lets the message go on to other hooks.
            return IntPtr.Zero;
        }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public SDP_8()
        {
            // InitializeComponent must run first, because every control touched below comes from
            // the XAML.
            InitializeComponent();

            Closing += SDP_8_Closing;

            // Temporary title shown while Init searches in the background. AfterInitProcess
            // replaces it.
            Caption = "自动寻找串口中...";

            //禁用本窗口控件
            Common.Common.switch_button_state(gridSDP_8, false);

            // This reads the foreground window at construction time, which is not necessarily this
            // window, since the window may not be shown yet.
            childHwnd = GetForegroundWindow();
            childWidth = this.Width;
            // Width and Height here are the values set in XAML; layout has not run yet.
            childHeight = this.Height;

            //启动圈测试时打开关闭控件
            ctucSDP_8.StartCircleTestEvent += CtucSDP_8_StartCircleTestEvent;
            //关闭圈测试时打开关闭控件
            ctucSDP_8.StopCircleTestEvent += CtucSDP_8_StopCircleTestEvent;
            //为控件的具体操作提供方法
            ctucSDP_8.DoRealWorkEvent += CtucSDP_8_DoRealWorkEvent;
            //全选按钮
            ctucSDP_8.SelectAllEvent += CtucSDP_8_SelectAllEvent;
            //清空选择按钮
            ctucSDP_8.UnSelectAllEvent += CtucSDP_8_UnSelectAllEvent;
            //条码输入
            ucbcocSDP_8.InputBarCodeEvent += UcbcocSDP_8_InputBarCodeEvent;
            //切换COM
            ucbcocSDP_8.SwitchComEvent += UcbcocSDP_8_SwitchComEvent;
        }

        /// <summary>
        /// The button's text decides the direction. Text starting with "打开" opens the ports; "关闭串口"
        /// and any other text take the close branch.
        /// </summary>
        private void UcbcocSDP_8_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            //打开串口
            if (ucbcocSDP_8.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                //禁止操作串口按钮
                ucbcocSDP_8.btnSwitchCOM.IsEnabled = false;
                // The "in progress" text does not start with "打开", so a repeated click could not
                // start a second open even if the button were enabled.
                ucbcocSDP_8.btnSwitchCOM.Content = "正在打开串口";

                //性能测试按钮禁用
                Common.Common.switch_button_state(gbFunc, false);

                // Port search can block, so OpenCOM runs on a background thread. It restores the
                // button through AfterInitProcess or its own catch block.
                System.Threading.Thread openComThread = new System.Threading.Thread(OpenCOM);
                openComThread.IsBackground = true;
                openComThread.Start();
            }
            //关闭串口
            else
            {
                //通知关闭串口
                thePrinter.ComTerminated();
                //按钮恢复为查找串口
                ucbcocSDP_8.btnSwitchCOM.Content = "打开串口";
                //按钮禁用
                Common.Common.switch_button_state(gbFunc, false);
                //允许打开串口按钮操作
                ucbcocSDP_8.btnSwitchCOM.IsEnabled = true;
                //主窗口标题状态恢复
                Caption = title;
            }
        }

        /// <summary>
        /// Sets the bar code used for this session. An empty or blank entry disables the function
        /// buttons; otherwise the whole grid is enabled.
        /// </summary>
        private void UcbcocSDP_8_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            // Trim means a code made only of spaces counts as empty.
            strBarCode = ucbcocSDP_8.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                //禁用所有按钮
                Common.Common.switch_button_state(gbFunc, false);
            }
            else
            {
                //重新启用控件
                Common.Common.switch_button_state(gridSDP_8, true);
                // Later log lines go to a per-code file. For code "A1" the file is
                // "SDP_8_条码A1检测日志.log"; earlier entries stay in the previous file.
                logFileName = "SDP_8_条码" + strBarCode + "检测日志.log";
            }
        }

        /// <summary>
        /// The full set of 11 test buttons. It is built in Init on the background thread and stays
        /// null until Init reaches that point.
        /// </summary>
        List<Button> listAllBtns = null;

        /// <summary>
        /// 全不选按钮
        /// </summary>
        private void CtucSDP_8_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            // Clears the selection of every button in listAllBtns and updates listSelect through
            // the shared helper.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        /// <summary>
        /// 全选按钮
        /// </summary>
        private void CtucSDP_8_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }

        /// <summary>
        /// 具体工作方法
        /// </summary>
        private void CtucSDP_8_DoRealWorkEvent()
        {
            //未查找到墨水串口，不进行墨水相关接口测试
            if (!thePrinter.IsFindInkCOM)
            {
                // Without an ink port, the three ink buttons are unmarked and dropped from
                // listSelect, so the run that follows never calls the ink interface.
                List<Button> inkBtns = new List<Button>();
                inkBtns.Add(btnInk);
                inkBtns.Add(btnWastedInk);
                inkBtns.Add(btnResetInkSystem);

                foreach (Button item in inkBtns)
                {
                    //将按钮文本改为未选择状态
                    AutoTestCommon.UnSelectBtn(item);
                    //将按钮从工作列表中移除
                    listSelect.Remove(item);
                }
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, "未能找到墨水串口，不进行墨水相关接口测试！！！\r\n");
            }

            //未查找到纸张串口，不进行纸张相关接口测试
            if (!thePrinter.IsFindPaperCOM)
            {
                // Without a paper port, the paper, paper reset and six LED buttons are dropped.
                // The LEDs are grouped with the paper port here.
                List<Button> paperBtns = new List<Button>();
                paperBtns.Add(btnPaper);
                paperBtns.Add(btnResetPaperSystem);
                paperBtns.Add(btnLED1);
                paperBtns.Add(btnLED2);
                paperBtns.Add(btnLED3);
                paperBtns.Add(btnLED4);
                paperBtns.Add(btnLED5);
                paperBtns.Add(btnLED6);

                foreach (Button item in paperBtns)
                {
                    //将按钮文本改为未选择状态
                    AutoTestCommon.UnSelectBtn(item);
                    //将按钮从工作列表中移除
                    listSelect.Remove(item);
                }
                // After the pruning, listSelect holds only buttons whose port was found; it is
                // then handed to AutoTestCommon.TestInterface along with instance and interval.
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, "未能找到纸张串口，不进行纸张相关接口测试！！！\r\n");
            }

            //进入性能测试
            AutoTestCommon.TestInterface<SDP_8>(listSelect, instance, interval);
        }

        /// <summary>
        /// 停止循环测试
        /// </summary>
        private void CtucSDP_8_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // isStop is set before StopCircleTest is called, so the loop sees the stop flag
            // whichever way it checks.
            ctucSDP_8.isStop = true;
            //执行停止工作方法
            ctucSDP_8.StopCircleTest();

            //处理线程中的连续操作
            System.Threading.Thread stopThread = new System.Threading.Thread(() =>
            {
                // Polls every millisecond until the loop reports it has finished. This wait runs
                // on a background thread so the UI thread stays free to finish the current step.
                while (ctucSDP_8.isRunning)
                {
                    System.Threading.Thread.Sleep(1);
                }

                //UI逻辑
                this.Dispatcher.Invoke(new Action(() =>
                {
                    //重新启用页面控制
                    Common.Common.switch_button_state(gridSDP_8, true);
                    // A port closed meanwhile (device unplugged) keeps the function buttons disabled.
                    Common.Common.switch_button_state(gbFunc, thePrinter.IsFindInkCOM || thePrinter.IsFindPaperCOM);

                    // Copies the planned and actual round counts from the control into this run's
                    // result before it is formatted.
                    testRslt.testCount = ctucSDP_8.testCount;
                    testRslt.realTestCount = ctucSDP_8.realTestCount;
                    // The result's properties are gathered by reflection and formatted by the
                    // control. The same string is logged and shown.
                    string rslt = ctucSDP_8.PrintTestResult(ReflectCommon.GetClassProperties<TestResult>(testRslt));
                    // Written to the current logFileName, which depends on the bar code entered
                    // last.
                    log.WriteLog(logFileName, rslt);
                    ctucSDP_8.btnStopTest.IsEnabled = false;
                    MessageBox.Show(rslt);
                }));
            });
            // As a background thread, the wait does not keep the process alive if the application
            // exits mid-stop.
            stopThread.IsBackground = true;
            stopThread.Start();
        }

        /// <summary>
        /// 开始循环测试
        /// </summary>
        private void CtucSDP_8_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            //未能找到纸张串口和墨水串口
            if (!thePrinter.IsFindPaperCOM && !thePrinter.IsFindInkCOM)
            {
                // A loop needs at least one open port. The message asks the user to reopen the
                // window to search again.
                MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                return;
            }

            //未选择任何测试项目
            if (listSelect.Count <= 0)
            {
                // An empty selection would give the loop nothing to run, so the start is refused.
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
                return;
            }


            // The combo box items must be integer strings; anything else makes int.Parse throw out
            // of this handler.
            interval = int.Parse(ctucSDP_8.cbboxTestInterval.SelectedItem.ToString());
            interval *= 1000;

            //新建一个测试结果对象
            testRslt = new TestResult();

            //开始进行循环前，禁用所有按钮
            Common.Common.switch_button_state(gridSDP_8, false);
            // A fresh TestResult was created above, so each looped run's counts start at zero and
            // are reported separately by the stop handler.
            ctucSDP_8.StartCircleTest();
        }

        /// <summary>
        /// 关闭子窗口
        /// </summary>
        private void SDP_8_Closing(object sender, CancelEventArgs e)
        {
            // closeSelf stays true unless the close-child message arrived. Only a user-initiated
            // close is confirmed.
            if (closeSelf)
            {
                MessageBoxResult res = MessageBox.Show("确定要关闭SDP_8测试工具?", "提示", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.No)
                {
                    // Cancelling keeps the window open, and the ports and hook stay in place.
                    e.Cancel = true;
                    return;
                }

                Common.Common.FlushMemory();
            }
            // The ports are released, so a panel opened after this one can open them again.
            if (thePrinter != null)
            {
                // Skipped when thePrinter is null, for instance when the window closes before Init
                // has created it.
                thePrinter.ComTerminated();
            }

            // The HwndSource is the same one the hook was added to in Window_Loaded. Removing the
            // hook stops WndProc from running against a closing window.
            HwndSource hWndSource = PresentationSource.FromVisual(this) as HwndSource;
            hWndSource.RemoveHook(WndProc);         //移除消息响应事件
        }

        #region 打开串口操作

        /// <summary>
        /// 更新窗口标题
        /// </summary>
        /// <param name="msg">自定义追加消息</param>
        private void UpdateWindowTitle(string msg)
        {
            // Invoke marshals the change to the UI thread, so Init and OpenCOM can call this from
            // their background threads. When called on the UI thread it runs inline.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Caption = msg;
            }));
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            try
            {
                // Built before any selection logic runs, so the select-all call below receives a
                // filled list.
                listAllBtns = new List<Button>
                {
                    btnInk,btnWastedInk,btnResetInkSystem,
                    btnPaper,btnResetPaperSystem,
                    btnLED1,btnLED2,btnLED3,btnLED4,btnLED5,btnLED6
                };

                // If the select-all box is already ticked, every test button starts out selected.
                if (AutoTestCommon.GetCheckBoxValue(ctucSDP_8.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }

                string LastComInfo = string.Empty;
                // Default for when reading the record file throws. LastComInfo is then empty and
                // the saved-name path is not used.
                string[] coms = new string[1];
                try
                {
                    //查找到的串口文件
                    LastComInfo = Common.Common.GetLastCom(LastComPath);
                    // The record file holds "ink|paper" as written by AfterInitProcess. For
                    // "COM3|COM5", coms[0] is the ink port and coms[1] is the paper port.
                    coms = LastComInfo.Split('|');
                }
                catch
                {
                    LastComInfo = string.Empty;
                }
                if (!string.IsNullOrEmpty(LastComInfo))
                {
                    // At least one saved name must be non-empty before the two-name constructor is
                    // tried.
                    if (!string.IsNullOrEmpty(coms[0]) || !string.IsNullOrEmpty(coms[1]))
                    {
                        // Tries the saved ports directly, before any full search.
                        thePrinter = new SDP8_IF_EXTHARD_OBJ(coms[0], coms[1]);
                        //如果条码打印机墨水串口和纸张串口都没有种子成功
                        //重新种子
                        if (!thePrinter.IsFindInkCOM && !thePrinter.IsFindPaperCOM)
                        {
                            // If neither saved port answers, the parameterless constructor is used
                            // instead, which searches on its own.
                            thePrinter = null;
                            thePrinter = new SDP8_IF_EXTHARD_OBJ();
                        }
                    }
                    //如果串口文件中没内容，那么新建一个对象去查找串口
                    else
                    {
                        thePrinter = new SDP8_IF_EXTHARD_OBJ();
                    }
                }
                else
                {
                    thePrinter = new SDP8_IF_EXTHARD_OBJ();
                }
                // firstInit is true here, so the function buttons stay disabled until a bar code
                // is entered.
                AfterInitProcess(true);
            }
            catch (Exception err)
            {
                // Puts the UI in the "not found" state while leaving the start and switch buttons
                // usable, so the user can retry.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.Common.switch_button_state(gridSDP_8, false);
                    ucbcocSDP_8.btnStartWork.IsEnabled = true;
                    ucbcocSDP_8.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8.btnSwitchCOM.Content = "打开串口";
                }));
                MessageBox.Show("初始化异常：" + err.Message);
                // The record file is passed to DeleteComRecordFile along with the error, so the
                // next attempt does not start from the same saved names.
                Common.Common.DeleteComRecordFile(LastComPath, err.Message);
            }
        }

        #endregion

        /// <summary>
        /// 窗口加载完后立即加载的内容，如果放在构造函数中会出现卡顿
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Init runs after load on a background thread so the port search does not freeze the
            // window while it appears.
            System.Threading.Thread initThread = new System.Threading.Thread(Init);
            initThread.IsBackground = true;
            initThread.Start();

            // The window's HwndSource exists only once it has loaded, so the hook is added here
            // and not in the constructor.
            HwndSource hWndSource = PresentationSource.FromVisual(this) as HwndSource;
            hWndSource.AddHook(WndProc);
        }

        #region 墨水系统测试

        /// <summary>
        /// 墨盒信息
        /// </summary>
        private void btnInk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When SwitchBtn returns true, the click ends here without calling the device or
                // changing any count.
                if (ctucSDP_8.SwitchBtn(listSelect, btnInk))
                {
                    return;
                }

                // Button text may carry a trailing "√" selection mark; the part before it is the
                // label used in the report.
                string preText = Common.Common.GetBtnText(btnInk);
                if (preText.EndsWith("√"))
                {
                    //"选中"标识清除
                    preText = preText.Substring(0, preText.IndexOf('√'));
                }

                // The attempt is counted before the device call, so a throw still shows as one
                // attempt plus one failure in the catch.
                testRslt.InkCount++;

                Dictionary<string, bool> dict = null;
                string msg = string.Empty;
                //获取墨量标志，检查剩余墨量是否足够本次测试：剩余足够返回true，剩余不足返回false
                thePrinter.Get_Remain_Ink(ref dict, ref msg);

                string strRslt = preText + "测试：\r\n";
                // Key "0" is left out of the cartridge list; the waste ink handler reads that
                // entry instead.
                foreach (KeyValuePair<string, bool> item in dict)
                {
                    //忽略"0"这个项目
                    if (item.Key == "0")
                    {
                        continue;
                    }

                    strRslt += string.Format("墨盒{0}:{1}\r\n", item.Key, item.Value ? "有墨" : "无墨");
                }
                // With an empty dictionary the report says there is no cartridge information
                // rather than listing nothing.
                if (dict.Count <= 0)
                {
                    strRslt += "无墨盒信息\r\n";
                }

                // Success means the call returned and the dictionary was read, whatever the ink
                // states were.
                testRslt.InkSuccessCount++;
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, strRslt);
                log.WriteLog(logFileName, strRslt);

                // Called only on success, after the result has been shown and logged.
                ctucSDP_8.JudgeCirTestingBtnStatus(listSelect, btnInk);
            }
            catch (Exception err)
            {
                // Every exception, from the device call or from reading a null dictionary, counts
                // as one ink failure.
                testRslt.InkFailCount++;
                log.WriteLog(logFileName, "墨水异常：" + err.Message);
                string preText = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnInk), "√");
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, preText + "操作异常：" + err.Message);
            }
        }

        /// <summary>
        /// 废墨状态
        /// </summary>
        private void btnWastedInk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucSDP_8.SwitchBtn(listSelect, btnWastedInk))
                {
                    return;
                }


                // Uses the same device call as the ink test and reads only the "0" entry.
                Dictionary<string, bool> dict = null;
                string msg = string.Empty;
                //获取墨量标志，检查剩余墨量是否足够本次测试：剩余足够返回true，剩余不足返回false
                thePrinter.Get_Remain_Ink(ref dict, ref msg);

                // dict["0"] being false means waste ink is full; a missing "0" key throws and
                // lands in the catch, which counts a failure.
                string strRslt = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnWastedInk, !dict["0"], logFileName, "满", "未满");
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, strRslt);
                ctucSDP_8.JudgeCirTestingBtnStatus(listSelect, btnWastedInk);
            }
            catch (Exception err)
            {
                // A failure is recorded through the same helper with false, so counting stays
                // consistent with the success path.
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnWastedInk, false, logFileName, "", "异常：" + err.Message);
                string preText = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnWastedInk), "√");
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, preText + "操作异常：" + err.Message);
            }
        }

        /// <summary>
        /// 复位墨系统
        /// </summary>
        private void btnResetInkSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same SwitchBtn early exit as the other test handlers.
                if (ctucSDP_8.SwitchBtn(listSelect, btnResetInkSystem))
                {
                    return;
                }
                string msg = string.Empty;
                // Reset_Ink's return value is the pass/fail flag given to CalculTestCount, which
                // picks "成功" or "失败" for the returned text.
                string temp = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetInkSystem, thePrinter.Reset_Ink(ref msg), logFileName, "成功", "失败");
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, temp + "\r\n");
                ctucSDP_8.JudgeCirTestingBtnStatus(listSelect, btnResetInkSystem);
            }
            catch (Exception err)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetInkSystem, false, logFileName, "", "异常：" + err.Message);
                string preText = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnResetInkSystem), "√");
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, preText + "操作异常：" + err.Message);
            }
        }
        #endregion

        #region 纸张系统测试
        /// <summary>
        /// 纸张盒内信息
        /// </summary>
        private void btnPaper_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same SwitchBtn early exit as the other test handlers.
                if (ctucSDP_8.SwitchBtn(listSelect, btnPaper))
                {
                    return;
                }

                string preText = Common.Common.GetBtnText(btnPaper);
                if (preText.EndsWith("√"))
                {
                    //"选中"标识清除
                    preText = preText.Substring(0, preText.IndexOf('√'));
                }

                // Counted before the device call, so a throw still records one attempt alongside
                // the failure.
                testRslt.PaperCount++;

                string msg = string.Empty;
                // Each entry maps a paper box number to whether it has paper. For {1:true,
                // 2:false} the report lists box 1 as having paper and box 2 as empty.
                Dictionary<int, bool> exhardStatus = thePrinter.PaperBoxInfo(ref msg);
                string strRslt = preText + "测试：\r\n";
                foreach (KeyValuePair<int, bool> item in exhardStatus)
                {
                    strRslt += string.Format("纸盒{0}:{1}\r\n", item.Key, item.Value ? "有纸" : "无纸");
                }

                testRslt.PaperSuccessCount++;
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, strRslt);
                log.WriteLog(logFileName, strRslt);
                ctucSDP_8.JudgeCirTestingBtnStatus(listSelect, btnPaper);
            }
            catch (Exception err)
            {
                // The log prefix here is a fixed string; the message box uses the button label
                // instead.
                testRslt.PaperFailCount++;
                log.WriteLog(logFileName, "纸盒7280(1)异常：" + err.Message);
                string preText = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnPaper), "√");
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, preText + "操作异常：" + err.Message);
            }
        }

        /// <summary>
        /// 复位纸系统
        /// </summary>
        private void btnResetPaperSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same SwitchBtn early exit as the other test handlers.
                if (ctucSDP_8.SwitchBtn(listSelect, btnResetPaperSystem))
                {
                    return;
                }

                string msg = string.Empty;
                // Reset_Mcc's return value decides success, and CalculTestCount records it and
                // builds the text shown below.
                string temp = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetPaperSystem, thePrinter.Reset_Mcc(ref msg), logFileName, "成功", "失败");

                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, temp + "\r\n");
                ctucSDP_8.JudgeCirTestingBtnStatus(listSelect, btnResetPaperSystem);
            }
            catch (Exception err)
            {
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btnResetPaperSystem, false, logFileName, "", "异常：" + err.Message);
                string preText = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btnResetPaperSystem), "√");
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, preText + "操作异常：" + err.Message);
            }
        }
        #endregion

        #region 灯操作
        /// <summary>
        /// Turns one LED on or off depending on the button's leading character, then flips that
        /// character. For text "开LED1√", preText is "开LED1", Ligth_LED("1") runs and the text
        /// becomes "关LED1".
        /// </summary>
        private void TurnOnOffLight(Button btn, string lightNumber)
        {
            //摘掉"选中"尾巴字符
            string preText = string.Empty;
            string btnData = string.Empty;
            string msg = string.Empty;
            preText = AutoTestCommon.RemoveLastChar(Common.Common.GetBtnText(btn), "√");


            // The first character holds the state: "开" means the next press turns the light on,
            // anything else turns it off.
            if (preText.StartsWith("开"))
            {
                btnData = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn, thePrinter.Ligth_LED(lightNumber, ref msg), logFileName, "成功", "失败");
                // The text is flipped whatever the device call returned, so the next press always
                // tries the opposite action.
                Common.Common.SetBtnText(btn, "关" + preText.Substring(1));
            }
            else
            {
                // Any label not starting with "开" goes to Off_LED, then the text is set back to
                // "开".
                btnData = AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn, thePrinter.Off_LED(lightNumber, ref msg), logFileName, "成功", "失败");
                Common.Common.SetBtnText(btn, "开" + preText.Substring(1));
            }
            Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, btnData + "\r\n");
        }

        /// <summary>
        /// LED1灯操作
        /// </summary>
        private void btnLED1_Click(object sender, RoutedEventArgs e)
        {
            // Passes "1" as the light number; the other LED handlers differ only in button and
            // number.
            LightOperate(btnLED1, "1");
        }

        /// <summary>
        /// 灯操作
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="lightNumber"></param>
        private void LightOperate(Button btn, string lightNumber)
        {
            // preText is set before anything that can throw, so the catch can still label its
            // message.
            string preText = "";
            try
            {
                // The selection mark is removed so the error text shows the plain label.
                preText = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btn), "√");
                if (ctucSDP_8.SwitchBtn(listSelect, btn))
                {
                    return;
                }
                // Called only when SwitchBtn did not stop the click; it counts and reports the LED
                // action itself.
                TurnOnOffLight(btn, lightNumber);
                ctucSDP_8.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception err)
            {
                // An exception is counted as a failed attempt for this button through the shared
                // helper.
                AutoTestCommon.CalculTestCount<TestResult>(testRslt, btn, false, logFileName, "", "异常：" + err.Message);
                Common.Common.UpdateMsgTxt(ucsmSDP_8.lbMsg, preText + "操作异常：" + err.Message);
            }
        }

        /// <summary>
        /// LED2灯操作
        /// </summary>
        private void btnLED2_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnLED2, "2");
        }

        /// <summary>
        /// LED3灯操作
        /// </summary>
        private void btnLED3_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnLED3, "3");
        }
        #endregion

        /// <summary>
        /// 驱动处理逻辑
        /// </summary>
        /// <param name="firstInit">是否第一次初始化</param>
        public void AfterInitProcess(bool firstInit)
        {
            // Four title variants cover both, paper only, ink only and neither port found.
            if (thePrinter.IsFindPaperCOM && thePrinter.IsFindInkCOM)
            {
                UpdateWindowTitle(title + "（纸张串口：" + thePrinter.UsingPaperCOM + "， 墨水串口："
                            + thePrinter.UsingInkCOM + "）");
            }
            else if (thePrinter.IsFindPaperCOM)
            {
                UpdateWindowTitle(title + "（纸张串口：" + thePrinter.UsingPaperCOM + " 墨水串口：未找到）");
            }
            else if (thePrinter.IsFindInkCOM)
            {
                UpdateWindowTitle(title + "（纸张串口：未找到， 墨水串口：" + thePrinter.UsingInkCOM + "）");
            }
            else
            {
                UpdateWindowTitle(title + "（纸张串口：未找到， 墨水串口：未找到）");
            }

            // Saved as "ink|paper" even when neither port was found, which is the format Init and
            // OpenCOM split on '|'.
            System.IO.File.WriteAllText(LastComPath, thePrinter.UsingInkCOM + "|" + thePrinter.UsingPaperCOM);

            if (thePrinter.IsFindPaperCOM || thePrinter.IsFindInkCOM)
            {
                // These UI changes run through Invoke because this method is reached from the Init
                // and OpenCOM background threads.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    //整个页面控件禁用
                    if (firstInit)
                    {
                        // On first init only the function buttons are disabled, so testing still
                        // waits for a bar code; a reopen enables the whole grid.
                        Common.Common.switch_button_state(gbFunc, false);
                    }
                    else
                    {
                        Common.Common.switch_button_state(gridSDP_8, true);
                    }

                    // No loop is running right after opening, so stop is off and the switch button
                    // is set to offer closing.
                    ctucSDP_8.btnStopTest.IsEnabled = false;
                    ucbcocSDP_8.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8.btnStartWork.IsEnabled = true;
                    ucbcocSDP_8.btnSwitchCOM.Content = "关闭串口";
                }));
            }
            else
            {
                // Nothing was found, so the switch button offers opening again and the function
                // buttons stay off.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Common.Common.switch_button_state(gbFunc, false);
                    ucbcocSDP_8.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8.btnStartWork.IsEnabled = true;
                    ucbcocSDP_8.btnSwitchCOM.Content = "打开串口";
                }));
                // thePrinter.Msg is shown after the UI has been reset. It comes from the driver
                // object.
                MessageBox.Show(thePrinter.Msg);
            }
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        private void OpenCOM()
        {
            //种子查找成功
            try
            {
                // Reads the saved ports the same way as Init; on a read error the empty string
                // sends it to a full search.
                string LastComInfo = string.Empty;
                string[] coms = new string[1];
                try
                {
                    //查找到的串口文件
                    LastComInfo = Common.Common.GetLastCom(LastComPath);
                    coms = LastComInfo.Split('|');
                }
                catch
                {
                    LastComInfo = string.Empty;
                }

                // The first open creates the object as Init does; later opens reuse the existing
                // object and search again with FindCOM.
                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(LastComInfo))
                    {
                        if (!string.IsNullOrEmpty(coms[0]) || !string.IsNullOrEmpty(coms[1]))
                        {
                            // Saved names are tried first, and the parameterless constructor is
                            // used only when neither port answers.
                            thePrinter = new SDP8_IF_EXTHARD_OBJ(coms[0], coms[1]);
                            //如果条码打印机墨水串口和纸张串口都没有种子成功
                            //重新种子
                            if (!thePrinter.IsFindInkCOM && !thePrinter.IsFindPaperCOM)
                            {
                                thePrinter = null;
                                thePrinter = new SDP8_IF_EXTHARD_OBJ();
                            }
                        }
                        //如果串口文件中没内容，那么新建一个对象去查找串口
                        else
                        {
                            thePrinter = new SDP8_IF_EXTHARD_OBJ();
                        }
                    }
                    else
                    {
                        thePrinter = new SDP8_IF_EXTHARD_OBJ();
                    }
                }
                else
                {
                    // Only the string is checked here; both saved names are passed on as they are,
                    // ink first and paper second.
                    if (!string.IsNullOrEmpty(LastComInfo))
                    {
                        thePrinter.FindCOM(coms[0], coms[1]);
                    }
                    else
                    {
                        // Empty names are passed when nothing was saved.
                        thePrinter.FindCOM("", "");
                    }
                }

                // false makes AfterInitProcess enable the whole grid once a port is found.
                AfterInitProcess(false);
            }
            catch (Exception err)
            {
                // Only the switch button is restored here; the function buttons stay as the switch
                // handler left them.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ucbcocSDP_8.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_8.btnSwitchCOM.Content = "打开串口";
                }));
                // The saved names are passed to DeleteComRecordFile with the error, so the next
                // attempt does not reuse the same record unchanged.
                Common.Common.DeleteComRecordFile(LastComPath, err.Message);
                log.WriteLog(logFileName, "查找串口出错：" + err.Message);
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// LED4灯操作
        /// </summary>
        private void btnLED4_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnLED4, "4");
        }

        /// <summary>
        /// LED5灯操作
        /// </summary>
        private void btnLED5_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnLED5, "5");
        }

        /// <summary>
        /// LED6灯操作
        /// </summary>
        private void btnLED6_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnLED6, "6");
        }

        /// <summary>
        /// Tallies for one looped run or for the clicks made since the last start. The stop handler
        /// collects its properties by reflection for the report, and each property carries a
        /// Description text.
        /// </summary>
        public class TestResult
        {
            /// <summary>
            /// 测试计划轮数
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount
            {
                // Set only by the stop handler, from the loop control's planned round count.
                get;
                set;
            }

            /// <summary>
            /// 实际测试轮数
            /// </summary>
            [Description("实际测试轮数")]
            public int realTestCount
            {
                get;
                set;
            }

            /// <summary>
            /// 墨水测试次数
            /// </summary>
            [Description("墨水测试次数")]
            public int InkCount
            {
                get;
                set;
            }

            /// <summary>
            /// 墨水测试成功次数
            /// </summary>
            [Description("墨水测试成功次数")]
            public int InkSuccessCount
            {
                get;
                set;
            }

            /// <summary>
            /// 墨水测试失败次数
            /// </summary>
            [Description("墨水测试失败次数")]
            public int InkFailCount
            {
                get;
                set;
            }

            /// <summary>
            /// 废墨测试次数
            /// </summary>
            [Description("废墨测试次数")]
            public int WastedInkCount
            {
                // The waste ink, reset and LED tallies are not incremented directly in this class;
                // the handlers pass testRslt to AutoTestCommon.CalculTestCount instead.
                get;
                set;
            }

            /// <summary>
            /// 废墨测试成功次数
            /// </summary>
            [Description("废墨测试成功次数")]
            public int WastedInkSuccessCount
            {
                get;
                set;
            }

            /// <summary>
            /// 废墨测试失败次数
            /// </summary>
            [Description("废墨测试失败次数")]
            public int WastedInkFailCount
            {
                get;
                set;
            }

            /// <summary>
            /// 复位墨系统
            /// </summary>
            [Description("复位墨系统测试次数")]
            public int ResetInkSystemCount
            {
                get;
                set;
            }

            /// <summary>
            /// 复位墨系统成功次数
            /// </summary>
            [Description("复位墨系统测试成功次数")]
            public int ResetInkSystemSuccessCount
            {
                get;
                set;
            }

            /// <summary>
            /// 复位墨系统失败次数
            /// </summary>
            [Description("复位墨系统测试失败次数")]
            public int ResetInkSystemFailCount
            {
                get;
                set;
            }

            /// <summary>
            /// 纸几盒测试次数
            /// </summary>
            [Description("纸盒测试次数")]
            public int PaperCount
            {
                get;
                set;
            }

            /// <summary>
            /// 纸几盒测试成功次数
            /// </summary>
            [Description("纸盒测试成功次数")]
            public int PaperSuccessCount
            {
                get;
                set;
            }

            /// <summary>
            /// 纸几盒测试失败次数
            /// </summary>
            [Description("纸盒测试失败次数")]
            public int PaperFailCount
            {
                get;
                set;
            }

            /// <summary>
            /// 复位纸系统测试次数
            /// </summary>
            [Description("复位纸系统测试次数")]
            public int ResetPaperSystemCount
            {
                get;
                set;
            }

            /// <summary>
            /// 复位纸系统成功次数
            /// </summary>
            [Description("复位纸系统测试成功次数")]
            public int ResetPaperSystemSuccessCount
            {
                get;
                set;
            }

            /// <summary>
            /// 复位纸系统失败次数
            /// </summary>
            [Description("复位纸系统测试失败次数")]
            public int ResetPaperSystemFailCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED1灯次数
            /// </summary>
            [Description("LED1灯测试次数")]
            public int LED1Count
            {
                get;
                set;
            }

            /// <summary>
            /// LED1灯成功次数
            /// </summary>
            [Description("LED1灯测试成功次数")]
            public int LED1SuccessCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED1灯失败次数
            /// </summary>
            [Description("LED1灯测试失败次数")]
            public int LED1FailCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED2灯次数
            /// </summary>
            [Description("LED2灯测试次数")]
            public int LED2Count
            {
                get;
                set;
            }

            /// <summary>
            /// LED2灯成功次数
            /// </summary>
            [Description("LED2灯测试成功次数")]
            public int LED2SuccessCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED2灯失败次数
            /// </summary>
            [Description("LED2灯测试失败次数")]
            public int LED2FailCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED3灯次数
            /// </summary>
            [Description("LED3灯测试次数")]
            public int LED3Count
            {
                get;
                set;
            }

            /// <summary>
            /// LED3灯成功次数
            /// </summary>
            [Description("LED3灯测试成功次数")]
            public int LED3SuccessCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED3灯失败次数
            /// </summary>
            [Description("LED3灯测试失败次数")]
            public int LED3FailCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED4灯次数
            /// </summary>
            [Description("LED4灯测试次数")]
            public int LED4Count
            {
                get;
                set;
            }

            /// <summary>
            /// LED4灯成功次数
            /// </summary>
            [Description("LED4灯测试成功次数")]
            public int LED4SuccessCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED4灯失败次数
            /// </summary>
            [Description("LED4灯测试失败次数")]
            public int LED4FailCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED5灯次数
            /// </summary>
            [Description("LED5灯测试次数")]
            public int LED5Count
            {
                get;
                set;
            }

            /// <summary>
            /// LED5灯成功次数
            /// </summary>
            [Description("LED5灯测试成功次数")]
            public int LED5SuccessCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED5灯失败次数
            /// </summary>
            [Description("LED5灯测试失败次数")]
            public int LED5FailCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED6灯次数
            /// </summary>
            [Description("LED6灯测试次数")]
            public int LED6Count
            {
                get;
                set;
            }

            /// <summary>
            /// LED6灯成功次数
            /// </summary>
            [Description("LED6灯测试成功次数")]
            public int LED6SuccessCount
            {
                get;
                set;
            }

            /// <summary>
            /// LED6灯失败次数
            /// </summary>
            [Description("LED6灯测试失败次数")]
            public int LED6FailCount
            {
                get;
                set;
            }
        }
    }
}
