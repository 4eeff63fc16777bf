/*
 * Drives a serial-port film printer from a test window. Each button handler calls one method on
 * thePrinter, formats the result into the ucsmHQ_508 message label and the log file, and records
 * pass or fail in testRslt through AutoTestCommon.CalculTestCount. On load, Init runs on a
 * background thread to open the port recorded in LastComPath or search for one. AfterInitProcess
 * then enables the controls, trims the film-size list and fills the per-field combo boxes. A
 * window-message hook closes the port when the device in use is unplugged, and printing starts a
 * countdown worker plus a polling thread that share the Printing, isQuit and PrintState flags.
 */
using System;
using System.Runtime.InteropServices;

using System.Security.Permissions;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using System.Reflection;
using System.Threading;
using System.ComponentModel;
using System.Windows.Threading;

using Xceed.Wpf.Toolkit;
using JuDingPrinter;
using JuDingPrinter.Common;
using JuDingPrinter.Interface;
using JuDingPrinter.HQ_508;
using MessageBox = System.Windows.MessageBox;

namespace testInterface
{
    /// <summary>
    /// HQ_508.xaml 的交互逻辑
    /// </summary>
    public partial class HQ_508 : ChildWindow
    {
        /// <summary>
        /// Set once in the constructor to whatever top-level window has focus at that moment.
        /// childWidth and childHeight keep the design size read at the same time.
        /// </summary>
        public nint childHwnd = 0;
        public double childWidth = 0;
        public double childHeight = 0;
        /// <summary>
        /// Created on a background thread by Init or OpenCOM and replaced there when the recorded
        /// port is not found; WndProc, the circle-test start and the Closing handler check it for
        /// null.
        /// </summary>
        private HQ_508_Class thePrinter;
        /// <summary>
        /// These fields serve as templates for field names and display texts in the two per-field
        /// combo boxes, and AfterInitProcess resets them to defaults. The status and sensor
        /// handlers declare locals with the same names, so their reads never change these fields.
        /// </summary>
        private HQ_PrinterInfo.StructPrinterStatus sps;
        private HQ_PrinterInfo.StructSensorStatus sss;

        /// <summary>
        /// 定义添加/注销USB设备的常数。
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x0219; // USB事件
        /// <summary>
        /// Both DBT values arrive in wParam of WM_DEVICE_CHANGE; WndProc compares only the removal
        /// value.
        /// </summary>
        public const int DBT_DEVICEARRIVAL = 0x8000; // USB插入
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004; // USB移除
        /// <summary>
        /// Compared with dbch_devicetype of the broadcast header so that only port broadcasts reach
        /// the port-name read.
        /// </summary>
        public const uint DBT_DEVTYP_PORT = 0x00000003; // 设备类型为端口


        /// <summary>
        /// Windows call used once, in the constructor, to record the focused window's handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern nint GetForegroundWindow();
        public HQ_508()
        {
            InitializeComponent();
            // Closing asks for confirmation (unless closeSelf was cleared), closes the port and
            // stops the print polling loop.
            this.Closing += HQ_508_Closing;
            childHwnd = HQ_508.GetForegroundWindow();// To get window handle in Avalon
            childWidth = Width;
            childHeight = Height;
            // Keyed by the integer value of the film-size enum, cast in btnGetPrinterStatus_Click
            // and AfterInitProcess; key 0 is the no-size entry, and a value outside 0 to 4 throws
            // KeyNotFoundException.
            filmSizeDic.Add(0, "无尺寸信息");
            filmSizeDic.Add(1, "8*10");
            filmSizeDic.Add(2, "10*12");
            filmSizeDic.Add(3, "11*14");
            filmSizeDic.Add(4, "14*17");

            // Keyed by the cast printerOwnStatus value; only 1 to 4 exist, so any other value
            // throws inside btnGetPrinterStatus_Click, where the catch reports it as an operation
            // exception.
            printerStatus.Add(1, "就绪");
            printerStatus.Add(2, "预热");
            printerStatus.Add(3, "打印");
            printerStatus.Add(4, "错误");
            // Function buttons stay disabled until AfterInitProcess finds a port; Init itself is
            // started from Windows_Loaded.
            this.Caption = "正在查找串口...";
            Common.switch_button_state(gbFunc, false);
            // The circle-test control raises these events; selection, start, stop and the timed
            // run all act on listSelect.
            ctucHQ_508.StartCircleTestEvent += CtucHQ_508_StartCircleTestEvent;
            ctucHQ_508.StopCircleTestEvent += CtucHQ_508_StopCircleTestEvent;
            ctucHQ_508.DoRealWorkEvent += CtucHQ_508_DoRealWorkEvent;
            ctucHQ_508.SelectAllEvent += CtucHQ_508_SelectAllEvent;
            ctucHQ_508.UnSelectAllEvent += CtucHQ_508_UnSelectAllEvent;
        }

        public delegate void iniDel();

        private void CtucHQ_508_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            // listAllBtns is null until Init assigns it, so these two handlers depend on Init
            // having started.
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
        }

        private void CtucHQ_508_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
        }

        /// <summary>
        /// Runs on a background thread started by Windows_Loaded, so each control change goes
        /// through the Dispatcher.
        /// </summary>
        private void Init()
        {
            try
            {
                // Built before any port work, so the select-all buttons have their list even when
                // the port search throws.
                listAllBtns = new List<Button> { btnGetPrinterStatus, btnSearchSensor, btnCheckError, btnClearError, btnPrint };
                string lastCom = Common.GetLastCom(LastComPath);
                if (!string.IsNullOrEmpty(lastCom))
                {
                    // Tries the recorded port first; if it is not found there, a new instance with
                    // no argument is created instead.
                    thePrinter = new HQ_508_Class(lastCom);
                    if (thePrinter.IsFindCOM == false)
                        thePrinter = new HQ_508_Class();
                }
                else
                    thePrinter = new HQ_508_Class();
                // AfterInitProcess marshals its own UI work, so it is called directly from this
                // thread.
                AfterInitProcess();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    btnSwitchCOM.IsEnabled = true;
                }));
            }
            catch (Exception ex)
            {
                // On failure the title shows no port, functions are disabled, and only the switch
                // button is left usable, captioned to open a port.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(gbFunc, false);
                    btnSwitchCOM.IsEnabled = true;
                    btnSwitchCOM.Content = "打开串口";
                }));
                MessageBox.Show("初始化异常：" + ex.Message);
                // The record file path and the error message go to Common.DeleteComRecordFile, the
                // same call OpenCOM makes when it fails.
                Common.DeleteComRecordFile(LastComPath, ex.Message);
            }
        }
        /// <summary>
        /// 接收USB插拔消息
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Added as a hook in Windows_Loaded and runs on the UI thread, so it touches controls
            // directly. It returns IntPtr.Zero on every path and never sets handled, so each
            // message still reaches normal processing.
            try
            {
                // Clearing closeSelf makes the Closing handler skip its confirmation prompt.
                if (msg == WM_CLOSE_CHILD)
                {
                    closeSelf = false;
                }
                if (msg == WM_DEVICE_CHANGE)
                {
                    // Only removal-complete is handled; arrival broadcasts pass through untouched.
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)//表示已停止
                    {
                        // The common header is read first so the device type can be checked before
                        // the port-specific layout is assumed.
                        DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        if (hdr.dbch_devicetype != DBT_DEVTYP_PORT)//只关心端口类型的消息
                        {
                            return IntPtr.Zero;
                        }
                        if (thePrinter == null)
                            return IntPtr.Zero;
                        // A port broadcast is three uint fields (12 bytes) followed by a
                        // null-terminated UTF-16 name, so the name starts at lParam +
                        // SizeOf(DEV_BROADCAST_PORT_Fixed), which is lParam + 12.
                        string portName = Marshal.PtrToStringUni(new IntPtr(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed))));//获取移除的串口名称
                        // Exact string match, so a removed "COM4" is ignored while "COM3" is in
                        // use.
                        if (portName != thePrinter.UsingCOM)//只要当前使用中的端口
                        {
                            return IntPtr.Zero;
                        }
                        if (thePrinter.IsFindCOM)
                        {
                            // Setting isQuit ends a running CheckPrintState loop before the port
                            // it polls is closed.
                            isQuit = true;
                            Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, "串口设备被拔出，自动关闭串口！");
                            thePrinter.CloseCOM();
                            btnSwitchCOM.Content = "打开串口";
                            // Disables the buttons under gridHQ_508 and re-enables only the switch
                            // button, captioned to reopen.
                            Common.switch_button_state(gridHQ_508, false);
                            btnSwitchCOM.IsEnabled = true;
                            this.Caption = title;
                        }
                        else
                        {
                            // The port name matched but no port was open, so only the message is
                            // shown.
                            Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, "串口设备被拔出！");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// USBHID广播信息
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            /// <summary>
            /// Mirrors the three uint fields that open every device broadcast; only dbch_devicetype
            /// is read.
            /// </summary>
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }
        /// <summary>
        /// USB串口广播信息
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected struct DEV_BROADCAST_PORT_Fixed
        {
            /// <summary>
            /// Same 12-byte shape as the header; only its size is used, as the offset of the port
            /// name in WndProc.
            /// </summary>
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }
        private void btnSearchSensor_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;
            // Strips a trailing "√" from the caption so messages and logs use the plain button
            // name.
            btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnSearchSensor), "√");
            try
            {
                // When SwitchBtn returns true the click only toggles this button's circle-test
                // selection and nothing is sent to the printer.
                if (ctucHQ_508.SwitchBtn(listSelect, btnSearchSensor))
                    return;

                // This local shadows the sss field, so the field used by the combo boxes is not
                // changed here.
                HQ_PrinterInfo.StructSensorStatus sss = thePrinter.GetSensorAllStatus();
                if (sss.isThisValid == false)
                {
                    // An invalid read is counted (and logged) as a failure before returning.
                    Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, btnText + "：失败");
                    AutoTestCommon.CalculTestCount(testRslt, btnSearchSensor, false, logfile, "成功", "失败");
                    ctucHQ_508.JudgeCirTestingBtnStatus(listSelect, btnSearchSensor);
                    return;
                }
                else
                {
                    // Reached only when isThisValid is true, so this counts a success and returns
                    // the success text.
                    string msg = AutoTestCommon.CalculTestCount(testRslt, btnSearchSensor, sss.isThisValid, logfile, "成功", "失败");
                    Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, msg);
                }
                string msgTmp = "传感器列表：\r\n";
                // Each sensor flag is shown as open when true and closed when false, in a fixed
                // order that starts with drawer 2 and ends with drawer 1.
                msgTmp += ("抽屉2：" + (sss.drawer2SensorStatus ? "开启" : "关闭") + Environment.NewLine);
                msgTmp += ("出片：" + (sss.outputFilmSensorStatus ? "开启" : "关闭") + Environment.NewLine);
                msgTmp += ("打印头：" + (sss.printerHeadSensorStatus ? "开启" : "关闭") + Environment.NewLine);
                msgTmp += ("后盖：" + (sss.backCoverSensorStatus ? "开启" : "关闭") + Environment.NewLine);
                msgTmp += ("检片1：" + (sss.checkFilmSensor1Status? "开启" : "关闭") + Environment.NewLine);
                msgTmp += ("检片2：" + (sss.checkFilmSensor2Status ? "开启" : "关闭") + Environment.NewLine);
                msgTmp += ("片盒1：" + (sss.filmBox1SensorStatus ? "开启" : "关闭") + Environment.NewLine);
                msgTmp += ("片盒2：" + (sss.filmBox2SensorStatus ? "开启" : "关闭") + Environment.NewLine);
                msgTmp += ("托盘：" + (sss.traySensorStatus ? "开启" : "关闭") + Environment.NewLine);
                msgTmp += ("压片1：" + (sss.pressFilmSensor1Status? "开启" : "关闭") + Environment.NewLine);
                msgTmp += ("压片2：" + (sss.pressFilmSensor2Status ? "开启" : "关闭") + Environment.NewLine);
                msgTmp += ("抽屉1：" + (sss.drawer1SensorStatus ? "开启" : "关闭") + Environment.NewLine);
                // Temperatures are printed as the raw values returned, with no unit added.
                msgTmp += ("打印头温度：" + sss.printHeadTemperature.ToString() + Environment.NewLine);
                msgTmp += ("整机温度：" + sss.wholeMachineTemperature.ToString() + Environment.NewLine);
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, msgTmp);
                log.WriteLog(logfile, msgTmp);
                // Reached on both the valid and the invalid path, but not when an exception is
                // caught below.
                ctucHQ_508.JudgeCirTestingBtnStatus(listSelect, btnSearchSensor);
            }
            catch (Exception ex)
            {
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }
        private bool IsCircleTest()
        {
            // Returns true, after showing a notice, only when the circle-test box is checked and
            // select-all is not; unchecked, or checked with select-all, returns false and the
            // caller proceeds.
            if (ctucHQ_508.chbCirTest.IsChecked == true && ctucHQ_508.chbSelectAll.IsChecked == false)
            {
                MessageBox.Show("不参与循环测试！！！", "提示");
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shutdown is not part of the counted tests: its result is only shown and logged, and it
        /// refuses to run in circle-test selection mode.
        /// </summary>
        private void btnShutdown_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;
            try
            {
                if (IsCircleTest())
                    return;
                // Assigned after the circle-test check, so an exception thrown earlier is logged
                // with an empty button name.
                btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnShutdown), "√");
                string msg = string.Empty;
                bool isSuccess = thePrinter.PowerOff();
                if (isSuccess)
                {
                    msg = btnText + "：成功";
                }
                else
                {
                    msg = btnText + "：失败";
                }
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, msg);
                log.WriteLog(logfile, msg);
            }
            catch (Exception ex)
            {
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 测试连续执行能力
        /// </summary>
        private void test()
        {
            // Three background threads each call one handler 301 times (i runs from 300 down to 0
            // inclusive) with 10 ms pauses, all at once and all sharing thePrinter; started by
            // btnTest_Click.
            Thread th1 = new Thread(() =>
           {
               for (int i = 300; i >= 0; i--)
               {
                   btnGetPrinterStatus_Click(null, null);
                   Thread.Sleep(10);
               }
           });
            th1.IsBackground = true;
            Thread th2 = new Thread(() =>
           {
               for (int i = 300; i >= 0; i--)
               {
                   btnSearchSensor_Click(null, null);
                   Thread.Sleep(10);
               }
           });
            th2.IsBackground = true;
            Thread th3 = new Thread(() =>
            {
                for (int i = 300; i >= 0; i--)
                {
                    btnCheckError_Click(null, null);
                    Thread.Sleep(10);
                }
            });
            th3.IsBackground = true;
            th1.Start();
            th2.Start();
            th3.Start();
        }
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;
            try
            {
                btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnPrint), "√");
                // Disabled at once so a second click cannot start another worker; the worker
                // enables it again on the selection path, after the countdown and in its catch.
                Common.SetBtnEnable(btnPrint, false);
                // A new print polls again, even after an unplug or a cancelled close has set
                // isQuit.
                isQuit = false;
                //Thread线程只将btnPrint.Content属性当作值使用，而不更改该按钮属性，故此处不需用委托更新
                Thread th = new Thread(() =>
                {
                    try
                    {
                        // In circle-test selection mode SwitchBtn only toggles this button's selection
                        // and returns true, so nothing is printed. btnPrint was already disabled above
                        // and is enabled again on this path.
                        if (ctucHQ_508.SwitchBtn(listSelect, btnPrint))
                        {
                            Common.SetBtnEnable(btnPrint, true);
                            return;
                        }
                        // If the combo text matches no case the size stays sampleSize_none and the
                        // type stays the enum's zero value.
                        HQ_PrinterInfo.emSampleSize sampleSize = HQ_PrinterInfo.emSampleSize.sampleSize_none;
                        HQ_PrinterInfo.emSampleType sampleType = default(HQ_PrinterInfo.emSampleType);
                        string strSampleSize = string.Empty;
                        string strSampelType = string.Empty;
                        string msg = string.Empty;
                        // Combo box text belongs to the UI thread, so it is copied out through the
                        // Dispatcher before the switch runs on this worker.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            strSampleSize = cbboxSize.Text;
                            strSampelType = cbboxType.Text;
                        }));
                        //打印尺寸
                        switch (strSampleSize)
                        {
                            case "8*10":
                                sampleSize = HQ_PrinterInfo.emSampleSize.sampleSize_8_10;
                                break;
                            case "10*12":
                                sampleSize = HQ_PrinterInfo.emSampleSize.sampleSize_10_12;
                                break;
                            case "11*14":
                                sampleSize = HQ_PrinterInfo.emSampleSize.sampleSize_11_14;
                                break;
                            case "14*17":
                                sampleSize = HQ_PrinterInfo.emSampleSize.sampleSize_14_17;
                                break;
                            default:
                                break;
                        }

                        //打印样板图像类型
                        switch (strSampelType)
                        {
                            case "灰度图像":
                                sampleType = HQ_PrinterInfo.emSampleType.sampleType_grayscale;
                                break;
                            case "胸片图像":
                                sampleType = HQ_PrinterInfo.emSampleType.sampleType_chest;
                                break;
                            case "胃片图像":
                                sampleType = HQ_PrinterInfo.emSampleType.sampleType_stomach;
                                break;
                            case "CT图像":
                                sampleType = HQ_PrinterInfo.emSampleType.sampleType_CT;
                                break;
                            default:
                                break;
                        }
                        // printSample's boolean result chooses between the accepted text and the
                        // print-error text and updates the print counters.
                        msg = AutoTestCommon.CalculTestCount(testRslt, btnPrint, thePrinter.printSample(sampleSize, sampleType), logfile, "已经接受打印命令，需等待2分钟", "打印出错");
                        // Printing is set whatever printSample returned, so CheckPrintState polls
                        // for the whole countdown either way.
                        Printing = true;

                        // Polling runs on its own thread so it overlaps the countdown below; it
                        // stops once Printing is cleared or isQuit is set.
                        Thread thGetPrinterStatus = new Thread(() =>
                        {
                                CheckPrintState(null);
                            });
                        thGetPrinterStatus.IsBackground = true;
                        thGetPrinterStatus.Start();
                        Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, msg);
                        Common.SetBtnText(btnPrint, "打印中...");
                        // With i starting at 120 the condition i-- > 0 shows 119 down to 0, giving
                        // 120 one-second waits, the two minutes named in the accepted text.
                        for (int i = 120; i-- > 0;)
                        {
                            Common.SetBtnText(btnPrint, "打印中(剩 " + i.ToString() + " 秒)");
                            Thread.Sleep(1000);
                        }
                        Common.SetBtnText(btnPrint, btnText);
                        log.WriteLog(logfile, msg);

                        ctucHQ_508.JudgeCirTestingBtnStatus(listSelect, btnPrint);
                        // Clearing Printing ends the polling loop at its next condition check,
                        // which can come up to one pass after the countdown ends.
                        Printing = false;
                        Common.SetBtnEnable(btnPrint, true);
                    }
                    catch (Exception ex)
                    {
                        // A printer call that throws here ends the print: polling stops and the
                        // button gets its text back and is enabled again.
                        Printing = false;
                        Common.SetBtnText(btnPrint, btnText);
                        Common.SetBtnEnable(btnPrint, true);
                        log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                        Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, btnText + "操作异常：" + ex.Message);
                    }
                });
                th.IsBackground = true;
                th.Start();
            }
            catch (Exception ex)
            {
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }


        private void btnGetPrinterStatus_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;
            string msg = string.Empty;
            btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnGetPrinterStatus), "√");
            try
            {
                // In circle-test selection mode this only toggles the button's selection, as in
                // the other handlers.
                if (ctucHQ_508.SwitchBtn(listSelect, btnGetPrinterStatus))
                    return;
                // This local shadows the sps field, so the field kept for the combo boxes is not
                // touched.
                HQ_PrinterInfo.StructPrinterStatus sps = thePrinter.GetPrinterAllStatus();
                if (sps.isThisStructValidate == false)
                {
                    Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, btnText + "：失败");
                    AutoTestCommon.CalculTestCount(testRslt, btnGetPrinterStatus, false, logfile, "成功", "失败");
                    ctucHQ_508.JudgeCirTestingBtnStatus(listSelect, btnGetPrinterStatus);
                    return;
                }
                else
                {
                    // Called for its counting; the returned text is not displayed, the status
                    // summary built below is shown instead.
                    msg = AutoTestCommon.CalculTestCount(testRslt, btnGetPrinterStatus, sps.isThisStructValidate, logfile, "成功", "失败");
                }
                string msgTmp = "打印任务数：" + sps.taskCount.ToString() + Environment.NewLine;
                // Film-size enum values are cast to int and looked up in filmSizeDic, for example
                // size 1 shows "8*10".
                msgTmp += "盒1胶片尺寸：" + filmSizeDic[(int)sps.filmBox1Size] + "  盒1胶片数量：" + sps.filmBox1Count.ToString() + Environment.NewLine;
                msgTmp += "盒2胶片尺寸：" + filmSizeDic[(int)sps.filmBox2Size] + "  盒2胶片数量：" + sps.filmBox2Count.ToString() + Environment.NewLine;
                msgTmp += "打印机状态：" + printerStatus[(int)sps.printerOwnStatus] + Environment.NewLine;
                string strEror = "打印机错误清单：";
                ArrayList AlArray;
                string strTmp = string.Empty;
                // Each error code in the returned list adds its description text and a space to
                // the list string.
                if (thePrinter.PrinterHasError(out AlArray))
                {
                    foreach (HQ_PrinterInfo.emPrinterErrorCode em in AlArray)
                    {
                        strTmp = string.Empty;
                        strTmp = EnumDescription.GetFieldText(em) + " ";
                        strEror += strTmp;
                    }
                    // PrintState is read by CheckPrintState; false there triggers an error clear
                    // on the same pass.
                    PrintState = false;
                }
                // The string is unchanged when no descriptions were appended, either because no
                // error was reported or because the list was empty, and in both cases PrintState
                // becomes true.
                if (strEror == "打印机错误清单：")
                {
                    strEror = "~~~~~~~打印机无错误~~~~~~~";
                    PrintState = true;
                }
                msgTmp += strEror;
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, msgTmp);
                log.WriteLog(logfile, msgTmp);
                ctucHQ_508.JudgeCirTestingBtnStatus(listSelect, btnGetPrinterStatus);
            }
            catch (Exception ex)
            {
                // An exception also marks the printer as erroneous, so an active polling loop will
                // attempt a clear.
                PrintState = false;
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        private void btnClearError_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;
            btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnClearError), "√");
            try
            {
                if (ctucHQ_508.SwitchBtn(listSelect, btnClearError))
                    return;
                //清除错误
                string msg = string.Empty;
                // The overload without an out list is used just to decide whether clearing is
                // needed.
                if (!thePrinter.PrinterHasError())
                {
                    // With nothing to clear the handler returns before counting and before
                    // JudgeCirTestingBtnStatus, so such a click is neither a success nor a
                    // failure.
                    msg = btnText + "：没有错误可清除";
                    Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, msg);
                    log.WriteLog(logfile, msg);
                    return;
                }
                // CleanError's boolean result is what gets counted as success or failure.
                msg = AutoTestCommon.CalculTestCount(testRslt, btnClearError, thePrinter.CleanError(), logfile, "成功", "失败");
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, msg);
                log.WriteLog(logfile, msg);
                ctucHQ_508.JudgeCirTestingBtnStatus(listSelect, btnClearError);
            }
            catch (Exception ex)
            {
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 更新窗口标题
        /// </summary>
        /// <param name="msg"></param>
        private void UpdateWindowTitle(string msg)
        {
            // Dispatcher.Invoke makes this callable from worker threads; called on the UI thread,
            // as from inside AfterInitProcess, it runs the action at once.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Caption = msg;
            }));
        }
        private void Windows_Loaded(object sender, RoutedEventArgs e)
        {
            // Kept disabled until Init has finished; Init re-enables it on both its success and
            // its failure path.
            btnSwitchCOM.IsEnabled = false;
            Thread th = new Thread(Init);
            th.IsBackground = true;
            th.Start();
            //监听Usb拔插事件，如果拔出当前使用的串口设备，会有提醒
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
        }
        /// <summary>
        /// 连续不间断检查打印机状态，直到打印机打印完毕（已经进入retrieve，自动弹出胶片状态变化为准！）
        /// 初始进入打印，由PrintState反映状态
        /// 常规进入打印，由打印机GetPrinterAllStatus查得的状态为准
        /// </summary>
        /// <param name="args"></param>
        private void CheckPrintState(object args)
        {
            // Runs on the polling thread started by the print worker. Each pass reads sensors,
            // then status, then clears errors if needed, with three 100 ms pauses, so a pass takes
            // at least 300 ms plus the printer calls.
            try
            {
                // Checked at the top of each pass, so a change to Printing or isQuit takes effect
                // only after the current pass finishes.
                while (Printing && isQuit == false)
                {
                    Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, "查询打印状态...");
                    btnSearchSensor_Click(null, null);
                    Thread.Sleep(100);
                    // Must run before the PrintState test, because this handler is what refreshes
                    // PrintState.
                    btnGetPrinterStatus_Click(null, null);
                    Thread.Sleep(100);
                    if (PrintState == false)//如果打印中出现错误，循环会执行检查错误动作
                    {
                        log.WriteLog(logfile, "出现错误！执行错误清除。");
                        btnClearError_Click(null, null);
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                // An exception ends polling for this print; the countdown in the print worker
                // keeps running.
                log.WriteLog(logfile, "查询打印状态异常：" + ex.Message);
            }
        }
        private void btnCheckError_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;
            btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnCheckError), "√");
            try
            {
                if (ctucHQ_508.SwitchBtn(listSelect, btnCheckError))
                    return;
                string strTitle = string.Empty;
                ArrayList AlArray = new ArrayList();
                // Having errors is the flag passed to CalculTestCount, so the "has errors" label
                // and the true count are used when errors exist.
                bool bErrorResult = thePrinter.PrinterHasError(out AlArray);
                strTitle = AutoTestCommon.CalculTestCount(testRslt, btnCheckError, bErrorResult, logfile, "有错误=>", "无错误");
                if (bErrorResult)
                {
                    foreach (HQ_PrinterInfo.emPrinterErrorCode em in AlArray)
                    {
                        string strTmp = EnumDescription.GetFieldText(em);
                        // ToString("x") writes the code's numeric value in hex, zero-padded to the
                        // width of the enum's underlying type, after its description text.
                        strTitle = strTitle + strTmp + " 错误码：0x" + em.ToString("x") + " \r\n";
                    }
                }
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, strTitle);
                log.WriteLog(logfile, strTitle);
                ctucHQ_508.JudgeCirTestingBtnStatus(listSelect, btnCheckError);
            }
            catch (Exception ex)
            {
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }

        private void cbboxPrinterEachStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acting only while the drop-down is open means the selection set in code by
            // AfterInitProcess does not trigger a printer call.
            if (cbboxPrinterEachStatus.IsDropDownOpen == true)
            {
                // Item 0 is the prompt text, so choosing it does nothing.
                if (!(cbboxPrinterEachStatus.SelectedItem == cbboxPrinterEachStatus.Items[0]))
                {
                    string msg = string.Empty;
                    string strSelect = cbboxPrinterEachStatus.SelectedItem.ToString().Trim();
                    string strField = sps.GetFieldName(strSelect);
                    // The field name is turned into a getter name by capitalising its first
                    // letter, for example taskCount gives GetTaskCount, which is then looked up by
                    // reflection on thePrinter's runtime type.
                    string strMethod = "Get" + strField.Substring(0, 1).ToUpper() + strField.Substring(1);
                    MethodInfo method = this.thePrinter.GetType().GetMethod(strMethod);
                    if (method == null)
                    {
                        System.Windows.MessageBox.Show("找不到函数：" + strMethod);
                        return;
                    }
                    switch (strMethod)
                    {
                        case "GetPrinterOwnStatus":
                            // The getter's result is turned into a string, parsed back into
                            // emPrinterOwnStatus and replaced by that value's description text.
                            msg = method.Invoke(thePrinter, null).ToString();
                            HQ_PrinterInfo.emPrinterOwnStatus poStatus = (HQ_PrinterInfo.emPrinterOwnStatus)Enum.Parse(typeof(HQ_PrinterInfo.emPrinterOwnStatus), msg);
                            msg = EnumDescription.GetFieldText(poStatus);
                            break;
                        case "GetPrinterError":
                            // Errors are listed through PrinterHasError instead of the reflected
                            // getter, and this branch returns after writing its own message and
                            // log line.
                            if (thePrinter.PrinterHasError(out ArrayList AlArray))
                            {
                                string strErro = string.Empty;
                                foreach (HQ_PrinterInfo.emPrinterErrorCode em in AlArray)
                                {
                                    string strTmp = EnumDescription.GetFieldText(em);
                                    strErro = strErro + strTmp + " \r\n";
                                }
                                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, strSelect + "：\r\n" + strErro);
                                log.WriteLog(logfile, strSelect + "：\r\n" + strErro);
                            }
                            else
                            {
                                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, strSelect + "：没有错误！");
                                log.WriteLog(logfile, strSelect + "：没有错误！");
                            }
                            return;
                        case "GetFilmBox1Size":
                        case "GetFilmBox2Size":
                        case "GetFilmBox3Size":
                        case "GetFilmBox4Size":
                            // Any of the four film-box getters returns a film-size value whose
                            // description is shown; an empty description becomes the no-size text.
                            msg = method.Invoke(thePrinter, null).ToString();
                            HQ_PrinterInfo.emFilmSize fs = (HQ_PrinterInfo.emFilmSize)Enum.Parse(typeof(HQ_PrinterInfo.emFilmSize), msg);
                            msg = EnumDescription.GetFieldText(fs);
                            if (string.IsNullOrEmpty(msg))
                                msg = "无尺寸信息";
                            break;
                        default:
                            // Other getters are shown as their ToString text without conversion.
                            msg = method.Invoke(thePrinter, null).ToString();
                            break;
                    }
                    Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, strSelect + "：" + msg);
                    log.WriteLog(logfile, strSelect + "：" + msg);
                }
            }
        }

        private void cbboxSensorEachStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbboxSensorEachStatus.IsDropDownOpen == true)
            {
                if (!(cbboxSensorEachStatus.SelectedItem == cbboxSensorEachStatus.Items[0]))
                {
                    string strSelect = cbboxSensorEachStatus.SelectedItem.ToString().Trim();
                    string strField = sss.GetFieldName(strSelect);
                    // Same getter naming rule as the printer combo box, built from the sensor
                    // field name.
                    string strMethod = "Get" + strField.Substring(0, 1).ToUpper() + strField.Substring(1);
                    MethodInfo method = this.thePrinter.GetType().GetMethod(strMethod);
                    if (method == null)
                    {
                        System.Windows.MessageBox.Show("找不到函数：" + strMethod);
                        return;
                    }
                    string msg = method.Invoke(thePrinter, null).ToString();
                    // Temperature getters are shown raw; every other sensor result is treated as a
                    // boolean.
                    if ((strMethod != "GetWholeMachineTemperature") && (strMethod != "GetPrintHeadTemperature"))
                    {
                        // Only the text "true" in one of these three casings maps to open, so
                        // bool's "True" shows open and any other text shows closed.
                        if ((msg == "true") || (msg == "True") || (msg == "TRUE"))
                        {
                            msg = "开启";
                        }
                        else
                        {
                            msg = "关闭";
                        }
                    }
                    Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, strSelect + "：" + msg);
                    log.WriteLog(logfile, strSelect + "：" + msg);
                }
            }
        }

        /// <summary>
        /// Like shutdown, delete-print is refused in circle-test selection mode and is not counted.
        /// </summary>
        private void btnDeletePrint_Click(object sender, RoutedEventArgs e)
        {
            string btnText = string.Empty;
            try
            {
                if (IsCircleTest())
                    return;
                btnText = AutoTestCommon.RemoveLastChar(Common.GetBtnText(btnDeletePrint), "√");
                bool isSuccess = thePrinter.DeletePrint();
                string msg = string.Empty;
                if (isSuccess)
                {
                    msg = btnText + "：成功";
                }
                else
                {
                    msg = btnText + "：失败";
                }
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, msg);
                log.WriteLog(logfile, msg);
            }
            catch (Exception ex)
            {
                log.WriteLog(logfile, btnText + "操作异常：" + ex.Message);
                Common.UpdateMsgTxt(ucsmHQ_508.lbMsg, btnText + "操作异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 初始化之后的处理
        /// </summary>
        public void AfterInitProcess()
        {
            if (thePrinter.IsFindCOM)
            {
                // All control updates, including the GetPrinterAllStatus call, run in one Invoke
                // on the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：" + thePrinter.UsingCOM + "）");
                    Common.switch_button_state(gbFunc, true);
                    Common.switch_combobox_state(gbFunc, true);
                    btnSwitchCOM.IsEnabled = true;
                    btnSwitchCOM.Content = "关闭串口";
                    HQ_PrinterInfo.StructPrinterStatus spsTmp = thePrinter.GetPrinterAllStatus();
                    ArrayList AlArray;
                    if (spsTmp.isThisStructValidate)
                    {
                        // The two box sizes are joined into one string, for example "8*10" and
                        // "14*17" give "8*1014*17", and each size item must appear in it to stay.
                        string strTmp = filmSizeDic[(int)spsTmp.filmBox1Size] + filmSizeDic[(int)spsTmp.filmBox2Size];
                        // One non-matching item is removed per pass and the scan then restarts,
                        // because removing inside the foreach would change the collection being
                        // enumerated; the loop ends when a full scan finds nothing to remove.
                        while (true)
                        {
                            ComboBoxItem itemToRemove = null;
                            foreach (ComboBoxItem item in cbboxSize.Items)
                            {
                                if (!strTmp.Contains(item.Content.ToString()))
                                {
                                    itemToRemove = item;
                                    break;
                                }
                            }
                            if (itemToRemove == null)
                                break;
                            // Already on the UI thread here, so this nested Invoke runs at once.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                cbboxSize.Items.Remove(itemToRemove);
                            }));
                        }
                    }
                    // When the status read was invalid no items are removed, and the first item of
                    // the full list is selected.
                    if (cbboxSize.Items.Count > 0)
                    {
                        cbboxSize.SelectedItem = cbboxSize.Items[0];
                    }

                    cbboxSensorEachStatus.Items.Clear();
                    // Item 0 is a prompt that the selection handler ignores; the sensor names
                    // follow from the struct's field texts.
                    cbboxSensorEachStatus.Items.Add("请选择传感器各状态...");
                    AlArray = sss.GetFieldTexts();
                    foreach (string strTmp in AlArray)
                    {
                        // The struct's validity flag is not a sensor reading, so its text is left
                        // out of the list.
                        if (strTmp == ("这结构是否可用"))
                            continue;
                        cbboxSensorEachStatus.Items.Add(strTmp);
                    }
                    cbboxSensorEachStatus.SelectedItem = cbboxSensorEachStatus.Items[0];

                    cbboxPrinterEachStatus.Items.Clear();
                    cbboxPrinterEachStatus.Items.Add("请选择打印机各状态...");
                    // The printer combo box is built the same way from sps, again without the
                    // validity entry.
                    AlArray = sps.GetFieldTexts();
                    foreach (string strTmp in AlArray)
                    {
                        if (strTmp == ("这结构是否可用"))
                            continue;
                        cbboxPrinterEachStatus.Items.Add(strTmp);
                    }
                    cbboxPrinterEachStatus.SelectedItem = cbboxPrinterEachStatus.Items[0];

                    //这里就需要消除结构体里残留数据，避免由于获取状态（传感器状态）时，错判状态
                    sps = new HQ_PrinterInfo.StructPrinterStatus();
                    sss = new HQ_PrinterInfo.StructSensorStatus();
                }));
            }
            else
            {
                // No port: the title says so, buttons and combo boxes are disabled, and the switch
                // button is left to retry.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateWindowTitle(title + "（串口：未找到）");
                    Common.switch_button_state(gbFunc, false);
                    Common.switch_combobox_state(gbFunc, false);
                    btnSwitchCOM.IsEnabled = true;
                    btnSwitchCOM.Content = "打开串口";
                }));
                // Shows the text thePrinter.Msg holds about the failed search.
                MessageBox.Show(thePrinter.Msg);
            }
            // Runs in both cases, so the next start tries whatever UsingCOM holds now.
            File.WriteAllText(LastComPath, thePrinter.UsingCOM);
        }
        /// <summary>
        /// 打开串口
        /// </summary>
        private void OpenCOM()
        {
            try
            {
                string lastCom = Common.GetLastCom(LastComPath);
                // First open follows the same order as Init: the recorded port, then a full
                // search.
                if (thePrinter == null)
                {
                    if (!string.IsNullOrEmpty(lastCom))
                    {
                        thePrinter = new HQ_508_Class(lastCom);
                        if (thePrinter.IsFindCOM == false)
                        {
                            //如果找不到记录文件中的串口，那么就执行自动查找串口。
                            thePrinter = null;
                            thePrinter = new HQ_508_Class();
                        }
                    }
                    else
                    {
                        thePrinter = new HQ_508_Class();
                    }

                }
                else
                {
                    thePrinter.FindCOM(lastCom);//此处需要查找串口，需要通过查找串口把蜂鸣关闭
                }
                // AfterInitProcess updates the UI and rewrites the record file for both outcomes.
                AfterInitProcess();
            }
            catch (Exception ex)
            {
                // On failure only the switch button is restored to its open state.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    btnSwitchCOM.IsEnabled = true;
                    btnSwitchCOM.Content = "打开串口";
                }));
                Common.DeleteComRecordFile(LastComPath, ex.Message);
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void btnSwitchCOM_Click(object sender, RoutedEventArgs e)
        {
            // The caption selects the action: text starting with "打开" opens, anything else closes.
            // While opening, the caption is "正在打开串口" and the button is disabled, so a second open
            // cannot start.
            if (btnSwitchCOM.Content.ToString().StartsWith("打开"))
            {
                btnSwitchCOM.IsEnabled = false;
                btnSwitchCOM.Content = "正在打开串口";
                Thread th = new Thread(OpenCOM);
                th.IsBackground = true;
                th.Start();
            }
            else
            {
                // Closing happens on the UI thread and disables the gbFunc buttons, leaving only
                // this button active.
                thePrinter.CloseCOM();
                btnSwitchCOM.Content = "打开串口";
                Common.switch_button_state(gbFunc, false);
                btnSwitchCOM.IsEnabled = true;
                this.Caption = title;
            }
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            test();
        }

        /// <summary>
        /// Counters updated through AutoTestCommon.CalculTestCount. The stop handler copies in the
        /// planned and actual round counts and passes the instance to
        /// ReflectCommon.GetClassProperties to build the report.
        /// </summary>
        public class TestResult
        {
            /// <summary>
            /// Each Description attribute holds the display label for its counter.
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }
            [Description("打印机全部状态测试次数")]
            public int GetPrinterStatusCount { get; set; }
            [Description("打印机全部状态测试成功次数")]
            public int GetPrinterStatusSuccessCount { get; set; }
            [Description("打印机全部状态测试失败次数")]
            public int GetPrinterStatusFailCount { get; set; }

            [Description("传感器全部状态测试次数")]
            public int SearchSensorCount { get; set; }
            [Description("传感器全部状态测试成功次数")]
            public int SearchSensorSuccessCount { get; set; }
            [Description("传感器全部状态测试失败次数")]
            public int SearchSensorFailCount { get; set; }

            [Description("错误检测测试次数")]
            public int CheckErrorCount { get; set; }
            [Description("错误检测测试成功次数")]
            public int CheckErrorSuccessCount { get; set; }
            [Description("错误检测测试失败次数")]
            public int CheckErrorFailCount { get; set; }

            [Description("清除错误测试次数")]
            public int ClearErrorCount { get; set; }
            [Description("清除错误测试成功次数")]
            public int ClearErrorSuccessCount { get; set; }
            [Description("清除错误测试失败次数")]
            public int ClearErrorFailCount { get; set; }

            [Description("打印测试次数")]
            public int PrintCount { get; set; }
            [Description("打印测试成功次数")]
            public int PrintSuccessCount { get; set; }
            [Description("打印测试失败次数")]
            public int PrintFailCount { get; set; }

        }
        /// <summary>
        /// True makes the Closing handler ask for confirmation; WndProc clears it when the
        /// WM_CLOSE_CHILD message arrives.
        /// </summary>
        private bool closeSelf = true;
        /// <summary>
        /// Message value compared in WndProc to clear closeSelf.
        /// </summary>
        private static int WM_CLOSE_CHILD = 0xAA;
        /// <summary>
        /// Milliseconds between circle-test rounds; replaced when a test starts, with 3000 used
        /// until then.
        /// </summary>
        public int interval = 3000;
        /// <summary>
        /// Buttons picked for circle testing, filled through ctucHQ_508.SwitchBtn by the handlers.
        /// </summary>
        private List<Button> listSelect = new List<Button>();
        private TestResult testRslt = new TestResult();
        public HQ_508 instance = null;
        /// <summary>
        /// Assigned in Init and used by select-all and unselect-all.
        /// </summary>
        private List<Button> listAllBtns = null;
        private void CtucHQ_508_DoRealWorkEvent()
        {
            // AutoTestCommon.TestInterface is given instance, which the main window sets on opening.
            AutoTestCommon.TestInterface<HQ_508>(listSelect, instance, interval);
        }

        private void CtucHQ_508_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // isStop is set before StopCircleTest is called, and the wait below uses isRunning to
            // know when the run has ended.
            ctucHQ_508.isStop = true;
            ctucHQ_508.StopCircleTest();
            // Waiting runs on a background thread with 1 ms sleeps so the UI thread stays free
            // while the run winds down.
            Thread th = new Thread(() =>
            {
                //等待停止完成
                while (ctucHQ_508.isRunning)
                {
                    Thread.Sleep(1);
                }
                // After the run ends, buttons are re-enabled and the round counts are copied into
                // testRslt before the report is built, logged and shown.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Common.switch_button_state(gridHQ_508, true);
                    testRslt.testCount = ctucHQ_508.testCount;
                    testRslt.realTestCount = ctucHQ_508.realTestCount;
                    string msg = ctucHQ_508.PrintTestResult(ReflectCommon.GetClassProperties<TestResult>(testRslt));
                    log.WriteLog(logfile, msg);
                    ctucHQ_508.btnStopTest.IsEnabled = false;
                    MessageBox.Show(msg);
                }));
            });
            th.IsBackground = true;
            th.Start();
        }

        private void CtucHQ_508_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // A circle test needs an open port and at least one selected button.
            if (thePrinter == null || !thePrinter.IsFindCOM)
            {
                MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                return;
            }
            if (!(listSelect.Count > 0))
            {
                MessageBox.Show("未选择要进行测试的按钮！请选择！");
                return;
            }
            // The combo value is in seconds, so "5" gives 5000 ms; int.Parse throws if the item is
            // not a number.
            interval = int.Parse(ctucHQ_508.cbboxTestInterval.SelectedItem.ToString());
            interval *= 1000;
            // A fresh TestResult resets every counter for this run.
            testRslt = new TestResult();
            // Buttons under gridHQ_508 stay disabled during the run and are enabled again by the
            // stop handler.
            Common.switch_button_state(gridHQ_508, false);
            ctucHQ_508.StartCircleTest();
        }

        /// <summary>
        /// Stops CheckPrintState. It is set by unplugging, by closing and by a cancelled close, and
        /// cleared at the start of each print.
        /// </summary>
        bool isQuit = false;
        string title = "HQ_508打印测试工具 V1.5 ";
        /// <summary>
        /// Holds the last used port name, stored in the application base directory.
        /// </summary>
        string LastComPath = AppDomain.CurrentDomain.BaseDirectory + @"HQ_508_LastUsingCom.txt";
        private Dictionary<int, string> filmSizeDic = new Dictionary<int, string>();
        private Dictionary<int, string> printerStatus = new Dictionary<int, string>();
        /// <summary>
        /// Written by btnGetPrinterStatus_Click and read by CheckPrintState; false means an error
        /// was seen.
        /// </summary>
        bool PrintState = true;
        /// <summary>
        /// True from the moment printSample returns until the countdown ends or the worker catches
        /// an exception.
        /// </summary>
        bool Printing = false;
        /// <summary>
        /// Log file name handed to log.WriteLog by every handler.
        /// </summary>
        string logfile = "HQ_508检测日志.log";

        private void HQ_508_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Without closeSelf the prompt and memory flush are skipped, and the port is closed
            // straight away.
            if (closeSelf)
            {
                MessageBoxResult ret = MessageBox.Show("确定要关闭HQ_508测试工具?", "提示", MessageBoxButton.YesNo);
                if (ret == MessageBoxResult.No)
                {
                    isQuit = true;
                    e.Cancel = true;
                    return;
                }//取消关闭
                Common.FlushMemory();
            }//同时释放内存
            // thePrinter is null when Init never created it.
            if (thePrinter != null)
            {
                thePrinter.CloseCOM();
            }
            // Setting isQuit ends any polling loop; the message hook added in Windows_Loaded is
            // then removed.
            isQuit = true;
            (PresentationSource.FromVisual(this) as HwndSource).RemoveHook(new HwndSourceHook(WndProc));
        }
    }
}
