/*
 * Runs a WPF child window that tests a serial LED control board. On load, a background thread
 * builds the board controller through CreateInstance, using the port name saved in a text file,
 * and a window hook watches for serial device removal. Entering a barcode enables the light
 * buttons and gives the log file a barcode-specific name. Each light button toggles on or off
 * based on its own text and counts success or failure in TestRsltClass; it can instead be added to
 * a selection that CircleTestUsrCtl runs in cycles through DoRealWorkEvent. Stopping a cycle waits
 * on a monitor thread for the run to end, then logs and shows the summary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DaldaRelPrinter;
using DaldaRelPrinter.Bejing_Obrorio;
using DaldaRelPrinter.Common;
using DaldaRelPrinter.Interface;

namespace testInterface
{
    public partial class Beijing_Obrorio_BothSideLedCtl : Xceed.Wpf.Toolkit.ChildWindow
    {
        /// <summary>
        /// Null until CreateInstance runs on a background thread from Init or OpenCOM. Handlers
        /// that can run earlier, such as WndProc, the start handler and Closing, check for null
        /// first.
        /// </summary>
        DaldaRelPrinter.Bejing_Obrorio.Beijing_Obrorio_BothSideLedCtl_Class thePrinter;
        private string title = "Beijing_Obrorio_BothSideLedCtl 测试工具 V1.3 ";//窗体标题
        private string logFileName = "Beijing_Obrorio_BothSideLedCtl检测日志.log";//日志文件名
        /// <summary>
        /// Static, so it is shared by every instance of this window. It is set only by the barcode
        /// handler.
        /// </summary>
        private static string strBarCode = string.Empty; //二维码扫描枪条码
        /// <summary>
        /// Sits next to the executable and holds the last port name. It is read by
        /// Common.GetLastCom, overwritten by AfterInitProcess and passed to
        /// Common.DeleteComRecordFile when a search throws.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory
            + "Beijing_Obrorio_BothSideLedCtl_LastUsingCom.txt";//最后使用的串口文件
        /// <summary>
        /// When WndProc receives this message it clears closeSelf, so Closing skips the
        /// confirmation prompt.
        /// </summary>
        private static int WM_CLOSE_CHILD = 0xAA;//关闭父窗口消息
        public IntPtr childHwnd;//窗口句柄
        public double childWidth;//窗口宽度
        public double childHeight;//窗口高度
        private bool closeSelf = true;//是否关闭当前窗口
        /// <summary>
        /// Buttons chosen for cyclic testing. SwitchAllBtnStatus and SwitchBtn change it; the start
        /// check and DoRealWorkEvent read it.
        /// </summary>
        private List<Button> listSelect = new List<Button>();//已选择的测试按钮
        /// <summary>
        /// Stays null until Init fills it, so select-all and unselect-all pass null if clicked
        /// before Init has run.
        /// </summary>
        private List<Button> listAllBtns = null;//所有测试按钮
        /// <summary>
        /// Replaced at each cycle start, so counts from manual clicks made before a run are not
        /// part of that run's report.
        /// </summary>
        private TestRsltClass testRslt = new TestRsltClass();//测试结果
        public Beijing_Obrorio_BothSideLedCtl instance = null;
        private static myDelegate execPage = null;
        private delegate void myDelegate(object sender, RoutedEventArgs e);

        #region 测试结果类
        /// <summary>
        /// Counters are grouped per light as total, success and fail triples. CalculTestCount
        /// receives this object together with the clicked button. The stop handler passes it
        /// through ReflectCommon.GetClassProperties into the printed result.
        /// </summary>
        public class TestRsltClass
        {
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }
            [Description("所有出口灯测试次数")]
            public int ControlAllExportLedsCount { get; set; }
            [Description("所有出口灯测试成功次数")]
            public int ControlAllExportLedsSuccessCount { get; set; }
            [Description("所有出口灯测试失败次数")]
            public int ControlAllExportLedsFailCount { get; set; }
            [Description("凭条出口灯测试次数")]
            public int ReceiptExportLedCount { get; set; }
            [Description("凭条出口灯测试成功次数")]
            public int ReceiptExportLedSuccessCount { get; set; }
            [Description("凭条出口灯测试失败次数")]
            public int ReceiptExportLedFailCount { get; set; }
            [Description("社保卡入口灯测试次数")]
            public int SocialSecurityCardLedCount { get; set; }
            [Description("社保卡入口灯测试成功次数")]
            public int SocialSecurityCardLedSuccessCount { get; set; }
            [Description("社保卡入口灯测试失败次数")]
            public int SocialSecurityCardLedFailCount { get; set; }
            [Description("就诊卡入口灯测试次数")]
            public int PatientIDCardLedCount { get; set; }
            [Description("就诊卡入口灯测试成功次数")]
            public int PatientIDCardLedSuccessCount { get; set; }
            [Description("就诊卡入口灯测试失败次数")]
            public int PatientIDCardLedFailCount { get; set; }
            [Description("银联卡入口灯测试次数")]
            public int UnionPayCardLedCount { get; set; }
            [Description("银联卡入口灯测试成功次数")]
            public int UnionPayCardLedSuccessCount { get; set; }
            [Description("银联卡入口灯测试失败次数")]
            public int UnionPayCardLedFailCount { get; set; }
        }
        #endregion

        #region 监控USB的插拔
        /// <summary>
        /// Same values as the Windows WM_DEVICECHANGE message and its DBT_ event codes. WndProc
        /// acts only on removal of a port-type device.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219;                 // 捕获USB设备第一个是否是串口设备的标志
        public const int DBT_DEVICEARRIVAL = 0x8000;                // 捕获USB插入事件。
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;       // USB移除事件
        private static readonly object LckObj = new object();
        public const uint DBT_DEVTYP_PORT = 0x00000003;             // 串口类型
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();
        /// <summary>
        /// Mirrors the header that Windows places at the start of a device-change broadcast. Only
        /// dbch_devicetype is read, to tell port devices from others.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }
        /// <summary>
        /// Three uint fields, 12 bytes in all because Pack 8 adds no padding here. WndProc uses
        /// that size as the offset to the port name, which follows these fields in the broadcast.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;

        }
        //获取当前USB设备及串口状态
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Runs for every window message. The close-child message only changes the closing
            // behaviour. A removal broadcast is ignored unless it is a port, a controller exists
            // and the named port equals UsingCOM. For example, removing COM5 while UsingCOM is
            // COM3 does nothing. The method always returns IntPtr.Zero without setting handled, so
            // messages continue to default processing.
            try
            {
                if (msg == WM_CLOSE_CHILD)
                {
                    this.closeSelf = false;
                }
                if (msg == WM_DEVICE_CHANGE)  // 捕获USB设备的串口及设备类型  
                {
                    // 如果是串口  
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                    {           // 移除串口  
                        // lParam points to the broadcast, and its header has to be read before the
                        // device type is known.
                        DEV_BROADCAST_HDR _dbh = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        if (_dbh.dbch_devicetype != DBT_DEVTYP_PORT) { return IntPtr.Zero; }

                        if (this.thePrinter == null) { return IntPtr.Zero; }

                        // The name is read as a UTF-16 string starting 12 bytes past lParam, where
                        // the port name begins.
                        var portName = Marshal.PtrToStringUni((IntPtr)((Int64)lParam + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));
                        if (portName != this.thePrinter.UsingCOM) { return IntPtr.Zero; }

                        //此串口没有找到或者找到的串口被拔出
                        if (this.thePrinter.IsFindCOM)
                        {
                            // A running cycle is stopped before the port closes, so its final
                            // report is built from the counts collected so far.
                            if (this.ctucBothsideLedCtlBoard.isCircleTesting)
                            {
                                CtucBothsideLedCtlBoard_StopCircleTestEvent(null, null);
                            }

                            Common.UpdateMsgTxt(this.ucsmBothSideLedCtl.lbMsg, "串口设备被拔出，自动关闭串口！");
                            this.thePrinter.CloseCOM();
                            this.ucbcocBothSideLedCtl.btnSwitchCOM.Content = "打开串口";
                            // Light buttons stay disabled until the port is reopened through the
                            // switch button.
                            Common.switch_button_state(this.gpboxBothsideLedControlBoard, false);
                            this.ucbcocBothSideLedCtl.btnSwitchCOM.IsEnabled = true;
                            // Caption is set directly here, which is possible because WndProc runs
                            // on the UI thread.
                            this.Caption = this.title;
                        }
                        else
                        {
                            Common.UpdateMsgTxt(this.ucsmBothSideLedCtl.lbMsg, "串口设备被拔出！");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here only shows a message, so the window keeps receiving messages.
                Common.UpdateMsgTxt(this.ucsmBothSideLedCtl.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }

            return IntPtr.Zero;
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// The whole grid is disabled until Init finishes its first search. childHwnd records
        /// whichever window is in the foreground when the constructor runs.
        /// </summary>
        public Beijing_Obrorio_BothSideLedCtl()
        {
            InitializeComponent();
            this.Closing += Beijing_Obrorio_BothSideLedCtl_Closing;

            this.Caption = "自动寻找串口中...";
            Common.switch_button_state(this.gridBeijing_Obrorio_BothSideLedCtl, false);//禁止操作

            childHwnd = GetForegroundWindow();
            childWidth = this.Width;
            childHeight = this.Height;

            // CircleTestUsrCtl raises these events to drive cyclic testing; the control owns the
            // cycle loop and calls back into this window.
            this.ctucBothsideLedCtlBoard.StartCircleTestEvent += new CircleTestUsrCtl.StartCircleTestDele(CtucBothsideLedCtlBoard_StartCircleTestEvent);
            this.ctucBothsideLedCtlBoard.StopCircleTestEvent += new CircleTestUsrCtl.StopCircleTestDele(CtucBothsideLedCtlBoard_StopCircleTestEvent);
            this.ctucBothsideLedCtlBoard.DoRealWorkEvent += new CircleTestUsrCtl.DoRealWorkDele(CtucBothsideLedCtlBoard_DoRealWorkEvent);
            this.ctucBothsideLedCtlBoard.SelectAllEvent += new CircleTestUsrCtl.SelectAllDele(CtucBothsideLedCtlBoard_SelectAllEvent);
            this.ctucBothsideLedCtlBoard.UnSelectAllEvent += new CircleTestUsrCtl.UnSelectAllDele(CtucBothsideLedCtlBoard_UnSelectAllEvent);

            this.ucbcocBothSideLedCtl.InputBarCodeEvent += new UsrCtlBarCodeOpenCom.InputBarCodeDele(UcbcocBothSideLedCtl_InputBarCodeEvent);
            this.ucbcocBothSideLedCtl.SwitchComEvent += new UsrCtlBarCodeOpenCom.SwitchComDele(UcbcocBothSideLedCtl_SwitchComEvent);
        }

        /// <summary>
        /// The button text is the state: text starting with "打开" means open. Opening disables the
        /// button and runs OpenCOM on a background thread, which prevents a second search starting.
        /// AfterInitProcess or OpenCOM's catch re-enables it. The close branch is reached only
        /// after AfterInitProcess has labelled the button "关闭串口", which requires an existing
        /// controller that found its port.
        /// </summary>
        private void UcbcocBothSideLedCtl_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            if (this.ucbcocBothSideLedCtl.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                this.ucbcocBothSideLedCtl.btnSwitchCOM.IsEnabled = false;
                this.ucbcocBothSideLedCtl.btnSwitchCOM.Content = "正在打开串口";
                Common.switch_button_state(this.gpboxBothsideLedControlBoard, false);
                Thread tdOpenCom = new Thread(new ThreadStart(OpenCOM));
                tdOpenCom.IsBackground = true;
                tdOpenCom.Start();
            }
            else
            {
                this.thePrinter.CloseCOM();
                this.ucbcocBothSideLedCtl.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(this.gpboxBothsideLedControlBoard, false);
                this.ucbcocBothSideLedCtl.btnSwitchCOM.IsEnabled = true;
                //控制标题显示串口
                UpdateWindowTitle(title);
            }
        }

        /// <summary>
        /// Empty or whitespace-only input disables the light buttons again. Otherwise later log
        /// writes go to a barcode-specific file; for example, barcode A1 gives
        /// "Beijing_Obrorio_BothSideLedCtl_条码A1检测日志.log".
        /// </summary>
        private void UcbcocBothSideLedCtl_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            strBarCode = this.ucbcocBothSideLedCtl.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                Common.switch_button_state(this.gpboxBothsideLedControlBoard, false);
                return;
            }
            else
            {
                Common.switch_button_state(this.gpboxBothsideLedControlBoard, true);
                //允许测试
                this.ctucBothsideLedCtlBoard.btnStartTest.IsEnabled = true;
                logFileName = "Beijing_Obrorio_BothSideLedCtl_条码" + strBarCode + "检测日志.log";
            }
        }
        #endregion

        #region 自定义循环测试事件处理方法
        /// <summary>
        /// In milliseconds. The start handler sets it from the seconds chosen in the combo box, so
        /// "3" becomes 3000.
        /// </summary>
        private int interval = 1000;//测试间隔时间
        /// <summary>
        /// CircleTestUsrCtl calls this for each cycle; the selected buttons and the interval go to
        /// AutoTestCommon.TestInterface.
        /// </summary>
        private void CtucBothsideLedCtlBoard_DoRealWorkEvent()
        {
            AutoTestCommon.TestInterface<Beijing_Obrorio_BothSideLedCtl>(this.listSelect, this.instance, this.interval);
        }
        private void CtucBothsideLedCtlBoard_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(this.listAllBtns, this.listSelect, true);
        }

        private void CtucBothsideLedCtlBoard_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(this.listAllBtns, this.listSelect, false);
        }

        /// <summary>
        /// Sets isStop and asks the control to stop, then polls isRunning every millisecond on a
        /// background STA thread. This keeps the UI thread free while the current step finishes.
        /// Only after the run ends does it re-enable the controls, copy round counts into testRslt,
        /// and log and show the report on the UI thread through Dispatcher.Invoke. WndProc also
        /// calls it with null arguments when the port is unplugged.
        /// </summary>
        private void CtucBothsideLedCtlBoard_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            this.ctucBothsideLedCtlBoard.isStop = true;
            this.ctucBothsideLedCtlBoard.StopCircleTest();
            Thread circleTestStopMonitor = new Thread(new ThreadStart(() =>
            {
                while (this.ctucBothsideLedCtlBoard.isRunning)
                {
                    Thread.Sleep(1);
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    Common.switch_button_state(this.gridBeijing_Obrorio_BothSideLedCtl, true);//允许操作
                    // A port closed during the cycle (device unplugged) keeps its light buttons off.
                    Common.switch_button_state(this.gpboxBothsideLedControlBoard, this.thePrinter.IsFindCOM);
                    this.ucbcocBothSideLedCtl.btnSwitchCOM.IsEnabled = true;
                    this.ctucBothsideLedCtlBoard.btnStopTest.IsEnabled = false;
                    this.testRslt.testCount = this.ctucBothsideLedCtlBoard.testCount;
                    this.testRslt.realTestCount = this.ctucBothsideLedCtlBoard.realTestCount;
                    var testResult = this.ctucBothsideLedCtlBoard.PrintTestResult(ReflectCommon.GetClassProperties<TestRsltClass>(this.testRslt));
                    // Goes to the current logFileName, which is the barcode-specific file if a
                    // barcode was entered.
                    log.WriteLog(this.logFileName, testResult);//记录测试结果到日志
                    this.ctucBothsideLedCtlBoard.btnStopTest.IsEnabled = false;
                    MessageBox.Show(testResult);
                }));
            }));
            circleTestStopMonitor.SetApartmentState(ApartmentState.STA);
            circleTestStopMonitor.IsBackground = true;
            circleTestStopMonitor.Start();
        }

        private void CtucBothsideLedCtlBoard_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // Nothing is sent unless a port was found; a click before Init has created thePrinter
            // gets the same message.
            if (this.thePrinter == null || !this.thePrinter.IsFindCOM)
            {
                MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                return;
            }


            // At least one button must be selected, otherwise no cycle starts.
            if (!(this.listSelect.Count > 0))
            {
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
                return;
            }

            // The selected item must be whole seconds as integer text; int.Parse throws otherwise,
            // and nothing in this method catches it.
            this.interval = int.Parse(this.ctucBothsideLedCtlBoard.cbboxTestInterval.SelectedItem.ToString());
            this.interval = this.interval * 1000;
            this.testRslt = new TestRsltClass();
            // The grid stays disabled for the whole run; the stop monitor thread re-enables it.
            Common.switch_button_state(this.gridBeijing_Obrorio_BothSideLedCtl, false);//禁止操作
            this.ctucBothsideLedCtlBoard.StartCircleTest();
        }
        #endregion

        #region 关闭窗口触发事件
        /// <summary>
        /// While closeSelf is true, the user must confirm. Answering No cancels before the port is
        /// closed or the hook removed, so the window stays fully working. After the close-child
        /// message, closing proceeds without asking. In both paths that continue, the port is
        /// closed if a controller exists and the message hook is removed.
        /// </summary>
        private void Beijing_Obrorio_BothSideLedCtl_Closing(object sender, CancelEventArgs e)
        {
            if (closeSelf)
            {
                var ret = MessageBox.Show("确定要关闭Beijing_Obrorio_BothSideLedCtl测试工具?", "提示", MessageBoxButton.YesNo);
                if (ret == MessageBoxResult.No) { e.Cancel = true; return; }
                Common.FlushMemory();
            }
            if (this.thePrinter != null)
            {
                this.thePrinter.CloseCOM();
            }
            // The same HwndSource that Window_Loaded hooked; it exists only once the window has
            // been shown.
            var source = PresentationSource.FromVisual(this) as HwndSource;
            source.RemoveHook(this.WndProc);
        }
        #endregion

        #region 更新Control控件的值
        /// <summary>
        /// Goes through Dispatcher.Invoke so Init and OpenCOM can call it from their background
        /// threads. The caller waits until the caption has changed.
        /// </summary>
        private void UpdateWindowTitle(string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Caption = msg;
            }));
        }

        /// <summary>
        /// 通过线程委托修改GroupBox标题
        /// </summary>
        /// <param name="gbox">GroupBox名称</param>
        /// <param name="msg">要修改的文本内容</param>
        private void UpdateGroupBoxTitle(GroupBox gbox, string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                gbox.Header = msg;
            }));
        }
        #endregion

        #region 接口方法

        #region 查找连接打印机串口委托方法
        /// <summary>
        /// 委托查找串口方法
        /// </summary>
        private void Init()
        {
            // Runs on the background thread started by Window_Loaded. It builds the list of all
            // five light buttons and, if select-all is checked, preselects them for cycling. It
            // then creates the controller and reports through AfterInitProcess(true). Init itself
            // never calls FindCOM, so the result shown depends on the state the new controller
            // instance holds.
            try
            {
                this.listAllBtns = new List<Button> { 
                    this.btnControlAllExportLeds, 
                    this.btnReceiptExportLed,                    
                    this.btnSocialSecurityCardLed,
                    this.btnPatientIDCardLed,
                    this.btnUnionPayCardLed
                };                     
                if (AutoTestCommon.GetCheckBoxValue(this.ctucBothsideLedCtlBoard.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(this.listAllBtns, this.listSelect, true);
                }
                CreateInstance();
                AfterInitProcess(true);
            }
            catch (Exception ex)
            {
                // Any failure returns the switch button to its open state so the user can retry by
                // hand.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.ucbcocBothSideLedCtl.btnSwitchCOM.IsEnabled = true;
                    this.ucbcocBothSideLedCtl.btnSwitchCOM.Content = "打开串口";
                }));

                Common.DeleteComRecordFile(LastComPath, ex.Message);
                UpdateWindowTitle(this.title + "（串口：未找到）");
                log.WriteLog(this.logFileName, this.title + "（查找串口出错）：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 窗口加载完成处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The first search runs on a background thread so the window can render. The hook is
            // added here because the window's HwndSource is available only after loading.
            Thread fdOpenCom = new Thread(Init);
            fdOpenCom.IsBackground = true;
            fdOpenCom.Start();
            var source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
        }
        #endregion

        #region 打开/关闭指定按钮的Led灯
        /// <summary>
        /// 打开或者关闭指定按钮的Led灯
        /// </summary>
        /// <param name="classObj">当前类实例</param>
        /// <param name="btn">当前按钮</param>
        /// <param name="lightType">开灯或者关灯</param>
        private void TurnOnOffLight(Beijing_Obrorio_BothSideLedCtl_Class classObj, Button btn, LightInfo.EnumLightType lightType)
        {
            // Button text doubles as the light state. For example, "开X√" has √ removed to give
            // "开X", which turns the light on and relabels the button "关X"; the opposite prefix
            // turns it off. The IsLight result and button go to CalculTestCount, which updates
            // testRslt and returns the message shown. The label flips whether or not the command
            // succeeded.
            string btnTag = string.Empty;//当前按钮标题
            string msg = string.Empty;//显示处理结果的消息
            //去除按钮的Tag属性值和√符号
            btnTag = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btn), "√");

            if (btnTag.StartsWith("开"))//开灯
            {
                msg = AutoTestCommon.CalculTestCount<TestRsltClass>(this.testRslt, btn, classObj.TurnOnLight(lightType).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "关" + btnTag.Substring(1));//更改按钮文字和Tag值
            }
            else
            {
                msg = AutoTestCommon.CalculTestCount<TestRsltClass>(this.testRslt, btn, classObj.TurnOffLight(lightType).IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "开" + btnTag.Substring(1));//更改按钮文字和Tag值
            }
            Common.UpdateMsgTxt(this.ucsmBothSideLedCtl.lbMsg, msg + "\r\n");
        }

        /// <summary>
        /// 打开或关闭指定按钮的Led灯
        /// </summary>
        /// <param name="btn">当前按钮</param>
        private void TurnOnOffAllLight(Button btn)
        {
            // Same toggle as TurnOnOffLight, but it calls the controller's string overloads with
            // an empty argument instead of a LightInfo light type.
            string btnTag = string.Empty;//当前按钮标题
            string msg = string.Empty;//显示处理结果的消息
            //去除按钮的Tag属性值和√符号
            btnTag = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btn), "√");

            if (btnTag.StartsWith("开"))//开灯
            {
                msg = AutoTestCommon.CalculTestCount<TestRsltClass>(this.testRslt, btn, this.thePrinter.TurnOnLight("").IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "关" + btnTag.Substring(1));//更改按钮文字和Tag值
            }
            else
            {
                msg = AutoTestCommon.CalculTestCount<TestRsltClass>(this.testRslt, btn, this.thePrinter.TurnOffLight("").IsLight, logFileName, "成功", "失败");
                Common.SetBtnText(btn, "开" + btnTag.Substring(1));//更改按钮文字和Tag值
            }
            Common.UpdateMsgTxt(this.ucsmBothSideLedCtl.lbMsg, msg + "\r\n");
        }
        #endregion

        #region 打开串口按钮单击事件
        /// <summary>
        /// Same open or close toggle as the switch event, but opening leaves the light buttons'
        /// enabled state as it is. Call uses it to open or close the port.
        /// </summary>
        private void btnFindCOM_Click(object sender, RoutedEventArgs e)
        {
            if (this.ucbcocBothSideLedCtl.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                this.ucbcocBothSideLedCtl.btnSwitchCOM.IsEnabled = false;
                this.ucbcocBothSideLedCtl.btnSwitchCOM.Content = "正在打开串口";

                Thread tdOpenCom = new Thread(new ThreadStart(OpenCOM));
                tdOpenCom.IsBackground = true;
                tdOpenCom.Start();
            }
            else
            {
                this.thePrinter.CloseCOM();
                this.ucbcocBothSideLedCtl.btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(this.gpboxBothsideLedControlBoard, false);
                this.ucbcocBothSideLedCtl.btnSwitchCOM.IsEnabled = true;
                //控制标题显示串口
                UpdateWindowTitle(title);
            }
        }
        #endregion

        #region 所有灯光行为按钮单击事件

        /// <summary>
        /// 所有灯光行为按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnControlAllExportLeds_Click(object sender, RoutedEventArgs e)
        {
            // btnName is set first so any error message can include it. When SwitchBtn returns
            // true, the click ends there and no command is sent. Otherwise the light is toggled
            // and JudgeCirTestingBtnStatus is given the selection and the button.
            string btnName = "";
            try
            {
                btnName = Common.RemoveLastChar(Common.GetBtnText(this.btnControlAllExportLeds), "√");
                if (this.ctucBothsideLedCtlBoard.SwitchBtn(this.listSelect, this.btnControlAllExportLeds)) { return; }

                TurnOnOffAllLight(this.btnControlAllExportLeds);
                this.ctucBothsideLedCtlBoard.JudgeCirTestingBtnStatus(this.listSelect, this.btnControlAllExportLeds);
            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(this.ucsmBothSideLedCtl.lbMsg, btnName + "操作异常：" + ex.Message);
            }
        }
        #endregion

        #region 单个灯光按钮单击事件
        /// <summary>
        /// 单个灯光按钮的操作
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="lightType"></param>
        private void LightOperate(Button btn, LightInfo.EnumLightType lightType)
        {
            // Shared by the four single-light buttons, following the same SwitchBtn, toggle and
            // status steps as the all-lights handler. Errors are shown in the message area instead
            // of propagating.
            string btnName = "";
            try
            {
                btnName = Common.RemoveLastChar(Common.GetBtnText(btn), "√");
                if (this.ctucBothsideLedCtlBoard.SwitchBtn(this.listSelect, btn)) { return; }

                TurnOnOffLight(this.thePrinter, btn, lightType);
                this.ctucBothsideLedCtlBoard.JudgeCirTestingBtnStatus(this.listSelect, btn);
            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(this.ucsmBothSideLedCtl.lbMsg, btnName + "操作异常：" + ex.Message);
            }
        }
        /// <summary>
        /// Each single-light handler passes its own LightInfo.EnumLightType member, which selects
        /// the light the controller drives.
        /// </summary>
        private void btnReceiptExportLed_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnReceiptExportLed, LightInfo.EnumLightType.出口004);
        }
        private void btnSocialSecurityCardLed_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnSocialSecurityCardLed, LightInfo.EnumLightType.入口002);
        }
        private void btnPatientIDCardLed_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnPatientIDCardLed, LightInfo.EnumLightType.入口003);
        }
        private void btnUnionPayCardLed_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(this.btnUnionPayCardLed, LightInfo.EnumLightType.入口004);
        }
        #endregion

        #region 作为子窗体时需要调用的方法
        /// <summary>
        /// Calls btnFindCOM_Click with null arguments, which opens or closes the port depending on
        /// the switch button's current text.
        /// </summary>
        public void Call(object o1, object o2, object o3)
        {
            MessageBox.Show("shit");
            btnFindCOM_Click(null, null);
        }
        #endregion

        #region 其它按钮单击事件
        /// <summary>
        /// 其它按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region 查找串口完成后处理信息方法
        /// <summary>
        /// 查找串口完成后的处理操作
        /// </summary>
        public void AfterInitProcess(bool firstInit)
        {
            // firstInit true comes from Init: the light buttons stay disabled until a barcode is
            // entered. False comes from OpenCOM and enables them at once. When no port is found,
            // the controller's Msg is shown in a message box from the calling background thread.
            string titleTemp = string.Empty;
            if (this.thePrinter.IsFindCOM)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    //这个方法的目的是当程序启时扫描到串口，然后关闭程序再打开，此时无需再挨个输入条码了，直达测试及单击进行单个灯光测试界面
                    if (firstInit)
                    {
                        Common.switch_button_state(this.gpboxBothsideLedControlBoard, false);//设置成禁止单击所有按钮状态
                    }
                    else
                    {
                        Common.switch_button_state(this.gpboxBothsideLedControlBoard, true);//设置成允许单击所有按钮状态
                    }
                    this.ctucBothsideLedCtlBoard.btnStopTest.IsEnabled = false;
                    this.ucbcocBothSideLedCtl.btnSwitchCOM.IsEnabled = true;
                    this.ucbcocBothSideLedCtl.btnSwitchCOM.Content = "关闭串口";
                }));
                //控制标题显示串口
                titleTemp=this.title + "（串口：" + this.thePrinter.UsingCOM + "）";
                UpdateWindowTitle(titleTemp);
                
            }
            else
            {
                titleTemp = this.title + "（串口：未找到）";
                UpdateWindowTitle(titleTemp);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Common.switch_button_state(this.gpboxBothsideLedControlBoard, false);
                    this.ucbcocBothSideLedCtl.btnSwitchCOM.IsEnabled = true;
                    this.ucbcocBothSideLedCtl.btnSwitchCOM.Content = "打开串口";
                }));
                MessageBox.Show(thePrinter.Msg);
            }

            // Runs whether or not a port was found, so the next GetLastCom reads whatever UsingCOM
            // holds now.
            File.WriteAllText(LastComPath, this.thePrinter.UsingCOM);
        }
        #endregion

        #region 获取串口打印机操作类实例
        /// <summary>
        /// 获取串口打印机操作类实例
        /// </summary>
        /// <returns></returns>
        private Beijing_Obrorio_BothSideLedCtl_Class CreateInstance()
        {
            // Double-checked locking, so Init and OpenCOM threads racing here build at most one
            // controller. LckObj is static and therefore shared by all instances of this window. A
            // saved port name selects the constructor that takes it; otherwise the parameterless
            // one is used.
            if (thePrinter == null)
            {
                lock (LckObj)
                {
                    if (thePrinter == null)
                    {
                        string lastCom = Common.GetLastCom(this.LastComPath);
                        if (!string.IsNullOrEmpty(lastCom))
                        {
                            thePrinter = new Beijing_Obrorio_BothSideLedCtl_Class(lastCom);
                            if (thePrinter == null)//再实例化一次
                            {
                                thePrinter = new Beijing_Obrorio_BothSideLedCtl_Class(lastCom);
                            }
                        }
                        else
                        {
                            thePrinter = new Beijing_Obrorio_BothSideLedCtl_Class();
                            if (thePrinter == null)//再实例化一次
                            {
                                thePrinter = new Beijing_Obrorio_BothSideLedCtl_Class();
                            }
                        }
                    }
                }
            }
            return this.thePrinter;
        }
        #endregion

        #region 打开新串口委托方法
        /// <summary>
        /// Runs on a background thread from either switch handler. It reads the saved port, ensures
        /// a controller exists, asks it to FindCOM with that name, then reports through
        /// AfterInitProcess(false).
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                string lastCom = Common.GetLastCom(this.LastComPath);
                CreateInstance();
                if (this.thePrinter != null)
                {
                    this.thePrinter.FindCOM(lastCom);
                }
                AfterInitProcess(false);
            }
            catch (Exception ex)
            {
                // Failure recovery matches Init: the switch button is reset, the title shows no
                // port, and the error is logged and shown.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.ucbcocBothSideLedCtl.btnSwitchCOM.IsEnabled = true;
                    this.ucbcocBothSideLedCtl.btnSwitchCOM.Content = "打开串口";
                }));

                Common.DeleteComRecordFile(LastComPath, ex.Message);
                UpdateWindowTitle(title + "（串口：未找到）");
                log.WriteLog(logFileName, title + "（查找串口出错）：" + ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        #endregion
    }
}
