/*
 * Runs a serial-port test window for a control board. From it the user switches lights and
 * lighting modes, reads paper-box and ink-box state, checks and toggles a shake alarm and resets
 * the board, and each test adds to the counters in TestRsltClass. On load, Window_Loaded starts
 * Init on a background thread, and Init builds the printer object through CreateInstance, reusing
 * a port name read from LastComPath when one is recorded. AfterInitProcess then pushes the title,
 * the button layout and the switch-button text back onto the UI thread. The window also hooks
 * WndProc so that unplugging the serial device named in thePrinter.UsingCOM closes the port and
 * stops any loop test. Loop tests are started, stepped and stopped through events raised by
 * ctucMainCtlBoard, and every device button first asks SwitchBtn whether the click should only
 * change the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Runtime.InteropServices;
using JuDingPrinter.allglb;
using JuDingPrinter.Bejing_Obrorio;
using JuDingPrinter;
using Xceed.Wpf.Toolkit;
using JuDingPrinter.Interface.LightInfo;
using JuDingPrinter.Common;
using JuDingPrinter.net_contact;
using JuDingPrinter.Interface;
using intefaceCommon = JuDingPrinter.Common;
using JuDingPrinter.Interface.JuDingPrinterEntity;
using MessageBox = System.Windows.MessageBox;

namespace testInterface
{
    /// <summary>
    /// Bejing_Obrorio_Independ.xaml 的交互逻辑
    /// </summary>
    public partial class Bejing_Obrorio_Independ : ChildWindow
    {
        /// <summary>
        /// Static, so every instance of this window shares one barcode value;
        /// UcbcocSDP_7D_InputBarCodeEvent sets it and puts it into logFileName.
        /// </summary>
        private static string strBarCode = string.Empty;
        /// <summary>
        /// Message number that WndProc matches to clear closeSelf, so the next Closing event skips
        /// the confirmation prompt and FlushMemory but still closes the port and removes the hook.
        /// </summary>
        private static int WM_CLOSE_CHILD = 170;
        
        /// <summary>
        /// Null until CreateInstance (from Init) or OpenCOM (from the switch button) builds it;
        /// WndProc, Closing and CreateInstance test for null, while the button handlers call it
        /// directly.
        /// </summary>
        private JuDingPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ thePrinter;
        /// <summary>
        /// Returns the handle of whichever window is in the foreground at the moment of the call;
        /// the constructor stores that in childHwnd.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")] 
        public static extern IntPtr GetForegroundWindow(); 
        /// <summary>
        /// Set once in the constructor, together with childWidth and childHeight, which take
        /// this.Width and this.Height at that moment.
        /// </summary>
        public IntPtr childHwnd; 
        public double childWidth; 
        public double childHeight;
        
        #region WndProc
        /// <summary>
        /// Standard Windows device-change message and event codes: WndProc acts only on
        /// WM_DEVICECHANGE with the removal-complete event for a port-type device.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219;   //USB检测
        public const int DBT_DEVICEARRIVAL = 0x8000;  // 设备插入
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004; // 设备卸除
        public const UInt32 DBT_DEVTYP_PORT = 0x00000003; // 串口设备
        /// <summary>
        /// Mirrors the three 32-bit header fields of a port broadcast; only its size is used, as
        /// the byte offset where the port name begins.
        /// </summary>
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            /// <summary>
            /// Three 4-byte fields, so Marshal.SizeOf gives 12 and the name is read from lParam
            /// plus 12.
            /// </summary>
            public UInt32 dbcp_size;
            public UInt32 dbcp_devicetype;
            public UInt32 dbcp_reserved;
        }
        /// <summary>
        /// Read first from lParam to learn the device type before the buffer is treated as a port
        /// broadcast with a name after the header.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        /// <summary>
        /// Hook added in Window_Loaded and removed in Closing. It always returns IntPtr.Zero and
        /// never sets handled, so every message still reaches the normal window processing after
        /// this code has looked at it.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                // Clearing closeSelf makes the Closing handler skip the Yes/No prompt the next
                // time the window closes.
                if(msg == WM_CLOSE_CHILD)
                {
                    closeSelf = false;
                }
                if (msg == WM_DEVICE_CHANGE) // USB变化
                {
                    // Only removal-complete events are acted on; device arrival is ignored, so a
                    // replugged device needs the open-port button again.
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)
                    {
                        DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        // Other device types, such as volumes or interfaces, return here before
                        // the code tries to read a port name that their broadcast does not carry.
                        if (hdr.dbch_devicetype != DBT_DEVTYP_PORT) //串口变化      
                        {
                            return IntPtr.Zero;
                        }

                        // A removal that arrives before Init or OpenCOM has built the printer
                        // object has nothing to compare against.
                        if (thePrinter == null)
                        {
                            return IntPtr.Zero;
                        }

                        // Size of the fixed header (12 bytes), used as the offset of the name
                        // string within the broadcast.
                        int bufSize = Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed));
                        // Reads a UTF-16 string from 12 bytes past lParam, for example "COM3",
                        // which must equal UsingCOM exactly for the window to react.
                        string name = Marshal.PtrToStringUni(new IntPtr(lParam.ToInt64() + bufSize));
                        if (name != thePrinter.UsingCOM)
                        {
                            return IntPtr.Zero;
                        }

                        // IsFindCOM tells whether this window currently holds the port open; if it
                        // does, the port is torn down here, and otherwise only a notice is shown.
                        if (thePrinter.IsFindCOM)
                        {
                            // A running loop test is stopped first through the same handler as the
                            // Stop button, which also logs and shows the totals collected so far.
                            if (ctucMainCtlBoard.isCircleTesting)
                            {
                                CtucMainCtlBoard_StopCircleTestEvent(null, null);
                            }
                            intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, "串口设备被拔出，自动关闭串口！");
                            // After closing, the switch button text goes back to the open wording,
                            // so its next click takes the open branch of
                            // UcbcocSDP_7D_SwitchComEvent.
                            thePrinter.CloseCOM();
                            ucbcocSDP_7D.btnSwitchCOM.Content = "打开串口";
                            // The command group box is passed false, and only the switch button is
                            // re-enabled, so the user can reopen the port once the device is back.
                            intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, false);
                            ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;
                            // WndProc runs on the window's own thread, so Caption is set directly
                            // instead of through UpdateWindowTitle.
                            this.Caption = title;                            
                        }
                        else
                        {
                            // The port was not open, so only the removal is reported.
                            intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, "串口设备被拔出！");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the broadcast, for example in PtrToStructure, is shown
                // in the message list instead of escaping the hook.
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }
            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// Default log name, used until a barcode is entered; afterwards the barcode is part of the
        /// name, so each unit under test gets its own log.
        /// </summary>
        private string logFileName = "SDP_7D检测日志.log";
        /// <summary>
        /// File in the application base directory that GetLastCom reads for a recorded port name;
        /// Init and OpenCOM pass it to DeleteComRecordFile when setup throws.
        /// </summary>
        private string LastComPath = AppDomain.CurrentDomain.BaseDirectory +
                                     "SDP_7D_UsingCOM.config.bak";

        /// <summary>
        /// Base title, chosen again in AfterInitProcess from IsBothSideLedCtl; the window caption
        /// adds the port name, or a not-found note, after it.
        /// </summary>
        string title = "SDP_7D 测试工具 V1.0 ";
        /// <summary>
        /// True by default, so closing asks for confirmation; WndProc clears it when it receives
        /// WM_CLOSE_CHILD.
        /// </summary>
        private bool closeSelf = true;
        /// <summary>
        /// Delay between loop-test steps in milliseconds; the start handler sets it from the
        /// interval combo box in seconds times 1000.
        /// </summary>
        int interval = 1000;
        /// <summary>
        /// Buttons chosen for the loop test; SwitchBtn, JudgeCirTestingBtnStatus,
        /// SwitchAllBtnStatus and TestInterface all receive this same list.
        /// </summary>
        List<System.Windows.Controls.Button> listSelect = new List<System.Windows.Controls.Button>();
        /// <summary>
        /// Static lock object for the double-checked creation in CreateInstance.
        /// </summary>
        private static readonly object LckObj = new object();
        /// <summary>
        /// Null until Init fills it; AddOrDelButtons then replaces it with the buttons the detected
        /// board type shows, and select-all works on it.
        /// </summary>
        List<Button> listAllBtns=null;        

        #region 统计测试结果

        /// <summary>
        /// Replaced with a fresh instance each time a loop test starts, so totals cover one run;
        /// handlers add to it, and the stop handler passes it to ReflectCommon.GetClassProperties
        /// for the printed result.
        /// </summary>
        TestRsltClass testRslt = new TestRsltClass();
        /// <summary>
        /// Each tested function has three counters: attempts, successes and failures. The paper-box
        /// and ink-box handlers increment theirs by hand, and the other handlers pass testRslt and
        /// their button to CalculTestCount.
        /// </summary>
        public class TestRsltClass
        {
            /// <summary>
            /// 计划测试轮数
            /// </summary>
            [System.ComponentModel.Description("计划测试轮数")]
            public int testCount { get; set; }
            /// <summary>
            /// 实际测试轮数
            /// </summary>
            [System.ComponentModel.Description("实际测试轮数")]
            public int realTestCount { get; set; }
            /// <summary>
            /// 所有灯测试次数
            /// </summary>
            [System.ComponentModel.Description("所有灯测试次数")]
            public int AllLightCount { get; set; }
            /// <summary>
            /// 所有灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("所有灯测试成功次数")]
            public int AllLightSuccessCount { get; set; }
            /// <summary>
            /// 所有灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("所有灯测试失败次数")]
            public int AllLightFailCount { get; set; }

            /// <summary>
            /// 取报告口灯测试次数
            /// </summary>
            [System.ComponentModel.Description("取报告口灯测试次数")]
            public int The451PrintPortLightCount { get; set; }
            /// <summary>
            /// 取报告口灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("取报告口灯测试成功次数")]
            public int The451PrintPortLightSuccessCount { get; set; }
            /// <summary>
            /// 取报告口灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("取报告口灯测试失败次数")]
            public int The451PrintPortLightFailCount { get; set; }

            /// <summary>
            /// 证卡打印机灯测试次数
            /// </summary>
            [System.ComponentModel.Description("证卡打印机灯测试次数")]
            public int LicenceCardPrinterLightCount { get; set; }
            /// <summary>
            /// 证卡打印机灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("证卡打印机灯测试成功次数")]
            public int LicenceCardPrinterLightSuccessCount { get; set; }
            /// <summary>
            /// 证卡打印机灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("证卡打印机灯测试失败次数")]
            public int LicenceCardPrinterLightFailCount { get; set; }

            /// <summary>
            /// 社保卡灯测试次数
            /// </summary>
            [System.ComponentModel.Description("社保卡灯测试次数")]
            public int SocialSecurityCardLightCount { get; set; }
            /// <summary>
            /// 社保卡灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("社保卡灯测试成功次数")]
            public int SocialSecurityCardLightSuccessCount { get; set; }
            /// <summary>
            /// 社保卡灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("社保卡灯测试失败次数")]
            public int SocialSecurityCardLightFailCount { get; set; }

            /// <summary>
            /// 就诊卡灯测试次数
            /// </summary>
            [System.ComponentModel.Description("就诊卡灯测试次数")]
            public int PatientIDCardLightCount { get; set; }
            /// <summary>
            /// 就诊卡灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("就诊卡灯测试成功次数")]
            public int PatientIDCardLightSuccessCount { get; set; }
            /// <summary>
            /// 就诊卡灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("就诊卡灯测试失败次数")]
            public int PatientIDCardLightFailCount { get; set; }

            /// <summary>
            /// 银联卡灯测试次数
            /// </summary>
            [System.ComponentModel.Description("银联卡灯测试次数")]
            public int UnionPayCardLightCount { get; set; }
            /// <summary>
            /// 银联卡灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("银联卡灯测试成功次数")]
            public int UnionPayCardLightSuccessCount { get; set; }
            /// <summary>
            /// 银联卡灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("银联卡灯测试失败次数")]
            public int UnionPayCardLightFailCount { get; set; }

            /// <summary>
            /// 身份证灯测试次数
            /// </summary>
            [System.ComponentModel.Description("身份证灯测试次数")]
            public int IDCardLightCount { get; set; }
            /// <summary>
            /// 身份证灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("身份证灯测试成功次数")]
            public int IDCardLightSuccessCount { get; set; }
            /// <summary>
            /// 身份证灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("身份证灯测试失败次数")]
            public int IDCardLightFailCount { get; set; }

            /// <summary>
            /// 凭条口灯测试次数
            /// </summary>
            [System.ComponentModel.Description("凭条口灯测试次数")]
            public int ReceiptExportLightCount { get; set; }
            /// <summary>
            /// 凭条口灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("凭条口灯测试成功次数")]
            public int ReceiptExportLightSuccessCount { get; set; }
            /// <summary>
            /// 凭条口灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("凭条口灯测试失败次数")]
            public int ReceiptExportLightFailCount { get; set; }

            /// <summary>
            /// 入钞口照明灯测试次数
            /// </summary>
            [System.ComponentModel.Description("入钞口照明灯测试次数")]
            public int MoneyEntryCameraLightCount { get; set; }
            /// <summary>
            /// 入钞口照明灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("入钞口照明灯测试成功次数")]
            public int MoneyEntryCameraLightSuccessCount { get; set; }
            /// <summary>
            /// 入钞口照明灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("入钞口照明灯测试失败次数")]
            public int MoneyEntryCameraLightFailCount { get; set; }

            /// <summary>
            /// 取报告口照明灯测试次数
            /// </summary>
            [System.ComponentModel.Description("取报告口照明灯测试次数")]
            public int The451GetPaperExportLightCount { get; set; }
            /// <summary>
            /// 取报告口照明灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("取报告口照明灯测试成功次数")]
            public int The451GetPaperExportLightSuccessCount { get; set; }
            /// <summary>
            /// 取报告口照明灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("取报告口照明灯测试失败次数")]
            public int The451GetPaperExportLightFailCount { get; set; }

            /// <summary>
            /// 告警灯测试次数
            /// </summary>
            [System.ComponentModel.Description("告警灯测试次数")]
            public int AlarmLightCount { get; set; }
            /// <summary>
            /// 告警灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("告警灯测试成功次数")]
            public int AlarmLightSuccessCount { get; set; }
            /// <summary>
            /// 告警灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("告警灯测试失败次数")]
            public int AlarmLightFailCount { get; set; }

            /// <summary>
            /// 导光板灯测试次数
            /// </summary>
            [System.ComponentModel.Description("导光板灯测试次数")]
            public int OpenLGPLightCount { get; set; }
            /// <summary>
            /// 导光板灯测试成功次数
            /// </summary>
            [System.ComponentModel.Description("导光板灯测试成功次数")]
            public int OpenLGPLightSuccessCount { get; set; }
            /// <summary>
            /// 导光板灯测试失败次数
            /// </summary>
            [System.ComponentModel.Description("导光板灯测试失败次数")]
            public int OpenLGPLightFailCount { get; set; }

            /// <summary>
            /// 451纸盒状态测试次数
            /// </summary>
            [System.ComponentModel.Description("451纸盒状态测试次数")]
            public int The451PaperBoxInfoCount { get; set; }
            /// <summary>
            /// 451纸盒状态测试成功次数
            /// </summary>
            [System.ComponentModel.Description("451纸盒状态测试成功次数")]
            public int The451PaperBoxInfoSuccessCount { get; set; }
            /// <summary>
            /// 451纸盒状态测试失败次数
            /// </summary>
            [System.ComponentModel.Description("451纸盒状态测试失败次数")]
            public int The451PaperBoxInfoFailCount { get; set; }

            /// <summary>
            /// 451墨盒状态测试次数
            /// </summary>
            [System.ComponentModel.Description("451墨盒状态测试次数")]
            public int The451InkBoxInfoCount { get; set; }
            /// <summary>
            /// 451墨盒状态测试成功次数
            /// </summary>
            [System.ComponentModel.Description("451墨盒状态测试成功次数")]
            public int The451InkBoxInfoSuccessCount { get; set; }
            /// <summary>
            /// 451墨盒状态测试失败次数
            /// </summary>
            [System.ComponentModel.Description("451墨盒状态测试失败次数")]
            public int The451InkBoxInfoFailCount { get; set; }

            /// <summary>
            /// 震动报警器状态测试次数
            /// </summary>
            [System.ComponentModel.Description("震动报警器状态测试次数")]
            public int ShakeAlarmStatusCount { get; set; }
            /// <summary>
            /// 震动报警器状态测试成功次数
            /// </summary>
            [System.ComponentModel.Description("震动报警器状态测试成功次数")]
            public int ShakeAlarmStatusSuccessCount { get; set; }
            /// <summary>
            /// 震动报警器状态测试失败次数
            /// </summary>
            [System.ComponentModel.Description("震动报警器状态测试失败次数")]
            public int ShakeAlarmStatusFailCount { get; set; }

            /// <summary>
            /// 入钞口灯状态测试次数
            /// </summary>
            [System.ComponentModel.Description("入钞口灯状态测试次数")]
            public int MoneyEntryLightStateCount { get; set; }
            /// <summary>
            /// 入钞口灯状态测试成功次数
            /// </summary>
            [System.ComponentModel.Description("入钞口灯状态测试成功次数")]
            public int MoneyEntryLightStateSuccessCount { get; set; }
            /// <summary>
            /// 入钞口灯状态测试失败次数
            /// </summary>
            [System.ComponentModel.Description("入钞口灯状态测试失败次数")]
            public int MoneyEntryLightStateFailCount { get; set; }

            /// <summary>
            /// 震动报警器测试次数
            /// </summary>
            [System.ComponentModel.Description("震动报警器测试次数")]
            public int ShakeAlarmCount { get; set; }
            /// <summary>
            /// 震动报警器测试成功次数
            /// </summary>
            [System.ComponentModel.Description("震动报警器测试成功次数")]
            public int ShakeAlarmSuccessCount { get; set; }
            /// <summary>
            /// 震动报警器测试失败次数
            /// </summary>
            [System.ComponentModel.Description("震动报警器测试失败次数")]
            public int ShakeAlarmFailCount { get; set; }

            /// <summary>
            /// 主控板复位测试次数
            /// </summary>
            [System.ComponentModel.Description("主控板复位测试次数")]
            public int ResetSystemCount { get; set; }
            /// <summary>
            /// 主控板复位测试成功次数
            /// </summary>
            [System.ComponentModel.Description("主控板复位测试成功次数")]
            public int ResetSystemSuccessCount { get; set; }
            /// <summary>
            /// 主控板复位测试失败次数
            /// </summary>
            [System.ComponentModel.Description("主控板复位测试失败次数")]
            public int ResetSystemFailCount { get; set; }
        } 
        #endregion

        /// <summary>
        /// Passed to AutoTestCommon.TestInterface together with listSelect and interval on every
        /// loop-test step.
        /// </summary>
        public Bejing_Obrorio_Independ instance = null; //Window类型
        //窗体定义
        public Bejing_Obrorio_Independ()
        {
            // Must run first, because every later line touches controls that InitializeComponent
            // creates from the markup.
            this.InitializeComponent();
            // The Closing handler asks for confirmation, closes the port and removes the WndProc
            // hook.
            this.Closing += new EventHandler<System.ComponentModel.CancelEventArgs>(this.Bejing_Obrorio_Independ_Closing);
            // Shown while Init searches for the port on its background thread; AfterInitProcess
            // replaces it.
            this.Caption = "自动寻找串口中...";
            // The command group starts disabled; it is enabled only after a port is found and a
            // non-empty barcode is entered.
            intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, false);
            // Records whatever window is in the foreground during construction, not a handle taken
            // from this control.
            this.childHwnd = GetForegroundWindow(); 
            this.childWidth = this.Width; 
            this.childHeight = this.Height;

            // The loop-test control raises start, stop, per-step work and select/unselect-all
            // events; this window supplies the device-specific side of each.
            ctucMainCtlBoard.StartCircleTestEvent += new CircleTestUsrCtl.StartCircleTestDele(CtucMainCtlBoard_StartCircleTestEvent);
            ctucMainCtlBoard.StopCircleTestEvent += new CircleTestUsrCtl.StopCircleTestDele(CtucMainCtlBoard_StopCircleTestEvent);
            ctucMainCtlBoard.DoRealWorkEvent += new CircleTestUsrCtl.DoRealWorkDele(CtucMainCtlBoard_DoRealWorkEvent);
            ctucMainCtlBoard.SelectAllEvent += new CircleTestUsrCtl.SelectAllDele(CtucMainCtlBoard_SelectAllEvent);
            ctucMainCtlBoard.UnSelectAllEvent += new CircleTestUsrCtl.UnSelectAllDele(CtucMainCtlBoard_UnSelectAllEvent);

            // The barcode box and the port switch button share one user control; their events gate
            // the command group and the port.
            ucbcocSDP_7D.InputBarCodeEvent += new UsrCtlBarCodeOpenCom.InputBarCodeDele(UcbcocSDP_7D_InputBarCodeEvent);
            ucbcocSDP_7D.SwitchComEvent += new UsrCtlBarCodeOpenCom.SwitchComDele(UcbcocSDP_7D_SwitchComEvent);
        }

        /// <summary>
        /// Picks the action from the current button text: text starting with the open wording opens
        /// the port, and anything else closes it. During opening the button is disabled and
        /// relabelled, and OpenCOM re-enables it through AfterInitProcess or its own catch block.
        /// </summary>
        private void UcbcocSDP_7D_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            if (ucbcocSDP_7D.btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                //打开串口
                ucbcocSDP_7D.btnSwitchCOM.IsEnabled = false;
                ucbcocSDP_7D.btnSwitchCOM.Content = "正在打开串口";
                intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, false);
                // The port search runs on a background thread so the window keeps responding;
                // OpenCOM sends its UI changes through the Dispatcher.
                System.Threading.Thread open = new System.Threading.Thread(new System.Threading.ThreadStart(OpenCOM));
                open.IsBackground = true;
                open.Start();
            }
            else
            {
                //关闭串口
                thePrinter.CloseCOM();
                // Relabelled to the open wording so the next click takes the open branch again.
                ucbcocSDP_7D.btnSwitchCOM.Content = "打开串口";
                intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, false);
                ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;
                // Called on the UI thread here, where Dispatcher.Invoke runs the caption change at
                // once.
                UpdateWindowTitle(title);
            }
        }

        /// <summary>
        /// Trims the text, so " A123 " is stored as "A123" and the log becomes
        /// "SDP_7D_条码A123检测日志.log"; a blank or whitespace-only entry clears strBarCode and keeps
        /// the command group disabled.
        /// </summary>
        private void UcbcocSDP_7D_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            strBarCode = ucbcocSDP_7D.txtBarCode.Text.Trim();
            if (string.IsNullOrEmpty(strBarCode))
            {
                MessageBox.Show("输入条码后才可以操作！");
                strBarCode = string.Empty;
                intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, false);
                return;
            }
            intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, true);
            logFileName = "SDP_7D_条码" + strBarCode + "检测日志.log";
        }

        #region 对ctucMainCtlBoard控件的事件处理

        /// <summary>
        /// Passes false with both lists so SwitchAllBtnStatus can change the selection across every
        /// button in the current layout.
        /// </summary>
        private void CtucMainCtlBoard_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        /// <summary>
        /// Same call with true; listAllBtns is the layout set by AddOrDelButtons, so hidden buttons
        /// are not part of it.
        /// </summary>
        private void CtucMainCtlBoard_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }

        /// <summary>
        /// One loop-test step: TestInterface receives the selected buttons, the instance field and
        /// the delay in milliseconds.
        /// </summary>
        private void CtucMainCtlBoard_DoRealWorkEvent()
        {
            AutoTestCommon.TestInterface<Bejing_Obrorio_Independ>(listSelect, instance, interval);
        }

        /// <summary>
        /// Sets isStop and calls StopCircleTest, then a worker thread waits until
        /// ctucMainCtlBoard.isRunning turns false before the grid is re-enabled and the totals are
        /// reported, so the figures include the step that was in progress.
        /// </summary>
        private void CtucMainCtlBoard_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            ctucMainCtlBoard.isStop = true;

            ctucMainCtlBoard.StopCircleTest();
            System.Threading.Thread th = new System.Threading.Thread(delegate()
                {

                    // Polls every millisecond; the wait is on a background thread so the UI thread
                    // stays free.
                    while (ctucMainCtlBoard.isRunning)
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                    // Control and MessageBox work must happen on the window's own thread, so the
                    // rest is marshalled through Invoke.
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Undoes the grid disable from the start handler.
                            intefaceCommon.Common.switch_button_state(gridBejing_Obrorio_Independ, true);
                            // A port closed during the test (device unplugged) keeps its commands off.
                            intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, thePrinter.IsFindCOM);
                            ctucMainCtlBoard.btnStopTest.IsEnabled = false;

                            //==测试结果输出
                            testRslt.testCount = ctucMainCtlBoard.testCount;
                            // The planned and actual round counts come from the loop control
                            // before testRslt is formatted, so they appear in the report beside
                            // the per-function counters.
                            testRslt.realTestCount = ctucMainCtlBoard.realTestCount;
                            // The formatted report is written to the current log file and then
                            // shown in a message box.
                            string result = ctucMainCtlBoard.PrintTestResult(intefaceCommon.ReflectCommon.GetClassProperties(testRslt));                            
                            JuDingPrinter.log.WriteLog(this.logFileName, result);
                            ctucMainCtlBoard.btnStopTest.IsEnabled = false;
                            MessageBox.Show(result);
                            //==测试结果输出
                        }));
                });
            // STA apartment for the waiting thread; IsBackground lets the process exit without
            // waiting for it.
            th.SetApartmentState(System.Threading.ApartmentState.STA);
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// Checks preconditions before any state changes: the port must be found and at least one
        /// button selected. A combo value of "3" gives an interval of 3000 ms; text that is not a
        /// number makes int.Parse throw, which the catch block shows.
        /// </summary>
        private void CtucMainCtlBoard_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            try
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

                // The combo item text is taken as a whole number of seconds.
                interval = int.Parse(ctucMainCtlBoard.cbboxTestInterval.SelectedItem.ToString());

                interval = interval * 1000;

                //工作部分

                //每轮测试清空结果
                testRslt = new TestRsltClass();
                // The whole grid is disabled while the loop runs; the stop handler re-enables it
                // and sets the command group from IsFindCOM.
                intefaceCommon.Common.switch_button_state(gridBejing_Obrorio_Independ, false);
                ctucMainCtlBoard.StartCircleTest();
            }
            catch (Exception ex)
            {
                MessageBox.Show("电控主板循环测试出错：" + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// With closeSelf true the user must confirm, and No cancels the close before anything is
        /// released. The prompt names the two-side LED tool when the board reports
        /// IsBothSideLedCtl. The port close and the hook removal run on both paths.
        /// </summary>
        private void Bejing_Obrorio_Independ_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (closeSelf)
            {
                // The null check lets the prompt show even when the window closes before any
                // printer object exists.
                MessageBoxResult result = MessageBox.Show((this.thePrinter!= null && this.thePrinter.IsBothSideLedCtl) ?"确定要关闭两侧LED电路板测试工具?" : "确定要关闭SDP_7D测试工具?", "提示", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                intefaceCommon.Common.FlushMemory();
            }
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }
            // remove handle on window closing
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            // A new HwndSourceHook built from the same instance method compares equal to the one
            // added in Window_Loaded, so RemoveHook finds and removes it.
            source.RemoveHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// Can be called from the Init and OpenCOM background threads; Invoke blocks the caller
        /// until the caption is set.
        /// </summary>
        private void UpdateWindowTitle(string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Caption = msg;
                }));
            
        }

        /// <summary>
        /// Same Dispatcher pattern for a group box header.
        /// </summary>
        private void UpdateGroupBoxTitle(GroupBox gbox, string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    gbox.Header = msg;
                }));
            
        }

        //动态添加或移除一些button
        private void AddOrDelButtons()
        {
            // Two layouts. The two-side LED board keeps 5 buttons (all lights plus four card and
            // receipt lights) and collapses the other 12 of the 16 in tempBtns. The other board
            // shows all 16 and collapses the all-lights button.
            if (thePrinter.IsBothSideLedCtl)//两侧LED电路板
            {
                //所有全部的灯
                listAllBtns = new List<Button>() { btnAllLight, btnSocialSecurityCardLight, btnPatientIDCardLight, btnUnionPayCardLight, btnReceiptExportLight };
                List<Button> tempBtns = new List<Button>() { btn451PrintPortLight
                                                            , btnLicenceCardPrinterLight
                                                            , btnSocialSecurityCardLight
                                                            , btnPatientIDCardLight
                                                            , btnUnionPayCardLight
                                                            , btnIDCardLight
                                                            , btnReceiptExportLight
                                                            , btnMoneyEntryCameraLight
                                                            , btnOpen451GetPaperExportLight
                                                            , btnOpenLGPLight                                                            
                                                            , btnGetPaperInfo
                                                            , btnGetInkInfo
                                                            , btnCheckShakeAlarmStatus
                                                            , btnMoneyEntryLightState 
                                                            , btnOpenCloseShakeAlarm
                                                            , btnResetSystem 
                                                            };
                foreach (Button btnTmp in tempBtns)
                {
                    if (listAllBtns.Contains(btnTmp))
                    {
                        btnTmp.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnTmp.Visibility = Visibility.Collapsed;//隐藏掉
                    }
                }
                // btnAllLight is not in tempBtns, so its visibility is set here separately.
                btnAllLight.Visibility = Visibility.Visible;
            }
            else
            {
                listAllBtns = new List<Button>() { 
                                                 btn451PrintPortLight
                                                , btnLicenceCardPrinterLight
                                                , btnSocialSecurityCardLight
                                                , btnPatientIDCardLight
                                                , btnUnionPayCardLight
                                                , btnIDCardLight
                                                , btnReceiptExportLight
                                                , btnMoneyEntryCameraLight
                                                , btnOpen451GetPaperExportLight
                                                , btnOpenLGPLight                                                
                                                , btnGetPaperInfo
                                                , btnGetInkInfo
                                                , btnCheckShakeAlarmStatus
                                                , btnMoneyEntryLightState                                                
                                                , btnOpenCloseShakeAlarm
                                                , btnResetSystem                                                
                };
                foreach (Button btnTmp in listAllBtns)
                {
                    btnTmp.Visibility = Visibility.Visible;
                }
                btnAllLight.Visibility = Visibility.Collapsed;
            }
            // Runs after listAllBtns has been replaced, so select-all picks up exactly the buttons
            // of the current layout.
            if (AutoTestCommon.GetCheckBoxValue(ctucMainCtlBoard.chbSelectAll))
            {
                // The selection is a copy, so unselecting or toggling a button leaves listAllBtns
                // whole.
                listSelect = new List<Button>(listAllBtns);
            }
            else
            {
                // Otherwise the selection is emptied, so no button left over from an earlier
                // layout stays queued for the loop test.
                listSelect.Clear();
            }
        }

        /// <summary>
        /// Double-checked creation under LckObj: the outer test skips the lock once the object
        /// exists, and the inner test stops a second thread from building another. A recorded port
        /// name goes to the one-argument constructor; when none is recorded the parameterless one
        /// is used.
        /// </summary>
        private JuDingPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ CreateInstance()
        {
            if (thePrinter == null)
            {
                lock (LckObj)
                {
                    if (thePrinter == null)
                    {
                        // An empty or null result means no port name has been recorded.
                        string LastCom = intefaceCommon.Common.GetLastCom(LastComPath);
                        if (!string.IsNullOrEmpty(LastCom))
                        {
                            thePrinter = new JuDingPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ(LastCom);
                            if (thePrinter ==null)
                            {
                                thePrinter = new JuDingPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ(LastCom);
                            }
                        }
                        else
                        {
                            thePrinter = new JuDingPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ();
                            if (thePrinter == null)
                            {
                                thePrinter = new JuDingPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ();
                            }
                        }
                    }
                }
            }
            // The handler is attached after creation so device-initiated reports appear in the
            // message list.
            if (thePrinter != null)
            {
                thePrinter.AutoReportEvent += new Action<AutoReportEventEnum>(ThePrinter_AutoReportEvent);
            }
            return thePrinter;
        }

        /// <summary>
        /// Maps the report kind to a short line for the message list; a kind not listed leaves the
        /// text empty, and that empty text is still passed to UpdateMsgTxt.
        /// </summary>
        private void ThePrinter_AutoReportEvent(AutoReportEventEnum obj)
        {
            string reportStr = "";
            switch (obj)
            {
                case AutoReportEventEnum.Status:
                    reportStr = "主动上报状态\r\n";
                    break;
                case AutoReportEventEnum.Data:
                    reportStr = "主动上报数据\r\n";
                    break;
                case AutoReportEventEnum.Error:
                    reportStr = "主动上报错误\r\n";        
                    break;
                case AutoReportEventEnum.Warning:
                    reportStr = "主动上报告警\r\n";        
                    break;
                default:
                    break;
            }
            intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, reportStr);
        }

        /// <summary>
        /// Runs on the background thread started by Window_Loaded. The 17-button list is the
        /// starting set; AfterInitProcess replaces it through AddOrDelButtons when the port is
        /// found. When select-all is already checked, the selection is built from whichever list is
        /// then current.
        /// </summary>
        private void Init()
        {
            try
            {
                listAllBtns = new List<Button>()
                {
                                                  btnAllLight 
                                                , btn451PrintPortLight
                                                , btnLicenceCardPrinterLight
                                                , btnSocialSecurityCardLight
                                                , btnPatientIDCardLight
                                                , btnUnionPayCardLight
                                                , btnIDCardLight
                                                , btnReceiptExportLight
                                                , btnMoneyEntryCameraLight
                                                , btnOpen451GetPaperExportLight
                                                , btnOpenLGPLight                                                
                                                , btnGetPaperInfo
                                                , btnGetInkInfo
                                                , btnCheckShakeAlarmStatus
                                                , btnMoneyEntryLightState                                                
                                                , btnOpenCloseShakeAlarm 
                                                , btnResetSystem                    
                };

                // The returned object is not used here because CreateInstance stores it in
                // thePrinter.
                CreateInstance();

                // true leaves the command group disabled, because a barcode still has to be
                // entered.
                AfterInitProcess(true);

                if (AutoTestCommon.GetCheckBoxValue(ctucMainCtlBoard.chbSelectAll))
                {
                    AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }                
            }
            catch (Exception ex)
            {
                // On failure the UI is set back to the closed-port state so the user can retry
                // with the switch button, and the recorded-port file path and error text go to
                // DeleteComRecordFile.
                this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        // Already inside Invoke, so UpdateWindowTitle's own Invoke
                                        // runs inline on the UI thread.
                                        UpdateWindowTitle(title + "（串口：未找到）");
                                        intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, false);
                                        ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;
                                        ucbcocSDP_7D.btnSwitchCOM.Content = "打开串口";
                                    })
                    );
                MessageBox.Show("初始化异常：" + ex.Message);
                intefaceCommon.Common.DeleteComRecordFile(LastComPath, ex.Message);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The port search runs off the UI thread so the window can paint while it goes on.
            System.Threading.Thread th = new System.Threading.Thread(Init);
            th.IsBackground = true;
            th.Start();

            // The hook is attached in Loaded because the visual must be connected to a
            // presentation source before FromVisual returns the hosting window's HwndSource.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// 开关灯操作
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="lightType"></param>
        void TurnOnOffLight(Button btn, EnumLightType lightType)
        {
            // Works out on or off from the button label and flips the label after the command, so
            // each click sends the opposite command to the last one.
            string currTxt = string.Empty;
            string ret = string.Empty;

            // The trailing check mark is removed first. "开X√" becomes "开X", turns the light on,
            // and is relabelled "关X"; Substring(1) drops only the first character.
            currTxt = AutoTestCommon.RemoveLastChar(intefaceCommon.Common.GetBtnText(btn), "√");

            if (currTxt.StartsWith("开"))
            {                
                // The IsLight value of the reply counts as success for CalculTestCount, which
                // returns the text to show.
                ret = AutoTestCommon.CalculTestCount<TestRsltClass>(testRslt, btn, thePrinter.TurnOnLight(lightType).IsLight, logFileName, "成功", "失败");                

                intefaceCommon.Common.SetBtnText(btn, "关" + currTxt.Substring(1));
            }
            else
            {                
                ret = AutoTestCommon.CalculTestCount<TestRsltClass>(testRslt, btn, thePrinter.TurnOffLight(lightType).IsLight, logFileName, "成功", "失败");                
                // The label flips whatever CalculTestCount reported, so the next click always
                // sends the reverse command.
                intefaceCommon.Common.SetBtnText(btn, "开" + currTxt.Substring(1));
            }            
            intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, ret + "\r\n");
        }

        /// <summary>
        /// Each single-light button goes through LightOperate with its own EnumLightType.
        /// </summary>
        private void btn451PrintPortLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btn451PrintPortLight, EnumLightType.The451PrintPort);
        }

        /// <summary>
        /// When SwitchBtn returns true the click ends there and no command is sent. Otherwise the
        /// light is toggled and JudgeCirTestingBtnStatus is called with the same selection list and
        /// button. Any exception is reported with the button text that was read before the failing
        /// call.
        /// </summary>
        void LightOperate(Button btn, EnumLightType lightType)
        {
            string currTxt = "";
            try
            {
                currTxt = intefaceCommon.Common.RemoveLastChar(intefaceCommon.Common.GetBtnText(btn), "√");
                if (ctucMainCtlBoard.SwitchBtn(listSelect, btn))
                {                    
                    return;
                }

                TurnOnOffLight(btn, lightType);
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelect, btn);
            }
            catch (Exception ex)
            {
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, currTxt + "操作异常：" + ex.Message);
            }
            
        }

        /// <summary>
        /// Maps the button text to a two-character code; text that matches no case falls back to
        /// "02", and the initial "2" is always replaced by the switch. This handler does not touch
        /// testRslt or listSelect.
        /// </summary>
        private void LightingModeOperate_Click(object sender, RoutedEventArgs e)
        {
            string btnTxt = "";
            try
            {
                Button btn = sender as Button;
                btnTxt = btn.Content.ToString();
                string stateText = "2";
                //'#define LED_ALL_ON                  0xff
                //'#define LED_SPEED250                0x01
                //'#define LED_SPEED400                0x02
                //'#define LED_SPEED1000               0x03
                //'#define LED_SPEED1500               0x04
                switch (btnTxt)
                {
                    case "间隔250ms闪烁":                        
                        stateText = "01";
                        break;
                    case "间隔400ms闪烁":                        
                        stateText = "02";
                        break;
                    case "间隔1000ms闪烁":                        
                        stateText = "03";
                        break;
                    case "间隔1500ms闪烁":                        
                        stateText = "04";
                        break;
                    case "灯常亮":                        
                        stateText = "FF";
                        break;
                    default:
                        stateText = "02";
                        break;
                }
                // TheBool in the reply decides the success or failure word appended after the
                // button text.
                string ret = thePrinter.SetLightingMode(stateText).TheBool ? "成功" : "失败";
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, btnTxt + "：" + ret);
            }
            catch (Exception ex)
            {
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
            
        }        

        /// <summary>
        /// Same LightOperate path as the other light buttons.
        /// </summary>
        private void btnMoneyEntryCameraLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnMoneyEntryCameraLight, EnumLightType.MoneyEntryCamera);
        }        

        private void btnLicenceCardPrinterLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnLicenceCardPrinterLight, EnumLightType.LicenceCardPrinter);
        }        

        private void btnIDCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnIDCardLight, EnumLightType.IDCard);
        }        

        private void btnUnionPayCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnUnionPayCardLight, EnumLightType.UnionPayCard);
        }        

        private void btnSocialSecurityCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnSocialSecurityCardLight, EnumLightType.SocialSecurityCard);
        }        

        private void btnPatientIDCardLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnPatientIDCardLight, EnumLightType.PatientIDCard);
        }        

        private void btnReceiptExportLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnReceiptExportLight, EnumLightType.ReceiptExport);
        }        

        /// <summary>
        /// The attempt counter goes up before the device call, and the success counter only after
        /// every box has been formatted and logged. An exception from GetPaperInfo, or a null list,
        /// ends in the catch block, which adds a failure.
        /// </summary>
        private void btnGetPaperInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ctucMainCtlBoard.SwitchBtn(listSelect, btnGetPaperInfo))
                {
                    return;
                }

                testRslt.The451PaperBoxInfoCount++;
                List<PaperBoxInfo> ret = thePrinter.GetPaperInfo();

                string msgs = string.Empty;
                // One line per box; for example two boxes give "纸盒1:有纸\r\n纸盒2:无纸\r\n". An empty
                // list logs and shows empty text and still counts as a success.
                foreach (PaperBoxInfo tmp in ret)
                {
                    msgs += string.Format("纸盒{0}:{1}\r\n", tmp.BoxNumber, tmp.HasPaper ? "有纸" : "无纸");
                }
                log.WriteLog(this.logFileName, msgs);
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, msgs);
                testRslt.The451PaperBoxInfoSuccessCount++;
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelect, btnGetPaperInfo);
            }
            catch (Exception ex)
            {
                testRslt.The451PaperBoxInfoFailCount++;
                log.WriteLog(this.logFileName, "451纸盒状态异常：" + ex.Message);
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, "451纸盒状态异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Same counting order as the paper-box handler: attempt first, success after the log
        /// write, failure in the catch block.
        /// </summary>
        private void btnGetInkInfo_Click(object sender, RoutedEventArgs e)
        {
            string inkMsg = "";
            try
            {
                if (ctucMainCtlBoard.SwitchBtn(listSelect, btnGetInkInfo))
                {
                    return;
                }

                inkMsg = string.Empty;                
                testRslt.The451InkBoxInfoCount++;
                List<InkBoxInfo> ret = thePrinter.GetInkInfo();
                foreach (InkBoxInfo tmp in ret)
                {
                    inkMsg += string.Format("墨盒{0}:{1}\r\n", tmp.BoxNumber, tmp.HasInk ? "有墨" : "无墨");
                }                
                log.WriteLog(this.logFileName, inkMsg);
                testRslt.The451InkBoxInfoSuccessCount++;
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, inkMsg);
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelect, btnGetInkInfo);
            }
            catch (Exception ex)
            {
                // The button text is read only on failure, to name the operation in the log and
                // the message list.
                string btnCurrText = AutoTestCommon.RemoveLastChar(intefaceCommon.Common.GetBtnText(btnGetInkInfo), "√");
                testRslt.The451InkBoxInfoFailCount++;
                log.WriteLog(this.logFileName, btnCurrText + "操作异常：" + ex.Message);
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, btnCurrText + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// A reading of true is labelled "有震动" and false "无震动"; CalculTestCount handles the
        /// counting and the logging.
        /// </summary>
        private void btnCheckShakeAlarmStatus_Click(object sender, RoutedEventArgs e)
        {
            string ret = string.Empty;
            try
            {
                if (ctucMainCtlBoard.SwitchBtn(listSelect, btnCheckShakeAlarmStatus))
                {
                    return;
                }

                // GetShakeAlarmStatus runs before CalculTestCount, so an exception from the device
                // call skips the counter update and goes to the catch block.
                ret = AutoTestCommon.CalculTestCount<TestRsltClass>(testRslt, btnCheckShakeAlarmStatus, thePrinter.GetShakeAlarmStatus().TheBool, logFileName, "有震动", "无震动");                
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, ret + "\r\n");
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelect, btnCheckShakeAlarmStatus);
                
            }
            catch (Exception ex)
            {
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, "451墨盒状态异常：" + ex.Message);
            }
        }

        /// <summary>
        /// The light state is labelled "开" for true and "关" for false; only SwitchBtn and the
        /// device call sit between the click and the counter update.
        /// </summary>
        private void btnMoneyEntryLightState_Click(object sender, RoutedEventArgs e)
        {            
            try
            {
                
                if (ctucMainCtlBoard.SwitchBtn(listSelect, btnMoneyEntryLightState))
                {
                    return;
                }

                
                string ret = string.Empty;                
                ret = AutoTestCommon.CalculTestCount<TestRsltClass>(testRslt, btnMoneyEntryLightState, thePrinter.GetMoneyEntryLightStatus().TheBool, logFileName, "开", "关");
               
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, ret + "\r\n");
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelect, btnMoneyEntryLightState);
            }
            catch (Exception ex)
            {
                string btnCurrText = AutoTestCommon.RemoveLastChar(intefaceCommon.Common.GetBtnText(btnMoneyEntryLightState), "√");
                log.WriteLog(this.logFileName, btnCurrText + "操作异常：" + ex.Message);
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, btnCurrText + "操作异常：" + ex.Message);
            }
        }
        /// <summary>
        /// Toggles the alarm from the label like TurnOnOffLight: a label starting with "开" opens it
        /// and is relabelled with "关", and the reverse closes it.
        /// </summary>
        private void btnOpenCloseShakeAlarm_Click(object sender, RoutedEventArgs e)
        {
            string btnCurrText = "";
            try
            {
                if (ctucMainCtlBoard.SwitchBtn(listSelect, btnOpenCloseShakeAlarm))
                {
                    return;
                }
                string ret = string.Empty;
                // Read after SwitchBtn, so a selection-only click never reaches the label logic.
                btnCurrText = AutoTestCommon.RemoveLastChar(intefaceCommon.Common.GetBtnText(btnOpenCloseShakeAlarm), "√");

                if (btnCurrText.StartsWith("开"))
                {
                    ret = AutoTestCommon.CalculTestCount<TestRsltClass>(testRslt, btnOpenCloseShakeAlarm, thePrinter.OpenShakeAlarm().TheBool, logFileName, "成功", "失败");
                    intefaceCommon.Common.SetBtnText(btnOpenCloseShakeAlarm, "关" + btnCurrText.Substring(1));
                }
                else
                {
                    ret = AutoTestCommon.CalculTestCount<TestRsltClass>(testRslt, btnOpenCloseShakeAlarm, thePrinter.CloseShakeAlarm().TheBool, logFileName, "成功", "失败");
                    intefaceCommon.Common.SetBtnText(btnOpenCloseShakeAlarm, "开" + btnCurrText.Substring(1));
                }
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, ret + "\r\n");

                ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelect, btnOpenCloseShakeAlarm);
                
            }
            catch (Exception ex)
            {
                log.WriteLog(this.logFileName, btnCurrText + "操作异常：" + ex.Message);
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, btnCurrText + "操作异常：" + ex.Message);
            }

        }

        /// <summary>
        /// The label is read before SwitchBtn so that the catch block can name the button even when
        /// SwitchBtn itself throws.
        /// </summary>
        private void btnResetSystem_Click(object sender, RoutedEventArgs e)
        {
            string btnTxt = "";
            try
            {
                btnTxt = AutoTestCommon.RemoveLastChar(intefaceCommon.Common.GetBtnText(btnResetSystem), "√");
                if (ctucMainCtlBoard.SwitchBtn(listSelect, btnResetSystem))
                {
                    return;
                }

                // TheBool from ResetSystem is the success flag passed to CalculTestCount.
                string ret = AutoTestCommon.CalculTestCount<TestRsltClass>(testRslt, btnResetSystem, thePrinter.ResetSystem().TheBool, logFileName, "成功", "失败");                
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, ret + "\r\n");
                ctucMainCtlBoard.JudgeCirTestingBtnStatus(listSelect, btnResetSystem);
            }
            catch (Exception ex)
            {
                log.WriteLog(this.logFileName, btnTxt + "操作异常：" + ex.Message);
                intefaceCommon.Common.UpdateMsgTxt(ucsmSDP_7D.lbMsg, btnTxt + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Same LightOperate path as the other light buttons.
        /// </summary>
        private void btnOpen451GetPaperExportLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnOpen451GetPaperExportLight, EnumLightType.The451GetPaperExport);
        }

        /// <summary>
        /// Called from background threads (Init, OpenCOM), so control changes go through
        /// Dispatcher.Invoke. With a found port the title follows IsBothSideLedCtl, the buttons are
        /// laid out and the caption shows the port, for example title plus "（串口：COM3）". firstInit
        /// true keeps the command group disabled until a barcode is entered; false, from OpenCOM,
        /// enables it.
        /// </summary>
        public void AfterInitProcess(bool firstInit)
        {
            string msg = string.Empty;
            if (thePrinter.IsFindCOM)
            {
                if (thePrinter.IsBothSideLedCtl)
                {
                    title = "两侧LED电路板 测试工具 V1.0 ";
                }
                else
                {
                    title = "SDP_7D 测试工具 V1.0 "; 
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    AddOrDelButtons();
                    if (firstInit)
                    {
                        intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, false);
                    }
                    else
                    {
                        intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, true);
                    }
                    // No loop test is running right after setup, so Stop starts disabled.
                    ctucMainCtlBoard.btnStopTest.IsEnabled = false;
                    ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7D.btnSwitchCOM.Content = "关闭串口";
                })
                    );                

                msg = title + "（串口：" + thePrinter.UsingCOM + "）";
                UpdateWindowTitle(msg);
            }
            else
            {
                // Not found: the caption says so, the switch button offers opening again, and the
                // printer object's Msg text is shown.
                msg = title + "（串口：未找到）";
                UpdateWindowTitle(msg);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, false);
                    ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7D.btnSwitchCOM.Content = "打开串口";
                })
                    );

                MessageBox.Show(thePrinter.Msg);
            }
        }

        /// <summary>
        /// Runs on a background thread started by the switch button. Without a printer object it
        /// builds one, calling FindCOM when a port name is recorded; with one, it searches again
        /// using the recorded name. Both paths end in AfterInitProcess(false).
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                // Read before the null check so that both branches can use the same recorded name.
                string LastCom = intefaceCommon.Common.GetLastCom(LastComPath);
                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(LastCom))
                    {
                        thePrinter = new JuDingPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ(LastCom);
                        thePrinter.FindCOM(LastCom);
                    }
                    else
                    {
                        thePrinter = new JuDingPrinter.Bejing_Obrorio.Beijing_Obrorio_Class_Independ();                        
                    }
                    AfterInitProcess(false);
                }
                else
                {
                    // The existing object is reused; the recorded name may be empty when the file
                    // has no entry.
                    thePrinter.FindCOM(LastCom);
                    AfterInitProcess(false);
                }
            }
            catch (Exception ex)
            {
                // Same reset as the Init failure path, so the user can try opening again.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    intefaceCommon.Common.switch_button_state(gbboxBeijingXie_Independ, false);
                    ucbcocSDP_7D.btnSwitchCOM.IsEnabled = true;
                    ucbcocSDP_7D.btnSwitchCOM.Content = "打开串口";
                })
                   );
                intefaceCommon.Common.DeleteComRecordFile(LastComPath, ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same LightOperate path as the other light buttons.
        /// </summary>
        private void btnOpenLGPLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnOpenLGPLight, EnumLightType.OpenLGP);
        }

        /// <summary>
        /// The all-lights button is visible only in the two-side LED layout set by AddOrDelButtons.
        /// </summary>
        private void btnAllLight_Click(object sender, RoutedEventArgs e)
        {
            LightOperate(btnAllLight, EnumLightType.ALL);
        }

        private void btnCloseAlarmLight_Click(object sender, RoutedEventArgs e)
        {
            // btnCloseAlarmLight appears in no button list here, so select-all never adds it to
            // the loop-test selection.
            LightOperate(btnCloseAlarmLight, EnumLightType.CloseAlarmLight);
        }
    }
}
