/*
 * Hosts a WPF child window that finds a control board over a serial port through
 * JuDingPrinterClass, builds one button per command listed for that board in dictBoards, and sends
 * a button's hex command string when it is clicked, showing and logging the decoded reply.
 * Window_Loaded starts a worker thread that runs OpenCOM, which creates the shared comInstance,
 * adds the buttons and sets the caption, log name and a random barcode; after that first search
 * the buttons stay disabled until a barcode is entered. BtnOperate is the single path for a
 * command, whether it comes from a click or from the circle-test runner that calls it by name, and
 * it times each call and records the outcome in testRslt. Stopping a circle test waits for the
 * runner to go idle, then reports the counters with the captions held in arrFuncs. A window
 * message hook closes the port and clears the buttons when a serial-port device is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.IO.Ports;
using Xceed.Wpf.Toolkit;
using System.Threading;
using System.Runtime.InteropServices;
using JuDingPrinter;
using System.Diagnostics;
using System.ComponentModel;
using Common = JuDingPrinter.Common;

namespace testInterface
{
    /// <summary>
    /// NewInterface.xaml 的交互逻辑
    /// </summary>
    public partial class NewInterface : ChildWindow
    {
        /// <summary>
        /// Counters for one circle-test run: the planned and actual round counts, then for each
        /// operation a group of attempts, successes, failures and cost time. Only testCount and
        /// realTestCount are assigned directly in this file. The other properties are handed to the
        /// generic CalculTestCount and read back through GetClassProperties. The start handler
        /// replaces the whole object, so each run starts from zero. Suffix spelling varies between
        /// members, with or without an underscore before Count, SuccessCount, FailCount and
        /// CostTime, as in Open_Alarm_Count beside Open_HeaterCount.
        /// </summary>
        public class TestRsltClass
        {
            /// <summary>
            /// testCount and realTestCount are copied from ctucNewBoard by the stop handler, only
            /// after the runner reports it is no longer running.
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount { get; set; }
            [Description("实际测试轮数")]
            public int realTestCount { get; set; }

            /// <summary>
            /// Binder hardware-init counters; the dictBoards tables list this operation as 装订机硬件初始化
            /// under SDP_3C, SDP_7W and SDP_3A.
            /// </summary>
            [Description("装订机硬件初始化测试次数")]
            public int Binder_Hw_InitCount { get; set; }
            [Description("装订机硬件初始化测试成功次数")]
            public int Binder_Hw_InitSuccessCount { get; set; }
            [Description("装订机硬件初始化测试失败次数")]
            public int Binder_Hw_InitFailCount { get; set; }
            /// <summary>
            /// BtnOperate hands CalculTestCount whole milliseconds from swInterfaceTestUseTime, the
            /// only timing source in this file, together with the button and the outcome.
            /// </summary>
            [Description("装订机硬件初始化测试耗时")]
            public int Binder_Hw_InitCostTime { get; set; }

            /// <summary>
            /// Output-film status counters; in dictBoards the caption 查询出片状态 appears only under
            /// SDP_2A.
            /// </summary>
            [Description("查询出片状态测试次数")]
            public int Query_Output_Film_StatusCount { get; set; }
            [Description("查询出片状态测试成功次数")]
            public int Query_Output_Film_StatusSuccessCount { get; set; }
            [Description("查询出片状态测试失败次数")]
            public int Query_Output_Film_StatusFailCount { get; set; }
            [Description("查询出片状态测试耗时")]
            public int Query_Output_Film_StatusCostTime { get; set; }

            /// <summary>
            /// Heater status counters; 查询加热器状态 is listed only under SDP_2A.
            /// </summary>
            [Description("查询加热器状态测试次数")]
            public int Query_Heater_StatusCount { get; set; }
            [Description("查询加热器状态测试成功次数")]
            public int Query_Heater_StatusSuccessCount { get; set; }
            [Description("查询加热器状态测试失败次数")]
            public int Query_Heater_StatusFailCount { get; set; }
            [Description("查询加热器状态测试耗时")]
            public int Query_Heater_StatusCostTime { get; set; }


            /// <summary>
            /// The RFID refresh, deduct and destroy counters correspond to the entries under 366_8,
            /// 451_cut_screen, 5100_cut_screen and VelneRelRFID. The deduct members are spelled
            /// Dedcuted_RFID, while the VelneRelRFID button is named Btn_Deducted_RFID.
            /// </summary>
            [Description("刷新RFID测试次数")]
            public int Reflesh_RFIDCount { get; set; }
            [Description("刷新RFID测试成功次数")]
            public int Reflesh_RFIDSuccessCount { get; set; }
            [Description("刷新RFID测试失败次数")]
            public int Reflesh_RFIDFailCount { get; set; }
            [Description("刷新RFID测试耗时")]
            public int Reflesh_RFIDCostTime { get; set; }

            [Description("扣减RFID测试次数")]
            public int Dedcuted_RFIDCount { get; set; }
            [Description("扣减RFID测试成功次数")]
            public int Dedcuted_RFIDSuccessCount { get; set; }
            [Description("扣减RFID测试失败次数")]
            public int Dedcuted_RFIDFailCount { get; set; }
            [Description("扣减RFID测试耗时")]
            public int Dedcuted_RFIDCostTime { get; set; }

            [Description("销毁RFID测试次数")]
            public int Destroy_RFIDCount { get; set; }
            [Description("销毁RFID测试成功次数")]
            public int Destroy_RFIDSuccessCount { get; set; }
            [Description("销毁RFID测试失败次数")]
            public int Destroy_RFIDFailCount { get; set; }
            [Description("销毁RFID测试耗时")]
            public int Destroy_RFIDCostTime { get; set; }

            /// <summary>
            /// Output-film channel sensor query; 查询出片通道传感器状态 appears under SDP_2A.
            /// </summary>
            [Description("查询出片通道传感器状态测试次数")]
            public int Query_Output_Film_Sensor_StatusCount { get; set; }
            [Description("查询出片通道传感器状态测试成功次数")]
            public int Query_Output_Film_Sensor_StatusSuccessCount { get; set; }
            [Description("查询出片通道传感器状态测试失败次数")]
            public int Query_Output_Film_Sensor_StatusFailCount { get; set; }
            [Description("查询出片通道传感器状态测试耗时")]
            public int Query_Output_Film_Sensor_StatusCostTime { get; set; }

            /// <summary>
            /// Waste-ink query counters for four models; of these, dictBoards carries captions only
            /// for 7280 and 510, both under SDP_2A.
            /// </summary>
            [Description("查询451废墨状态测试次数")]
            public int Query_451_Wasted_Ink_StatusCount { get; set; }
            [Description("查询451废墨状态测试成功次数")]
            public int Query_451_Wasted_Ink_StatusSuccessCount { get; set; }
            [Description("查询451废墨状态测试失败次数")]
            public int Query_451_Wasted_Ink_StatusFailCount { get; set; }
            [Description("查询451废墨状态测试耗时")]
            public int Query_451_Wasted_Ink_StatusCostTime { get; set; }

            [Description("查询7280废墨状态测试次数")]
            public int Query_7280_Wasted_Ink_StatusCount { get; set; }
            [Description("查询7280废墨状态测试成功次数")]
            public int Query_7280_Wasted_Ink_StatusSuccessCount { get; set; }
            [Description("查询7280废墨状态测试失败次数")]
            public int Query_7280_Wasted_Ink_StatusFailCount { get; set; }
            [Description("查询7280废墨状态测试耗时")]
            public int Query_7280_Wasted_Ink_StatusCostTime { get; set; }

            [Description("查询510废墨状态测试次数")]
            public int Query_510_Wasted_Ink_StatusCount { get; set; }
            [Description("查询510废墨状态测试成功次数")]
            public int Query_510_Wasted_Ink_StatusSuccessCount { get; set; }
            [Description("查询510废墨状态测试失败次数")]
            public int Query_510_Wasted_Ink_StatusFailCount { get; set; }
            [Description("查询510废墨状态测试耗时")]
            public int Query_510_Wasted_Ink_StatusCostTime { get; set; }

            [Description("查询5100废墨状态测试次数")]
            public int Query_5100_Wasted_Ink_StatusCount { get; set; }
            [Description("查询5100废墨状态测试成功次数")]
            public int Query_5100_Wasted_Ink_StatusSuccessCount { get; set; }
            [Description("查询5100废墨状态测试失败次数")]
            public int Query_5100_Wasted_Ink_StatusFailCount { get; set; }
            [Description("查询5100废墨状态测试耗时")]
            public int Query_5100_Wasted_Ink_StatusCostTime { get; set; }

            /// <summary>
            /// Version query counters; the caption reads 查询电路板型号、固件版本号和软件版本号 under SDP_2Z, SDP_2E
            /// and SDP_2A, and 查询板子型号、固件版本号和软件版本号 under 366_8 and the two cut-screen tables.
            /// </summary>
            [Description("查询电路板型号、固件版本号和软件版本号测试次数")]
            public int VersionCount { get; set; }
            [Description("查询电路板型号、固件版本号和软件版本号测试成功次数")]
            public int VersionSuccessCount { get; set; }
            [Description("查询电路板型号、固件版本号和软件版本号测试失败次数")]
            public int VersionFailCount { get; set; }
            [Description("查询电路板型号、固件版本号和软件版本号测试耗时")]
            public int VersionCostTime { get; set; }

            /// <summary>
            /// Init-status query counters; 查询初始化状态 appears under SDP_2Z, SDP_2E and SDP_2A.
            /// </summary>
            [Description("查询初始化状态测试次数")]
            public int InitStatusCount { get; set; }
            [Description("查询初始化状态测试成功次数")]
            public int InitStatusSuccessCount { get; set; }
            [Description("查询初始化状态测试失败次数")]
            public int InitStatusFailCount { get; set; }
            [Description("查询初始化状态测试耗时")]
            public int InitStatusCostTime { get; set; }

            /// <summary>
            /// Limit-sensor query counters, for an entry found in five tables. Its button Name is
            /// Btn_Query_Position_Sensor_Status under SDP_2Z and SDP_2E, and
            /// Btn_Query_Postion_Sensor_Status under SDP_3C, SDP_7W and SDP_3A.
            /// </summary>
            [Description("查询限位传感器状态测试次数")]
            public int Query_Position_Sensor_StatusCount { get; set; }
            [Description("查询限位传感器状态测试成功次数")]
            public int Query_Position_Sensor_StatusSuccessCount { get; set; }
            [Description("查询限位传感器状态测试失败次数")]
            public int Query_Position_Sensor_StatusFailCount { get; set; }
            [Description("查询限位传感器状态测试耗时")]
            public int Query_Position_Sensor_StatusCostTime { get; set; }

            /// <summary>
            /// Infrared sensor query counters; the caption appears under SDP_7A_1_0 and SDP_7A_1_1.
            /// </summary>
            [Description("查询红外传感器状态测试次数")]
            public int Query_Infrared_Sensor_StatusCount { get; set; }
            [Description("查询红外传感器状态测试成功次数")]
            public int Query_Infrared_Sensor_StatusSuccessCount { get; set; }
            [Description("查询红外传感器状态测试失败次数")]
            public int Query_Infrared_Sensor_StatusFailCount { get; set; }
            [Description("查询红外传感器状态测试耗时")]
            public int Query_Infrared_Sensor_StatusCostTime { get; set; }

            /// <summary>
            /// Paper-bag count, bag output status and bag motor status queries; all three are
            /// listed under SDP_2Z and SDP_2E.
            /// </summary>
            [Description("查询纸袋尺寸数量状态测试次数")]
            public int PaperBagCountStatusCount { get; set; }
            [Description("查询纸袋尺寸数量状态测试成功次数")]
            public int PaperBagCountStatusSuccessCount { get; set; }
            [Description("查询纸袋尺寸数量状态测试失败次数")]
            public int PaperBagCountStatusFailCount { get; set; }
            [Description("查询纸袋尺寸数量状态测试耗时")]
            public int PaperBagCountStatusCostTime { get; set; }

            [Description("查询出袋状态测试次数")]
            public int OutPutBagStatusCount { get; set; }
            [Description("查询出袋状态测试成功次数")]
            public int OutPutBagStatusSuccessCount { get; set; }
            [Description("查询出袋状态测试失败次数")]
            public int OutPutBagStatusFailCount { get; set; }
            [Description("查询出袋状态测试耗时")]
            public int OutPutBagStatusCostTime { get; set; }

            [Description("查询出袋电机状态测试次数")]
            public int Query_Output_Bag_Motor_StatusCount { get; set; }
            [Description("查询出袋电机状态测试成功次数")]
            public int Query_Output_Bag_Motor_StatusSuccessCount { get; set; }
            [Description("查询出袋电机状态测试失败次数")]
            public int Query_Output_Bag_Motor_StatusFailCount { get; set; }
            [Description("查询出袋电机状态测试耗时")]
            public int Query_Output_Bag_Motor_StatusCostTime { get; set; }

            [Description("查询出片电机状态测试次数")]
            public int Query_Output_Film_Motor_StatusCount { get; set; }
            [Description("查询出片电机状态测试成功次数")]
            public int Query_Output_Film_Motor_StatusSuccessCount { get; set; }
            [Description("查询出片电机状态测试失败次数")]
            public int Query_Output_Film_Motor_StatusFailCount { get; set; }
            [Description("查询出片电机状态测试耗时")]
            public int Query_Output_Film_Motor_StatusCostTime { get; set; }

            /// <summary>
            /// The 451 paper query appears under SDP_3C, SDP_7D, SDP_7N and SDP_7W, and as
            /// 查询451纸张状态 under SDP_3A. The 7280 paper query appears under SDP_2A, and as 查询7280纸张状态
            /// under both SDP_7A tables.
            /// </summary>
            [Description("查询451纸盒状态测试次数")]
            public int Query_451_Paper_StatusCount { get; set; }
            [Description("查询451纸盒状态测试成功次数")]
            public int Query_451_Paper_StatusSuccessCount { get; set; }
            [Description("查询451纸盒状态测试失败次数")]
            public int Query_451_Paper_StatusFailCount { get; set; }
            [Description("查询451纸盒状态测试耗时")]
            public int Query_451_Paper_StatusCostTime { get; set; }

            [Description("查询7280纸盒状态测试次数")]
            public int Query_7280_Paper_StatusCount { get; set; }
            [Description("查询7280纸盒状态测试成功次数")]
            public int Query_7280_Paper_StatusSuccessCount { get; set; }
            [Description("查询7280纸盒状态测试失败次数")]
            public int Query_7280_Paper_StatusFailCount { get; set; }
            [Description("查询7280纸盒状态测试耗时")]
            public int Query_7280_Paper_StatusCostTime { get; set; }

            /// <summary>
            /// The 451 ink query appears under SDP_3C, SDP_7D, SDP_7N and, worded with 墨水, SDP_3A.
            /// The 7280 and 510 ink queries appear under SDP_2A. The 5100 ink query appears as
            /// 查询5100墨水 under 366_8 and the cut-screen tables.
            /// </summary>
            [Description("查询451墨盒状态测试次数")]
            public int Query_451_Ink_StatusCount { get; set; }
            [Description("查询451墨盒状态测试成功次数")]
            public int Query_451_Ink_StatusSuccessCount { get; set; }
            [Description("查询451墨盒状态测试失败次数")]
            public int Query_451_Ink_StatusFailCount { get; set; }
            [Description("查询451墨盒状态测试耗时")]
            public int Query_451_Ink_StatusCostTime { get; set; }

            [Description("查询7280墨盒状态测试次数")]
            public int Query_7280_Ink_StatusCount { get; set; }
            [Description("查询7280墨盒状态测试成功次数")]
            public int Query_7280_Ink_StatusSuccessCount { get; set; }
            [Description("查询7280墨盒状态测试失败次数")]
            public int Query_7280_Ink_StatusFailCount { get; set; }
            [Description("查询7280墨盒状态测试耗时")]
            public int Query_7280_Ink_StatusCostTime { get; set; }

            [Description("查询510墨盒状态测试次数")]
            public int Query_510_Ink_StatusCount { get; set; }
            [Description("查询510墨盒状态测试成功次数")]
            public int Query_510_Ink_StatusSuccessCount { get; set; }
            [Description("查询510墨盒状态测试失败次数")]
            public int Query_510_Ink_StatusFailCount { get; set; }
            [Description("查询510墨盒状态测试耗时")]
            public int Query_510_Ink_StatusCostTime { get; set; }

            [Description("查询5100墨盒状态测试次数")]
            public int Query_5100_Ink_StatusCount { get; set; }
            [Description("查询5100墨盒状态测试成功次数")]
            public int Query_5100_Ink_StatusSuccessCount { get; set; }
            [Description("查询5100墨盒状态测试失败次数")]
            public int Query_5100_Ink_StatusFailCount { get; set; }
            [Description("查询5100墨盒状态测试耗时")]
            public int Query_5100_Ink_StatusCostTime { get; set; }

            /// <summary>
            /// Binder system and nail-count queries appear in SDP_3C, SDP_7W and SDP_3A; the last
            /// two word the nail query with 查看 instead of 查询.
            /// </summary>
            [Description("查询装订机系统状态测试次数")]
            public int Query_Binder_System_StatusCount { get; set; }
            [Description("查询装订机系统状态测试成功次数")]
            public int Query_Binder_System_StatusSuccessCount { get; set; }
            [Description("查询装订机系统状态测试失败次数")]
            public int Query_Binder_System_StatusFailCount { get; set; }
            [Description("查询装订机系统状态测试耗时")]
            public int Query_Binder_System_StatusCostTime { get; set; }

            [Description("查询装订机钉数量状态测试次数")]
            public int Query_Binder_Nail_Count_StatusCount { get; set; }
            [Description("查询装订机钉数量状态测试成功次数")]
            public int Query_Binder_Nail_Count_StatusSuccessCount { get; set; }
            [Description("查询装订机钉数量状态测试失败次数")]
            public int Query_Binder_Nail_Count_StatusFailCount { get; set; }
            [Description("查询装订机钉数量状态测试耗时")]
            public int Query_Binder_Nail_Count_StatusCostTime { get; set; }

            /// <summary>
            /// Binder mode query counters; the query appears in the same three binder tables as the
            /// manual-mode switches counted further down.
            /// </summary>
            [Description("查询装订机模式测试次数")]
            public int Query_Binder_ManualModeCount { get; set; }
            [Description("查询装订机模式测试成功次数")]
            public int Query_Binder_ManualModeSuccessCount { get; set; }
            [Description("查询装订机模式测试失败次数")]
            public int Query_Binder_ManualModeFailCount { get; set; }
            [Description("查询装订机模式测试耗时")]
            public int Query_Binder_ManualModeCostTime { get; set; }

            /// <summary>
            /// Vibration-alarm status query counters, for the entries under SDP_7D, SDP_7N and
            /// SDP_7A_1_1.
            /// </summary>
            [Description("查询震动报警器状态测试次数")]
            public int Shake_Alarm_StatusCount { get; set; }
            [Description("查询震动报警器状态测试成功次数")]
            public int Shake_Alarm_StatusSuccessCount { get; set; }
            [Description("查询震动报警器状态测试失败次数")]
            public int Shake_Alarm_StatusFailCount { get; set; }
            [Description("查询震动报警器状态测试耗时")]
            public int Shake_Alarm_StatusCostTime { get; set; }

            /// <summary>
            /// Heater temperature query counters; the caption is listed under SDP_2A.
            /// </summary>
            [Description("查询加热器温度测试次数")]
            public int Query_Heater_TempCount { get; set; }
            [Description("查询加热器温度测试成功次数")]
            public int Query_Heater_TempSuccessCount { get; set; }
            [Description("查询加热器温度测试失败次数")]
            public int Query_Heater_TempFailCount { get; set; }
            [Description("查询加热器温度测试耗时")]
            public int Query_Heater_TempCostTime { get; set; }

            /// <summary>
            /// Money-entry lighting status query counters; the caption appears under SDP_7N.
            /// </summary>
            [Description("查询入钞口照明灯状态测试次数")]
            public int Query_Money_Entry_Lighting_Light_StatusCount { get; set; }
            [Description("查询入钞口照明灯状态测试成功次数")]
            public int Query_Money_Entry_Lighting_Light_StatusSuccessCount { get; set; }
            [Description("查询入钞口照明灯状态测试失败次数")]
            public int Query_Money_Entry_Lighting_Light_StatusFailCount { get; set; }
            [Description("查询入钞口照明灯状态测试耗时")]
            public int Query_Money_Entry_Lighting_Light_StatusCostTime { get; set; }
            
            /// <summary>
            /// The three door queries are all under SDP_7N; their command strings share every byte
            /// except the last.
            /// </summary>
            [Description("查询左上门状态测试次数")]
            public int Query_Left_Up_Door_StatusCount { get; set; }
            [Description("查询左上门状态测试成功次数")]
            public int Query_Left_Up_Door_StatusSuccessCount { get; set; }
            [Description("查询左上门状态测试失败次数")]
            public int Query_Left_Up_Door_StatusFailCount { get; set; }
            [Description("查询左上门状态测试耗时")]
            public int Query_Left_Up_Door_StatusCostTime { get; set; }
            
            [Description("查询左下门状态测试次数")]
            public int Query_Left_Down_Door_StatusCount { get; set; }
            [Description("查询左下门状态测试成功次数")]
            public int Query_Left_Down_Door_StatusSuccessCount { get; set; }
            [Description("查询左下门状态测试失败次数")]
            public int Query_Left_Down_Door_StatusFailCount { get; set; }
            [Description("查询左下门状态测试耗时")]
            public int Query_Left_Down_Door_StatusCostTime { get; set; }
            
            [Description("查询右门状态测试次数")]
            public int Query_Right_Door_StatusCount { get; set; }
            [Description("查询右门状态测试成功次数")]
            public int Query_Right_Door_StatusSuccessCount { get; set; }
            [Description("查询右门状态测试失败次数")]
            public int Query_Right_Door_StatusFailCount { get; set; }
            [Description("查询右门状态测试耗时")]
            public int Query_Right_Door_StatusCostTime { get; set; }

            /// <summary>
            /// Beat-blower on/off counters; the pair is listed under SDP_3C.
            /// </summary>
            [Description("开拍打风扇测试次数")]
            public int Open_Beat_Blower_Count { get; set; }
            [Description("开拍打风扇测试成功次数")]
            public int Open_Beat_Blower_SuccessCount { get; set; }
            [Description("开拍打风扇测试失败次数")]
            public int Open_Beat_Blower_FailCount { get; set; }
            [Description("开拍打风扇测试耗时")]
            public int Open_Beat_Blower_CostTime { get; set; }

            [Description("关拍打风扇测试次数")]
            public int Close_Beat_Blower_Count { get; set; }
            [Description("关拍打风扇测试成功次数")]
            public int Close_Beat_Blower_SuccessCount { get; set; }
            [Description("关拍打风扇测试失败次数")]
            public int Close_Beat_Blower_FailCount { get; set; }
            [Description("关拍打风扇测试耗时")]
            public int Close_Beat_Blower_CostTime { get; set; }

            /// <summary>
            /// Enable/disable counter pairs per ink model plus waste ink; dictBoards lists the
            /// 7280, 510 and waste-ink pairs, all under SDP_2A.
            /// </summary>
            [Description("屏蔽451墨盒功能测试次数")]
            public int Disable_451_Ink_Func_Count { get; set; }
            [Description("屏蔽451墨盒功能测试成功次数")]
            public int Disable_451_Ink_Func_SuccessCount { get; set; }
            [Description("屏蔽451墨盒功能测试失败次数")]
            public int Disable_451_Ink_Func_FailCount { get; set; }
            [Description("屏蔽451墨盒功能测试耗时")]
            public int Disable_451_Ink_Func_CostTime { get; set; }

            [Description("启用451墨盒功能测试次数")]
            public int Enable_451_Ink_Func_Count { get; set; }
            [Description("启用451墨盒功能测试成功次数")]
            public int Enable_451_Ink_Func_SuccessCount { get; set; }
            [Description("启用451墨盒功能测试失败次数")]
            public int Enable_451_Ink_Func_FailCount { get; set; }
            [Description("启用451墨盒功能测试耗时")]
            public int Enable_451_Ink_Func_CostTime { get; set; }

            [Description("屏蔽7280墨盒功能测试次数")]
            public int Disable_7280_Ink_Func_Count { get; set; }
            [Description("屏蔽7280墨盒功能测试成功次数")]
            public int Disable_7280_Ink_Func_SuccessCount { get; set; }
            [Description("屏蔽7280墨盒功能测试失败次数")]
            public int Disable_7280_Ink_Func_FailCount { get; set; }
            [Description("屏蔽7280墨盒功能测试耗时")]
            public int Disable_7280_Ink_Func_CostTime { get; set; }

            [Description("启用7280墨盒功能测试次数")]
            public int Enable_7280_Ink_Func_Count { get; set; }
            [Description("启用7280墨盒功能测试成功次数")]
            public int Enable_7280_Ink_Func_SuccessCount { get; set; }
            [Description("启用7280墨盒功能测试失败次数")]
            public int Enable_7280_Ink_Func_FailCount { get; set; }
            [Description("启用7280墨盒功能测试耗时")]
            public int Enable_7280_Ink_Func_CostTime { get; set; }

            [Description("屏蔽510墨盒功能测试次数")]
            public int Disable_510_Ink_Func_Count { get; set; }
            [Description("屏蔽510墨盒功能测试成功次数")]
            public int Disable_510_Ink_Func_SuccessCount { get; set; }
            [Description("屏蔽510墨盒功能测试失败次数")]
            public int Disable_510_Ink_Func_FailCount { get; set; }
            [Description("屏蔽510墨盒功能测试耗时")]
            public int Disable_510_Ink_Func_CostTime { get; set; }

            [Description("启用510墨盒功能测试次数")]
            public int Enable_510_Ink_Func_Count { get; set; }
            [Description("启用510墨盒功能测试成功次数")]
            public int Enable_510_Ink_Func_SuccessCount { get; set; }
            [Description("启用510墨盒功能测试失败次数")]
            public int Enable_510_Ink_Func_FailCount { get; set; }
            [Description("启用510墨盒功能测试耗时")]
            public int Enable_510_Ink_Func_CostTime { get; set; }

            [Description("屏蔽5100墨盒功能测试次数")]
            public int Disable_5100_Ink_Func_Count { get; set; }
            [Description("屏蔽5100墨盒功能测试成功次数")]
            public int Disable_5100_Ink_Func_SuccessCount { get; set; }
            [Description("屏蔽5100墨盒功能测试失败次数")]
            public int Disable_5100_Ink_Func_FailCount { get; set; }
            [Description("屏蔽5100墨盒功能测试耗时")]
            public int Disable_5100_Ink_Func_CostTime { get; set; }

            [Description("启用5100墨盒功能测试次数")]
            public int Enable_5100_Ink_Func_Count { get; set; }
            [Description("启用5100墨盒功能测试成功次数")]
            public int Enable_5100_Ink_Func_SuccessCount { get; set; }
            [Description("启用5100墨盒功能测试失败次数")]
            public int Enable_5100_Ink_Func_FailCount { get; set; }
            [Description("启用5100墨盒功能测试耗时")]
            public int Enable_5100_Ink_Func_CostTime { get; set; }

            [Description("屏蔽废墨功能测试次数")]
            public int Disable_Wasted_Ink_Func_Count { get; set; }
            [Description("屏蔽废墨功能测试成功次数")]
            public int Disable_Wasted_Ink_Func_SuccessCount { get; set; }
            [Description("屏蔽废墨功能测试失败次数")]
            public int Disable_Wasted_Ink_Func_FailCount { get; set; }
            [Description("屏蔽废墨功能测试耗时")]
            public int Disable_Wasted_Ink_Func_CostTime { get; set; }

            [Description("启用废墨功能测试次数")]
            public int Enable_Wasted_Ink_Func_Count { get; set; }
            [Description("启用废墨功能测试成功次数")]
            public int Enable_Wasted_Ink_Func_SuccessCount { get; set; }
            [Description("启用废墨功能测试失败次数")]
            public int Enable_Wasted_Ink_Func_FailCount { get; set; }
            [Description("启用废墨功能测试耗时")]
            public int Enable_Wasted_Ink_Func_CostTime { get; set; }

            [Description("清除电机出片状态测试次数")]
            public int Clear_Motor_Output_Film_StatusCount { get; set; }
            [Description("清除电机出片状态测试成功次数")]
            public int Clear_Motor_Output_Film_StatusSuccessCount { get; set; }
            [Description("清除电机出片状态测试失败次数")]
            public int Clear_Motor_Output_Film_StatusFailCount { get; set; }
            [Description("清除电机出片状态测试耗时")]
            public int Clear_Motor_Output_Film_StatusCostTime { get; set; }

            /// <summary>
            /// Output-film motor and clutch motor run/stop counters; all four entries are listed
            /// under SDP_2A.
            /// </summary>
            [Description("正转出片电机测试次数")]
            public int Corotation_Output_Film_MotorCount { get; set; }
            [Description("正转出片电机测试成功次数")]
            public int Corotation_Output_Film_MotorSuccessCount { get; set; }
            [Description("正转出片电机测试失败次数")]
            public int Corotation_Output_Film_MotorFailCount { get; set; }
            [Description("正转出片电机测试耗时")]
            public int Corotation_Output_Film_MotorCostTime { get; set; }

            [Description("停止出片电机测试次数")]
            public int Stop_Output_Film_MotorCount { get; set; }
            [Description("停止出片电机测试成功次数")]
            public int Stop_Output_Film_MotorSuccessCount { get; set; }
            [Description("停止出片电机测试失败次数")]
            public int Stop_Output_Film_MotorFailCount { get; set; }
            [Description("停止出片电机测试耗时")]
            public int Stop_Output_Film_MotorCostTime { get; set; }

            [Description("正转离合电机测试次数")]
            public int Corotation_Clutch_MotorCount { get; set; }
            [Description("正转离合电机测试成功次数")]
            public int Corotation_Clutch_MotorSuccessCount { get; set; }
            [Description("正转离合电机测试失败次数")]
            public int Corotation_Clutch_MotorFailCount { get; set; }
            [Description("正转离合电机测试耗时")]
            public int Corotation_Clutch_MotorCostTime { get; set; }

            [Description("停止离合电机测试次数")]
            public int Stop_Clutch_MotorCount { get; set; }
            [Description("停止离合电机测试成功次数")]
            public int Stop_Clutch_MotorSuccessCount { get; set; }
            [Description("停止离合电机测试失败次数")]
            public int Stop_Clutch_MotorFailCount { get; set; }
            [Description("停止离合电机测试耗时")]
            public int Stop_Clutch_MotorCostTime { get; set; }


            /// <summary>
            /// Blink-interval and steady-on modes: the five entries at the end of the SDP_7D table,
            /// whose command strings share their first five bytes and differ only in a sixth.
            /// </summary>
            [Description("间隔250ms闪烁测试次数")]
            public int Lighting_Mode_250msCount { get; set; }
            [Description("间隔250ms闪烁测试成功次数")]
            public int Lighting_Mode_250msSuccessCount { get; set; }
            [Description("间隔250ms闪烁测试失败次数")]
            public int Lighting_Mode_250msFailCount { get; set; }
            [Description("间隔250ms闪烁测试耗时")]
            public int Lighting_Mode_250msCostTime { get; set; }

            [Description("间隔400ms闪烁测试次数")]
            public int Lighting_Mode_400msCount { get; set; }
            [Description("间隔400ms闪烁测试成功次数")]
            public int Lighting_Mode_400msSuccessCount { get; set; }
            [Description("间隔400ms闪烁测试失败次数")]
            public int Lighting_Mode_400msFailCount { get; set; }
            [Description("间隔400ms闪烁测试耗时")]
            public int Lighting_Mode_400msCostTime { get; set; }

            [Description("间隔1000ms闪烁测试次数")]
            public int Lighting_Mode_1000msCount { get; set; }
            [Description("间隔1000ms闪烁测试成功次数")]
            public int Lighting_Mode_1000msSuccessCount { get; set; }
            [Description("间隔1000ms闪烁测试失败次数")]
            public int Lighting_Mode_1000msFailCount { get; set; }
            [Description("间隔1000ms闪烁测试耗时")]
            public int Lighting_Mode_1000msCostTime { get; set; }

            [Description("间隔1500ms闪烁测试次数")]
            public int Lighting_Mode_1500msCount { get; set; }
            [Description("间隔1500ms闪烁测试成功次数")]
            public int Lighting_Mode_1500msSuccessCount { get; set; }
            [Description("间隔1500ms闪烁测试失败次数")]
            public int Lighting_Mode_1500msFailCount { get; set; }
            [Description("间隔1500ms闪烁测试耗时")]
            public int Lighting_Mode_1500msCostTime { get; set; }

            [Description("灯常亮测试次数")]
            public int Lighting_Mode_ForeverCount { get; set; }
            [Description("灯常亮测试成功次数")]
            public int Lighting_Mode_ForeverSuccessCount { get; set; }
            [Description("灯常亮测试失败次数")]
            public int Lighting_Mode_ForeverFailCount { get; set; }
            [Description("灯常亮测试耗时")]
            public int Lighting_Mode_ForeverCostTime { get; set; }

            /// <summary>
            /// Alarm-light pair counters; the pair is listed under SDP_7D.
            /// </summary>
            [Description("开告警灯测试次数")]
            public int Open_Alarm_LightCount { get; set; }
            [Description("开告警灯测试成功次数")]
            public int Open_Alarm_LightSuccessCount { get; set; }
            [Description("开告警灯测试失败次数")]
            public int Open_Alarm_LightFailCount { get; set; }
            [Description("开告警灯测试耗时")]
            public int Open_Alarm_LightCostTime { get; set; }
            [Description("关告警灯测试次数")]
            public int Close_Alarm_LightCount { get; set; }
            [Description("关告警灯测试成功次数")]
            public int Close_Alarm_LightSuccessCount { get; set; }
            [Description("关告警灯测试失败次数")]
            public int Close_Alarm_LightFailCount { get; set; }
            [Description("关告警灯测试耗时")]
            public int Close_Alarm_LightCostTime { get; set; }

            /// <summary>
            /// Invoice-export light pair counters; the pair is listed under SDP_7N.
            /// </summary>
            [Description("开发票口灯测试次数")]
            public int Open_Invoice_Export_LightCount { get; set; }
            [Description("开发票口灯测试成功次数")]
            public int Open_Invoice_Export_LightSuccessCount { get; set; }
            [Description("开发票口灯测试失败次数")]
            public int Open_Invoice_Export_LightFailCount { get; set; }
            [Description("开发票口灯测试耗时")]
            public int Open_Invoice_Export_LightCostTime { get; set; }
            [Description("关发票口灯测试次数")]
            public int Close_Invoice_Export_LightCount { get; set; }
            [Description("关发票口灯测试成功次数")]
            public int Close_Invoice_Export_LightSuccessCount { get; set; }
            [Description("关发票口灯测试失败次数")]
            public int Close_Invoice_Export_LightFailCount { get; set; }
            [Description("关发票口灯测试耗时")]
            public int Close_Invoice_Export_LightCostTime { get; set; }

            /// <summary>
            /// Vibration-alarm on/off counters; the pair is listed under SDP_7D, SDP_7N and
            /// SDP_7A_1_1.
            /// </summary>
            [Description("开震动报警器测试次数")]
            public int  Open_Shake_AlarmCount { get; set; }
            [Description("开震动报警器测试成功次数")]
            public int  Open_Shake_AlarmSuccessCount { get; set; }
            [Description("开震动报警器测试失败次数")]
            public int  Open_Shake_AlarmFailCount { get; set; }
            [Description("开震动报警器测试耗时")]
            public int  Open_Shake_AlarmCostTime { get; set; }
            [Description("关震动报警器测试次数")]
            public int  Close_Shake_AlarmCount { get; set; }
            [Description("关震动报警器测试成功次数")]
            public int  Close_Shake_AlarmSuccessCount { get; set; }
            [Description("关震动报警器测试失败次数")]
            public int  Close_Shake_AlarmFailCount { get; set; }
            [Description("关震动报警器测试耗时")]
            public int  Close_Shake_AlarmCostTime { get; set; }

            /// <summary>
            /// Money-entry camera lighting pair counters. SDP_7N names its buttons
            /// Btn_Open_Money_Entry_Camera_Lighting_Light and the matching close button, while
            /// SDP_7D and SDP_7A_1_1 use Btn_Open_Money_Entry_Camera_Light.
            /// </summary>
            [Description("开入钞口照明灯测试次数")]
            public int Open_Money_Entry_Camera_LightCount { get; set; }
            [Description("开入钞口照明灯测试成功次数")]
            public int Open_Money_Entry_Camera_LightSuccessCount { get; set; }
            [Description("开入钞口照明灯测试失败次数")]
            public int Open_Money_Entry_Camera_LightFailCount { get; set; }
            [Description("开入钞口照明灯测试耗时")]
            public int Open_Money_Entry_Camera_LightCostTime { get; set; }
            
            [Description("关入钞口照明灯测试次数")]
            public int Close_Money_Entry_Camera_LightCount { get; set; }
            [Description("关入钞口照明灯测试成功次数")]
            public int Close_Money_Entry_Camera_LightSuccessCount { get; set; }
            [Description("关入钞口照明灯测试失败次数")]
            public int Close_Money_Entry_Camera_LightFailCount { get; set; }
            [Description("关入钞口照明灯测试耗时")]
            public int Close_Money_Entry_Camera_LightCostTime { get; set; }

            /// <summary>
            /// Money-entry light pair counters; the pair is listed under SDP_7N and SDP_7A_1_1.
            /// </summary>
            [Description("开入钞口灯测试次数")]
            public int  Open_Money_Entry_LightCount { get; set; }
            [Description("开入钞口灯测试成功次数")]
            public int  Open_Money_Entry_LightSuccessCount { get; set; }
            [Description("开入钞口灯测试失败次数")]
            public int  Open_Money_Entry_LightFailCount { get; set; }
            [Description("开入钞口灯测试耗时")]
            public int  Open_Money_Entry_LightCostTime { get; set; }
            [Description("关入钞口灯测试次数")]
            public int  Close_Money_Entry_LightCount { get; set; }
            [Description("关入钞口灯测试成功次数")]
            public int  Close_Money_Entry_LightSuccessCount { get; set; }
            [Description("关入钞口灯测试失败次数")]
            public int  Close_Money_Entry_LightFailCount { get; set; }
            [Description("关入钞口灯测试耗时")]
            public int  Close_Money_Entry_LightCostTime { get; set; }

            /// <summary>
            /// Keypad lighting pair counters; the pair is listed only under SDP_7A_1_1.
            /// </summary>
            [Description("开密码键盘照明灯测试次数")]
            public int  Open_Pwd_Keyboard_Lighting_LightCount { get; set; }
            [Description("开密码键盘照明灯测试成功次数")]
            public int  Open_Pwd_Keyboard_Lighting_LightSuccessCount { get; set; }
            [Description("开密码键盘照明灯测试失败次数")]
            public int  Open_Pwd_Keyboard_Lighting_LightFailCount { get; set; }
            [Description("开密码键盘照明灯测试耗时")]
            public int  Open_Pwd_Keyboard_Lighting_LightCostTime { get; set; }
            [Description("关密码键盘照明灯测试次数")]
            public int  Close_Pwd_Keyboard_Lighting_LightCount { get; set; }
            [Description("关密码键盘照明灯测试成功次数")]
            public int  Close_Pwd_Keyboard_Lighting_LightSuccessCount { get; set; }
            [Description("关密码键盘照明灯测试失败次数")]
            public int  Close_Pwd_Keyboard_Lighting_LightFailCount { get; set; }
            [Description("关密码键盘照明灯测试耗时")]
            public int  Close_Pwd_Keyboard_Lighting_LightCostTime { get; set; }

            /// <summary>
            /// Money-entry light status query counters; 查询入钞口灯状态 appears under SDP_7D.
            /// </summary>
            [Description("查询入钞口灯状态测试次数")]
            public int Query_Money_Entry_Light_StatusCount { get; set; }
            [Description("查询入钞口灯状态测试成功次数")]
            public int Query_Money_Entry_Light_StatusSuccessCount { get; set; }
            [Description("查询入钞口灯状态测试失败次数")]
            public int Query_Money_Entry_Light_StatusFailCount { get; set; }
            [Description("查询入钞口灯状态测试耗时")]
            public int Query_Money_Entry_Light_StatusCostTime { get; set; }

            /// <summary>
            /// Licence-card printer lights: the plain pair is listed under SDP_7D and SDP_7N, and
            /// the numbered 1 and 2 pairs only under SDP_7N. Under SDP_7N the three pairs differ
            /// only in the last byte of the command.
            /// </summary>
            [Description("开证卡打印机灯测试次数")]
            public int  Open_Licence_Card_Printer_LightCount { get; set; }
            [Description("开证卡打印机灯测试成功次数")]
            public int  Open_Licence_Card_Printer_LightSuccessCount { get; set; }
            [Description("开证卡打印机灯测试失败次数")]
            public int  Open_Licence_Card_Printer_LightFailCount { get; set; }
            [Description("开证卡打印机灯测试耗时")]
            public int  Open_Licence_Card_Printer_LightCostTime { get; set; }
            [Description("关证卡打印机灯测试次数")]
            public int  Close_Licence_Card_Printer_LightCount { get; set; }
            [Description("关证卡打印机灯测试成功次数")]
            public int  Close_Licence_Card_Printer_LightSuccessCount { get; set; }
            [Description("关证卡打印机灯测试失败次数")]
            public int  Close_Licence_Card_Printer_LightFailCount { get; set; }
            [Description("关证卡打印机灯测试耗时")]
            public int  Close_Licence_Card_Printer_LightCostTime { get; set; }

            [Description("开证卡打印机灯1测试次数")]
            public int  Open_Licence_Card_Printer_Light_1Count { get; set; }
            [Description("开证卡打印机灯1测试成功次数")]
            public int  Open_Licence_Card_Printer_Light_1SuccessCount { get; set; }
            [Description("开证卡打印机灯1测试失败次数")]
            public int  Open_Licence_Card_Printer_Light_1FailCount { get; set; }
            [Description("开证卡打印机灯1测试耗时")]
            public int  Open_Licence_Card_Printer_Light_1CostTime { get; set; }
            [Description("关证卡打印机灯1测试次数")]
            public int  Close_Licence_Card_Printer_Light_1Count { get; set; }
            [Description("关证卡打印机灯1测试成功次数")]
            public int  Close_Licence_Card_Printer_Light_1SuccessCount { get; set; }
            [Description("关证卡打印机灯1测试失败次数")]
            public int  Close_Licence_Card_Printer_Light_1FailCount { get; set; }
            [Description("关证卡打印机灯1测试耗时")]
            public int  Close_Licence_Card_Printer_Light_1CostTime { get; set; }


            [Description("开证卡打印机灯2测试次数")]
            public int  Open_Licence_Card_Printer_Light_2Count { get; set; }
            [Description("开证卡打印机灯2测试成功次数")]
            public int  Open_Licence_Card_Printer_Light_2SuccessCount { get; set; }
            [Description("开证卡打印机灯2测试失败次数")]
            public int  Open_Licence_Card_Printer_Light_2FailCount { get; set; }
            [Description("开证卡打印机灯2测试耗时")]
            public int  Open_Licence_Card_Printer_Light_2CostTime { get; set; }
            [Description("关证卡打印机灯2测试次数")]
            public int  Close_Licence_Card_Printer_Light_2Count { get; set; }
            [Description("关证卡打印机灯2测试成功次数")]
            public int  Close_Licence_Card_Printer_Light_2SuccessCount { get; set; }
            [Description("关证卡打印机灯2测试失败次数")]
            public int  Close_Licence_Card_Printer_Light_2FailCount { get; set; }
            [Description("关证卡打印机灯2测试耗时")]
            public int  Close_Licence_Card_Printer_Light_2CostTime { get; set; }

            /// <summary>
            /// Manual-mode on/off counters; the pair is listed under SDP_3C, SDP_7W and SDP_3A.
            /// </summary>
            [Description("开装订机手动模式测试次数")]
            public int Open_ManualModeCount { get; set; }
            [Description("开装订机手动模式测试成功次数")]
            public int Open_ManualModeSuccessCount { get; set; }
            [Description("开装订机手动模式测试失败次数")]
            public int Open_ManualModeFailCount { get; set; }
            [Description("开装订机手动模式测试耗时")]
            public int Open_ManualModeCostTime { get; set; }

            [Description("关装订机手动模式测试次数")]
            public int Close_ManualModeCount { get; set; }
            [Description("关装订机手动模式测试成功次数")]
            public int Close_ManualModeSuccessCount { get; set; }
            [Description("关装订机手动模式测试失败次数")]
            public int Close_ManualModeFailCount { get; set; }
            [Description("关装订机手动模式测试耗时")]
            public int Close_ManualModeCostTime { get; set; }

            /// <summary>
            /// Bag output and stop counters; both are listed under SDP_2Z and SDP_2E.
            /// </summary>
            [Description("出袋测试次数")]
            public int  OutPutBagCount { get; set; }
            [Description("出袋测试成功次数")]
            public int OutPutBagSuccessCount { get; set; }
            [Description("出袋测试失败次数")]
            public int OutPutBagFailCount { get; set; }
            [Description("出袋测试耗时")]
            public int  OutPutBagCostTime { get; set; }
            [Description("停止出袋测试次数")]
            public int StopCount { get; set; }
            [Description("停止出袋测试成功次数")]
            public int StopSuccessCount { get; set; }
            [Description("停止出袋测试失败次数")]
            public int StopFailCount { get; set; }
            [Description("停止出袋测试耗时")]
            public int StopCostTime { get; set; }

            /// <summary>
            /// All-lights pair counters, for the first two entries of
            /// Beijing_Obrorio_BothSideLedCtl.
            /// </summary>
            [Description("开所有灯测试次数")]
            public int OpenAllLightCount { get; set; }
            [Description("开所有灯测试成功次数")]
            public int OpenAllLightSuccessCount { get; set; }
            [Description("开所有灯测试失败次数")]
            public int OpenAllLightFailCount { get; set; }
            [Description("开所有灯测试耗时")]
            public int OpenAllLightCostTime { get; set; }
            [Description("关所有灯测试次数")]
            public int CloseAllLightCount { get; set; }
            [Description("关所有灯测试成功次数")]
            public int CloseAllLightSuccessCount { get; set; }
            [Description("关所有灯测试失败次数")]
            public int CloseAllLightFailCount { get; set; }
            [Description("关所有灯测试耗时")]
            public int CloseAllLightCostTime { get; set; }

            /// <summary>
            /// Receipt-export light pair counters; the pair is listed under the Beijing table,
            /// SDP_7D, SDP_7N and SDP_7A_1_1.
            /// </summary>
            [Description("开凭条口灯测试次数")]
            public int OpenReceiptExportLightCount { get; set; }
            [Description("开凭条口灯测试成功次数")]
            public int OpenReceiptExportLightSuccessCount { get; set; }
            [Description("开凭条口灯测试失败次数")]
            public int OpenReceiptExportLightFailCount { get; set; }
            [Description("开凭条口灯测试耗时")]
            public int OpenReceiptExportLightCostTime { get; set; }
            [Description("关凭条口灯测试次数")]
            public int CloseReceiptExportLightCount { get; set; }
            [Description("关凭条口灯测试成功次数")]
            public int CloseReceiptExportLightSuccessCount { get; set; }
            [Description("关凭条口灯测试失败次数")]
            public int CloseReceiptExportLightFailCount { get; set; }
            [Description("关凭条口灯测试耗时")]
            public int CloseReceiptExportLightCostTime { get; set; }

            /// <summary>
            /// The three card-light pairs that follow appear together under the Beijing table,
            /// SDP_7D and SDP_7A_1_1.
            /// </summary>
            [Description("开银联卡灯测试次数")]
            public int OpenUnionPayCardLightCount { get; set; }
            [Description("开银联卡灯测试成功次数")]
            public int OpenUnionPayCardLightSuccessCount{ get; set; }
            [Description("开银联卡灯测试失败次数")]
            public int OpenUnionPayCardLightFailCount { get; set; }
            [Description("开银联卡灯测试耗时")]
            public int OpenUnionPayCardLightCostTime { get; set; }
            [Description("关银联卡灯测试次数")]
            public int CloseUnionPayCardLightCount { get; set; }
            [Description("关银联卡灯测试成功次数")]
            public int CloseUnionPayCardLightSuccessCount{ get; set; }
            [Description("关银联卡灯测试失败次数")]
            public int CloseUnionPayCardLightFailCount { get; set; }
            [Description("关银联卡灯测试耗时")]
            public int CloseUnionPayCardLightCostTime { get; set; }

            [Description("开社保卡灯测试次数")]
            public int OpenSocialSecurityCardLightCount { get; set; }
            [Description("开社保卡灯测试成功次数")]
            public int OpenSocialSecurityCardLightSuccessCount { get; set; }
            [Description("开社保卡灯测试失败次数")]
            public int OpenSocialSecurityCardLightFailCount { get; set; }
            [Description("开社保卡灯测试耗时")]
            public int OpenSocialSecurityCardLightCostTime { get; set; }
            [Description("关社保卡灯测试次数")]
            public int CloseSocialSecurityCardLightCount { get; set; }
            [Description("关社保卡灯测试成功次数")]
            public int CloseSocialSecurityCardLightSuccessCount { get; set; }
            [Description("关社保卡灯测试失败次数")]
            public int CloseSocialSecurityCardLightFailCount { get; set; }
            [Description("关社保卡灯测试耗时")]
            public int CloseSocialSecurityCardLightCostTime { get; set; }

            [Description("开就诊卡灯测试次数")]
            public int OpenPatientIDCardLightCount { get; set; }
            [Description("开就诊卡灯测试成功次数")]
            public int OpenPatientIDCardLightSuccessCount { get; set; }
            [Description("开就诊卡灯测试失败次数")]
            public int OpenPatientIDCardLightFailCount { get; set; }
            [Description("开就诊卡灯测试耗时")]
            public int OpenPatientIDCardLightCostTime { get; set; }
            
            [Description("关就诊卡灯测试次数")]
            public int ClosePatientIDCardLightCount { get; set; }
            [Description("关就诊卡灯测试成功次数")]
            public int ClosePatientIDCardLightSuccessCount { get; set; }
            [Description("关就诊卡灯测试失败次数")]
            public int ClosePatientIDCardLightFailCount { get; set; }
            [Description("关就诊卡灯测试耗时")]
            public int ClosePatientIDCardLightCostTime { get; set; }

            /// <summary>
            /// Light-guide pair counters; this pair is present in most board tables.
            /// </summary>
            [Description("开导光灯测试次数")]
            public int OpenLGPLightCount { get; set; }
            [Description("开导光灯测试成功次数")]
            public int OpenLGPLightSuccessCount { get; set; }
            [Description("开导光灯测试失败次数")]
            public int OpenLGPLightFailCount { get; set; }
            [Description("开导光灯测试耗时")]
            public int OpenLGPLightCostTime { get; set; }
            [Description("关导光灯测试次数")]
            public int CloseLGPLightCount { get; set; }
            [Description("关导光灯测试成功次数")]
            public int CloseLGPLightSuccessCount { get; set; }
            [Description("关导光灯测试失败次数")]
            public int CloseLGPLightFailCount { get; set; }
            [Description("关导光灯测试耗时")]
            public int CloseLGPLightCostTime { get; set; }


            /// <summary>
            /// Report-export light pair counters; the second numbered pair below exists only under
            /// the two SDP_7A tables.
            /// </summary>
            [Description("开取报告口灯测试次数")]
            public int OpenPaperExportLightCount { get; set; }
            [Description("开取报告口灯测试成功次数")]
            public int OpenPaperExportLightSuccessCount { get; set; }
            [Description("开取报告口灯测试失败次数")]
            public int OpenPaperExportLightFailCount { get; set; }
            [Description("开取报告口灯测试耗时")]
            public int OpenPaperExportLightCostTime { get; set; }
            [Description("关取报告口灯测试次数")]
            public int ClosePaperExportLightCount { get; set; }
            [Description("关取报告口灯测试成功次数")]
            public int ClosePaperExportLightSuccessCount { get; set; }
            [Description("关取报告口灯测试失败次数")]
            public int ClosePaperExportLightFailCount { get; set; }
            [Description("关取报告口灯测试耗时")]
            public int ClosePaperExportLightCostTime { get; set; }

            [Description("开取报告口灯2测试次数")]
            public int OpenPaperExportLight2Count { get; set; }
            [Description("开取报告口灯2测试成功次数")]
            public int OpenPaperExportLight2SuccessCount { get; set; }
            [Description("开取报告口灯2测试失败次数")]
            public int OpenPaperExportLight2FailCount { get; set; }
            [Description("开取报告口灯2测试耗时")]
            public int OpenPaperExportLight2CostTime { get; set; }
            [Description("关取报告口灯2测试次数")]
            public int ClosePaperExportLight2Count { get; set; }
            [Description("关取报告口灯2测试成功次数")]
            public int ClosePaperExportLight2SuccessCount { get; set; }
            [Description("关取报告口灯2测试失败次数")]
            public int ClosePaperExportLight2FailCount { get; set; }
            [Description("关取报告口灯2测试耗时")]
            public int ClosePaperExportLight2CostTime { get; set; }


            /// <summary>
            /// Report-export lighting pair counters; the pair is listed under SDP_7D and
            /// SDP_7A_1_1.
            /// </summary>
            [Description("开取报告口照明灯测试次数")]
            public int  Open_Paper_Export_Lighting_LightCount { get; set; }
            [Description("开取报告口照明灯测试成功次数")]
            public int  Open_Paper_Export_Lighting_LightSuccessCount { get; set; }
            [Description("开取报告口照明灯测试失败次数")]
            public int  Open_Paper_Export_Lighting_LightFailCount { get; set; }
            [Description("开取报告口照明灯测试耗时")]
            public int  Open_Paper_Export_Lighting_LightCostTime { get; set; }
            [Description("关取报告口照明灯测试次数")]
            public int  Close_Paper_Export_Lighting_LightCount { get; set; }
            [Description("关取报告口照明灯测试成功次数")]
            public int  Close_Paper_Export_Lighting_LightSuccessCount { get; set; }
            [Description("关取报告口照明灯测试失败次数")]
            public int  Close_Paper_Export_Lighting_LightFailCount { get; set; }
            [Description("关取报告口照明灯测试耗时")]
            public int  Close_Paper_Export_Lighting_LightCostTime { get; set; }

            /// <summary>
            /// Blowing-fan pair counters; the pair is listed under SDP_2Z and SDP_2E. SDP_2A's
            /// heat-fan pair, counted next, sends the same command strings.
            /// </summary>
            [Description("开吹风风扇测试次数")]
            public int Open_FanCount { get; set; }
            [Description("开吹风风扇测试成功次数")]
            public int Open_FanSuccessCount { get; set; }
            [Description("开吹风风扇测试失败次数")]
            public int Open_FanFailCount { get; set; }
            [Description("开吹风风扇测试耗时")]
            public int Open_FanCostTime { get; set; }

            [Description("关吹风风扇测试次数")]
            public int Close_FanCount { get; set; }
            [Description("关吹风风扇测试成功次数")]
            public int Close_FanSuccessCount { get; set; }
            [Description("关吹风风扇测试失败次数")]
            public int Close_FanFailCount { get; set; }
            [Description("关吹风风扇测试耗时")]
            public int Close_FanCostTime { get; set; }

            [Description("开加热风扇测试次数")]
            public int Open_Heat_FanCount { get; set; }
            [Description("开加热风扇测试成功次数")]
            public int Open_Heat_FanSuccessCount { get; set; }
            [Description("开加热风扇测试失败次数")]
            public int Open_Heat_FanFailCount { get; set; }
            [Description("开加热风扇测试耗时")]
            public int Open_Heat_FanCostTime { get; set; }

            [Description("关加热风扇测试次数")]
            public int Close_Heat_FanCount { get; set; }
            [Description("关加热风扇测试成功次数")]
            public int Close_Heat_FanSuccessCount { get; set; }
            [Description("关加热风扇测试失败次数")]
            public int Close_Heat_FanFailCount { get; set; }
            [Description("关加热风扇测试耗时")]
            public int Close_Heat_FanCostTime { get; set; }

            /// <summary>
            /// Paper-store up/down counters; the pair is listed under SDP_2Z and SDP_2E.
            /// </summary>
            [Description("升装纸仓测试次数")]
            public int UpPaperStorehouseCount { get; set; }
            [Description("升装纸仓测试成功次数")]
            public int UpPaperStorehouseSuccessCount { get; set; }
            [Description("升装纸仓测试失败次数")]
            public int UpPaperStorehouseFailCount { get; set; }
            [Description("升装纸仓测试耗时")]
            public int UpPaperStorehouseCostTime { get; set; }

            [Description("降装纸仓测试次数")]
            public int DownPaperStorehouseCount { get; set; }
            [Description("降装纸仓测试成功次数")]
            public int DownPaperStorehouseSuccessCount { get; set; }
            [Description("降装纸仓测试失败次数")]
            public int DownPaperStorehouseFailCount { get; set; }
            [Description("降装纸仓测试耗时")]
            public int DownPaperStorehouseCostTime { get; set; }

            /// <summary>
            /// Binding counters; binding is listed under the three binder tables, SDP_3C, SDP_7W
            /// and SDP_3A.
            /// </summary>
            [Description("装订测试次数")]
            public int BinderCount { get; set; }
            [Description("装订测试成功次数")]
            public int BinderSuccessCount { get; set; }
            [Description("装订测试失败次数")]
            public int BinderFailCount { get; set; }
            [Description("装订测试耗时")]
            public int BinderCostTime { get; set; }

            /// <summary>
            /// ID-card light pair counters; the pair is listed under SDP_3C, SDP_7D, SDP_7N,
            /// SDP_7W, SDP_3A and SDP_7A_1_1.
            /// </summary>
            [Description("开身份证灯测试次数")]
            public int  Open_IDCard_LightCount { get; set; }
            [Description("开身份证灯测试成功次数")]
            public int  Open_IDCard_LightSuccessCount { get; set; }
            [Description("开身份证灯测试失败次数")]
            public int  Open_IDCard_LightFailCount { get; set; }
            [Description("开身份证灯测试耗时")]
            public int  Open_IDCard_LightCostTime { get; set; }
            [Description("关身份证灯测试次数")]
            public int  Close_IDCard_LightCount { get; set; }
            [Description("关身份证灯测试成功次数")]
            public int  Close_IDCard_LightSuccessCount { get; set; }
            [Description("关身份证灯测试失败次数")]
            public int  Close_IDCard_LightFailCount { get; set; }
            [Description("关身份证灯测试耗时")]
            public int  Close_IDCard_LightCostTime { get; set; }

            /// <summary>
            /// Heater on/off counters; the pair is listed under SDP_2A, 366_8 and the two
            /// cut-screen tables.
            /// </summary>
            [Description("开加热器测试次数")]
            public int  Open_HeaterCount { get; set; }
            [Description("开加热器测试成功次数")]
            public int  Open_HeaterSuccessCount { get; set; }
            [Description("开加热器测试失败次数")]
            public int  Open_HeaterFailCount { get; set; }
            [Description("开加热器测试耗时")]
            public int  Open_HeaterCostTime { get; set; }
            [Description("关加热器测试次数")]
            public int  Close_HeaterCount { get; set; }
            [Description("关加热器测试成功次数")]
            public int  Close_HeaterSuccessCount { get; set; }
            [Description("关加热器测试失败次数")]
            public int  Close_HeaterFailCount { get; set; }
            [Description("关加热器测试耗时")]
            public int  Close_HeaterCostTime { get; set; }

            /// <summary>
            /// Buzzer on/off counters; the pair is listed under SDP_2A.
            /// </summary>
            [Description("开蜂鸣器测试次数")]
            public int  Open_Alarm_Count { get; set; }
            [Description("开蜂鸣器测试成功次数")]
            public int  Open_Alarm_SuccessCount { get; set; }
            [Description("开蜂鸣器测试失败次数")]
            public int  Open_Alarm_FailCount { get; set; }
            [Description("开蜂鸣器测试耗时")]
            public int  Open_Alarm_CostTime { get; set; }
            [Description("关蜂鸣器测试次数")]
            public int  Close_Alarm_Count { get; set; }
            [Description("关蜂鸣器测试成功次数")]
            public int  Close_Alarm_SuccessCount { get; set; }
            [Description("关蜂鸣器测试失败次数")]
            public int  Close_Alarm_FailCount { get; set; }
            [Description("关蜂鸣器测试耗时")]
            public int  Close_Alarm_CostTime { get; set; }


            /// <summary>
            /// Board soft-reset counters; the reset entry is present in most board tables.
            /// </summary>
            [Description("电控板软件复位测试次数")]
            public int  ResetMCB_Count { get; set; }
            [Description("电控板软件复位测试成功次数")]
            public int  ResetMCB_SuccessCount { get; set; }
            [Description("电控板软件复位测试失败次数")]
            public int  ResetMCB_FailCount { get; set; }
            [Description("电控板软件复位测试耗时")]
            public int  ResetMCB_CostTime { get; set; }

            /// <summary>
            /// Heartbeat check counters; the check is listed only under SDP_2A.
            /// </summary>
            [Description("心跳检测测试次数")]
            public int  Check_Heartbeat_Count { get; set; }
            [Description("心跳检测测试成功次数")]
            public int  Check_Heartbeat_SuccessCount { get; set; }
            [Description("心跳检测测试失败次数")]
            public int  Check_Heartbeat_FailCount { get; set; }
            [Description("心跳检测测试耗时")]
            public int  Check_Heartbeat_CostTime { get; set; }
        }

        /// <summary>
        /// The single driver instance for the open port; it is null while no port is open.
        /// CreateInstance makes it, and every close path (switch button, find button, device
        /// removal, failed search) sets it back to null, so the next open builds a fresh one.
        /// Handlers read it without a null check, so a click with no port open throws and ends in
        /// that handler's catch block.
        /// </summary>
        private JuDingPrinter.JuDingPrinterClass comInstance = null;
        /// <summary>
        /// Window caption text. Each successful board entry in AfterInitProcess appends a segment
        /// to it, so it has to be cleared before a new search or the old board's text stays in
        /// front. The switch-button path clears it first; the find-button path does not.
        /// </summary>
        private string title = "";
        /// <summary>
        /// Log name in use until a board is found. OpenCOM and the barcode handler replace it with
        /// board type plus barcode, so anything logged before that goes to this file.
        /// </summary>
        private string logFileName = "NewInterface检测日志.log";
        private string lastComRecordFilePath = "_LastComRecord.txt";
        /// <summary>
        /// Set once in the constructor to whatever window has the foreground at that moment. That
        /// need not be this child window, which is not shown yet.
        /// </summary>
        public IntPtr childHwnd;
        /// <summary>
        /// childWidth and childHeight are the sizes read right after InitializeComponent; later
        /// resizing does not update them.
        /// </summary>
        public double childWidth;
        public double childHeight;



        /// <summary>
        /// True makes NewInterface_Closing ask for confirmation and flush memory. WndProc clears it
        /// when message 170 arrives, so a close that follows that message skips the prompt.
        /// </summary>
        private bool closeSelf = true;
        /// <summary>
        /// Static, so every NewInterface window shares it; it guards only the construction step in
        /// CreateInstance.
        /// </summary>
        private static readonly object lockObj = new object();
        /// <summary>
        /// Pause between circle-test steps in milliseconds, passed to TestNewInterface. The start
        /// handler overwrites it with the selected number of seconds times 1000.
        /// </summary>
        private int interval = 1000;
        /// <summary>
        /// Buttons chosen for the circle test. SwitchBtn, SwitchAllBtnStatus and
        /// JudgeCirTestingBtnStatus change it, and ClearBtns empties it. The start handler refuses
        /// to run while it is empty, and the worker builds arrFuncs from it.
        /// </summary>
        private List<Button> listSelect = new List<Button>();
        /// <summary>
        /// Every command button in gridBtns, gathered by OpenCOM after the buttons are built. It
        /// stays null until the first search gets that far. ClearBtns does not reset it, so after a
        /// close it still refers to the removed buttons until the next search replaces it.
        /// </summary>
        private List<Button> listAllBtns = null;
        /// <summary>
        /// Counters for the current circle-test run. BtnOperate updates it for every command sent,
        /// clicked or automatic, and the start handler swaps in a new object at each start.
        /// </summary>
        private TestRsltClass testRslt = new TestRsltClass();

        /// <summary>
        /// Static, so the last trimmed barcode is shared across instances. Only the barcode handler
        /// sets it; the random barcode OpenCOM writes into the text box does not reach it.
        /// </summary>
        private static string strBarCode = String.Empty;
        /// <summary>
        /// Public field, null by default, handed to TestNewInterface as the object on which the
        /// runner invokes BtnOperate.
        /// </summary>
        public NewInterface instance = null;
        /// <summary>
        /// Layout cursor for CreateBtn: the left offset of the next button in the current row.
        /// totalBtnHeight is the top offset of the current row and starts at 10, so the first row
        /// sits 10 pixels down; ClearBtns restores both starting values.
        /// </summary>
        private int totalBtnWidth = 0;
        private int totalBtnHeight = 10;

        /// <summary>
        /// Whether the last board entry reported its port as found. OpenCOM and the start handler
        /// both refresh it from dictComInfo, and WndProc closes the port on a device removal only
        /// while it is true.
        /// </summary>
        private bool IsFindCOM = false;

        #region 捕捉程序活动焦点窗口
        /// <summary>
        /// Win32 call returning the handle of the window that currently has the foreground; it is
        /// used only in the constructor.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetForegroundWindow();
        #endregion

        #region 监听串口设备插拔指令
        /// <summary>
        /// Private message number checked in WndProc; receiving it clears closeSelf and nothing
        /// else.
        /// </summary>
        private static int WM_CLOSE_CHILD = 170;
        /// <summary>
        /// Win32 WM_DEVICECHANGE; its wParam carries the kind of device event.
        /// </summary>
        public const int WM_DEVICE_CHANGE = 0x219;
        public const int DBT_DEVICEARRIVAL = 0x8000;
        /// <summary>
        /// wParam value sent after a device has been removed; it is the only device event WndProc
        /// acts on.
        /// </summary>
        public const int DBT_DEVICE_REMOVE_COMPLETE = 0x8004;
        /// <summary>
        /// Header device-type value for a port device; WndProc ignores removals of every other
        /// device type.
        /// </summary>
        public const uint DBT_DEVTYP_PORT = 0x00000003;

        /// <summary>
        /// Mirror of the Win32 broadcast header found at lParam: size, device type and a reserved
        /// field, each 32 bits, laid out in order. WndProc reads it to learn the device type before
        /// treating the record as a port record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_HDR /* 设备广播的包头 */
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        /// <summary>
        /// Same three 32-bit fields as the leading part of a port broadcast record. Only its
        /// marshalled size is used: 3 × 4 = 12 bytes, the offset past which the port's name begins.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected struct DEV_BROADCAST_PORT_Fixed /* 位置广播 */
        {
            public uint dbcp_size;
            public uint dbcp_devicetype;
            public uint dbcp_reserved;
        }

        /// <summary>
        /// Message hook added in Window_Loaded. Apart from the close-message flag, it handles only
        /// device removal: when a port device goes away while a port is found, it stops a running
        /// circle test, closes the port and returns the UI to its unopened state. The removed
        /// port's name is not compared with the open port, so removal of any port device has this
        /// effect. It always returns zero and never sets handled, so WPF still processes every
        /// message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            try
            {
                if (msg == WM_CLOSE_CHILD)
                {
                    this.closeSelf = false;
                }

                if (msg == WM_DEVICE_CHANGE)
                {
                    // Only completed removals are acted on; arrivals and other device events fall
                    // through to the final return.
                    if (wParam.ToInt32() == DBT_DEVICE_REMOVE_COMPLETE)//移除 
                    {
                        // The header is read first because the rest of the record's layout depends
                        // on the device type it names.
                        DEV_BROADCAST_HDR structtype = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                        
                        if (structtype.dbch_devicetype != DBT_DEVTYP_PORT)
                        {
                            return IntPtr.Zero;
                        }

                        if (comInstance == null)
                        {
                            return IntPtr.Zero;
                        }

                        IntPtr pDevPort = (IntPtr)(lParam.ToInt64() + Marshal.SizeOf(typeof(DEV_BROADCAST_PORT_Fixed)));
                        string strdevicename = Marshal.PtrToStringUni(pDevPort);

                        // IsFindCOM true means the last search opened a port; otherwise the
                        // removal is only reported in the message area.
                        if (IsFindCOM)
                        {
                            // The stop handler is called directly with null arguments. It takes
                            // its reference to arrFuncs before this method swaps the list out
                            // below.
                            if (ctucNewBoard.isCircleTesting)
                            {
                                CtucNewInterface_StopCircleTestEvent(null, null);
                            }

                            Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "串口设备被拔出，自动关闭串口！");
                            // CloseCOM runs before comInstance is cleared. The button, function
                            // group, caption and buttons are then reset the same way the switch
                            // button's close branch does it.
                            comInstance.CloseCOM();

                            ucbcocNewBoard.btnSwitchCOM.Content = "打开串口";
                            Common.Common.switch_button_state(gbFunc, false);
                            ucbcocNewBoard.btnSwitchCOM.IsEnabled = true;
                            title = "";
                            this.Caption = title;
                            ClearBtns();

                            // Clearing comInstance makes the next open go through CreateInstance
                            // and build a new driver.
                            comInstance = null;
                            // A new list object rather than Clear, so the reference taken by the
                            // stop handler keeps its captions.
                            arrFuncs = new ArrayList();
                        }
                        else
                        {
                            Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "串口设备被拔出！");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown and swallowed, and the method still returns zero, so
                // message handling for the window carries on.
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "WndProc处理函数异常：" + ex.Message);
            }

            return IntPtr.Zero;
        }
        #endregion


        /// <summary>
        /// One stopwatch shared by every BtnOperate call, whether from a click or from the
        /// circle-test thread. It times a single command, from just before SendCmd to just after
        /// the board type is refreshed.
        /// </summary>
        private Stopwatch swInterfaceTestUseTime = new Stopwatch();


        private delegate void myDelegate(object sender, RoutedEventArgs e);
        #region 事件处理

        private static NewInterface.myDelegate execPage = null;

        /// <summary>
        /// Captions of the operations named in the circle-test report. AddBtn appends every caption
        /// of the found board, and the circle-test worker replaces the contents with the selected
        /// buttons' captions. The close paths clear it, and device removal swaps in a new empty
        /// list.
        /// </summary>
        ArrayList arrFuncs = new ArrayList();
        #endregion
       
        #region 操作COM

        /// <summary>
        /// Board type with any prefix up to a full-width colon removed; PrintResult uses it as the
        /// key into dictBoards. OpenCOM sets it for each board entry, and BtnOperate refreshes it
        /// from comInstance.boardType before every result is printed.
        /// </summary>
        private string type = string.Empty;

        private Dictionary<int, Dictionary<string, string[][]>> dictBoardCmdNos = new Dictionary<int, Dictionary<string, string[][]>>()
        {
            { 1, new Dictionary<string, string[][]>() { { "查询板子型号、固件版本号和软件版本号", new string[][] { new string[] { "01-01-00-00-00" }, new string[] { "Btn_Query_Board_FirmWare_Soft_Version" }, new string[] { "" } } } } },
            { 2, new Dictionary<string, string[][]>() { { "查询初始化状态", new string[][] { new string[] { "01-09-00-00-00" }, new string[] { "Btn_Query_Init_Status" }, new string[] { "" } } } } },
            { 3, new Dictionary<string, string[][]>() { { "查询限位传感器状态", new string[][] { new string[] { "01-04-09-00-00" }, new string[] { "Btn_Query_Position_Sensor_Status" }, new string[] { "" } } } } },
            { 4, new Dictionary<string, string[][]>() { { "查询纸袋尺寸数量状态", new string[][] { new string[] { "01-0C-01-01-00" }, new string[] { "Btn_Query_PaperBag_Count_Status" }, new string[] { "" } } } } },
            { 5, new Dictionary<string, string[][]>() { { "查询出袋状态", new string[][] { new string[] { "01-0C-01-02-00" }, new string[] { "Btn_Query_OutPutBag_Status" }, new string[] { "" } } } } },
            { 6, new Dictionary<string, string[][]>() { { "查询出袋电机状态", new string[][] { new string[] { "01-0D-01-00-00" }, new string[] { "Btn_Query_Output_Bag_Motor_Status" }, new string[] { "" } } } } },
            { 7, new Dictionary<string, string[][]>() { { "出袋", new string[][] { new string[] { "02-0B-01-01-00" }, new string[] { "Btn_OutPutBag" }, new string[] { "" } } } } },
            { 8, new Dictionary<string, string[][]>() { { "停止出袋", new string[][] { new string[] { "02-0B-01-02-00" }, new string[] { "Btn_StopOutputBag" }, new string[] { "" } } } } },
            { 9, new Dictionary<string, string[][]>() { { "电控板软件复位", new string[][] { new string[] { "04-02-02-00-00" }, new string[] { "Btn_MCB_Soft_Reset" }, new string[] { "" } } } } },
            { 10, new Dictionary<string, string[][]>() { { "开导光灯", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Open_LGP_Light" }, new string[] { "" } } } } },
            { 11, new Dictionary<string, string[][]>() { { "关导光灯", new string[][] { new string[] { "02-01-01-02-00" }, new string[] { "Btn_Close_LGP_Light" }, new string[] { "" } } } } },
            { 12, new Dictionary<string, string[][]>() { { "开取报告口灯", new string[][] { new string[] { "02-01-02-01-00" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } } } },
            { 13, new Dictionary<string, string[][]>() { { "关取报告口灯", new string[][] { new string[] { "02-01-02-02-00" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } } } },
            { 14, new Dictionary<string, string[][]>() { { "开风扇", new string[][] { new string[] { "02-07-00-01-00" }, new string[] { "Btn_Open_Blower" }, new string[] { "" } } } } },
            { 15, new Dictionary<string, string[][]>() { { "关风扇", new string[][] { new string[] { "02-07-00-02-00" }, new string[] { "Btn_Close_Blower" }, new string[] { "" } } } } },
            { 16, new Dictionary<string, string[][]>() { { "升装纸仓", new string[][] { new string[] { "02-0B-01-03-00" }, new string[] { "Btn_Up_PaperStorehouse" }, new string[] { "" } } } } },
            { 17, new Dictionary<string, string[][]>() { { "降装纸仓", new string[][] { new string[] { "02-0B-01-04-00" }, new string[] { "Btn_Down_PaperStorehouse" }, new string[] { "" } } } } },
            { 18, new Dictionary<string, string[][]>() { { "查询7280墨盒状态", new string[][] { new string[] { "01-03-02-00-00" }, new string[] { "Btn_Query_7280_Ink_Status" }, new string[] { "" } } } } },
            { 19, new Dictionary<string, string[][]>() { { "查询510墨盒状态", new string[][] { new string[] { "01-03-03-00-00" }, new string[] { "Btn_Query_510_Ink_Status" }, new string[] { "" } } } } },
            { 20, new Dictionary<string, string[][]>() { { "查询7280纸盒状态", new string[][] { new string[] { "01-02-02-00-00" }, new string[] { "Btn_Query_7280_Paper_Status" }, new string[] { "" } } } } },
            { 21, new Dictionary<string, string[][]>() { { "查询7280废墨状态", new string[][] { new string[] { "01-0E-02-00-00" }, new string[] { "Btn_Query_7280_Wasted_Ink_Status" }, new string[] { "" } } } } },
            { 22, new Dictionary<string, string[][]>() { { "查询510废墨状态", new string[][] { new string[] { "01-0E-03-00-00" }, new string[] { "Btn_Query_510_Wasted_Ink_Status" }, new string[] { "" } } } } },
            { 23, new Dictionary<string, string[][]>() { { "查询出片电机状态", new string[][] { new string[] { "01-0D-01-00-00" }, new string[] { "Btn_Query_Output_Film_Motor_Status" }, new string[] { "" } } } } },
            { 24, new Dictionary<string, string[][]>() { { "查询出片通道传感器状态", new string[][] { new string[] { "01-04-02-00-00" }, new string[] { "Btn_Query_Output_Film_Sensor_Status" }, new string[] { "" } } } } },
            { 25, new Dictionary<string, string[][]>() { { "查询加热器温度", new string[][] { new string[] { "01-08-02-00-00" }, new string[] { "Btn_Query_Heater_Temp" }, new string[] { "" } } } } },
            { 26, new Dictionary<string, string[][]>() { { "开加热器", new string[][] { new string[] { "02-03-00-01-00" }, new string[] { "Btn_Open_Heater" }, new string[] { "" } } } } },
            { 27, new Dictionary<string, string[][]>() { { "关加热器", new string[][] { new string[] { "02-03-00-02-00" }, new string[] { "Btn_Close_Heater" }, new string[] { "" } } } } },
            { 28, new Dictionary<string, string[][]>() { { "开出片电机", new string[][] { new string[] { "02-0C-02-01-00" }, new string[] { "Btn_Open_Output_Film_Motor" }, new string[] { "" } } } } },
            { 29, new Dictionary<string, string[][]>() { { "关出片电机", new string[][] { new string[] { "02-0C-02-02-00" }, new string[] { "Btn_Close_Output_Film_Motor" }, new string[] { "" } } } } }
        };

        /// <summary>
        /// Command table per board type. Each caption maps to three string arrays. [0][0] is the
        /// hex command the button sends, kept in its Tag. [1][0] is the button's Name, empty for
        /// several boards. [2] holds labels for returned data items; PrintResult uses them only
        /// when the first element is non-empty, which no entry here has, so items print under their
        /// own names. SDP_2Z and SDP_2E hold identical entries, and SDP_7A_1_1 starts with
        /// SDP_7A_1_0's seven. A board type missing here gives no buttons and makes PrintResult
        /// fail.
        /// </summary>
        private Dictionary<string, Dictionary<string, string[][]>> dictBoards = new Dictionary<string, Dictionary<string, string[][]>>()
        {
            {
                "SDP_2Z", new Dictionary<string, string[][]>()
                {
                    { "查询电路板型号、固件版本号和软件版本号", new string[][] { new string[] { "01-01-00-00-00" }, new string[] { "Btn_Query_Board_FirmWare_Soft_Version" }, new string[] { "" } } },
                    { "查询初始化状态", new string[][] { new string[] { "01-09-00-00-00" }, new string[] { "Btn_Query_Init_Status" }, new string[] { "" } } },
                    { "查询限位传感器状态", new string[][] { new string[] { "01-04-09-00-00" }, new string[] { "Btn_Query_Position_Sensor_Status" }, new string[] { "" } } },
                    { "查询纸袋尺寸数量状态", new string[][] { new string[] { "01-0C-01-01-00" }, new string[] { "Btn_Query_PaperBag_Count_Status" }, new string[] { "" } } },
                    { "查询出袋状态", new string[][] { new string[] { "01-0C-01-02-00" }, new string[] { "Btn_Query_OutPutBag_Status" }, new string[] { "" } } },
                    { "查询出袋电机状态", new string[][] { new string[] { "01-0D-01-00-00" }, new string[] { "Btn_Query_Output_Bag_Motor_Status" }, new string[] { "" } } },
                    { "出袋", new string[][] { new string[] { "02-0B-01-01-00" }, new string[] { "Btn_OutPutBag" }, new string[] { "" } } },
                    { "停止出袋", new string[][] { new string[] { "02-0B-01-02-00" }, new string[] { "Btn_StopOutputBag" }, new string[] { "" } } },
                    { "电控板软件复位", new string[][] { new string[] { "04-02-02-00-00" }, new string[] { "Btn_MCB_Soft_Reset" }, new string[] { "" } } },
                    { "开导光灯", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Open_LGP_Light" }, new string[] { "" } } },
                    { "关导光灯", new string[][] { new string[] { "02-01-01-02-00" }, new string[] { "Btn_Close_LGP_Light" }, new string[] { "" } } },
                    { "开取报告口灯", new string[][] { new string[] { "02-01-02-01-00" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } },
                    { "关取报告口灯", new string[][] { new string[] { "02-01-02-02-00" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } },
                    { "开吹风风扇", new string[][] { new string[] { "02-07-00-01-00" }, new string[] { "Btn_Open_Blowing_Fan" }, new string[] { "" } } },
                    { "关吹风风扇", new string[][] { new string[] { "02-07-00-02-00" }, new string[] { "Btn_Close_Blowing_Fan" }, new string[] { "" } } },
                    { "升装纸仓", new string[][] { new string[] { "02-0B-01-03-00" }, new string[] { "Btn_Up_PaperStorehouse" }, new string[] { "" } } },
                    { "降装纸仓", new string[][] { new string[] { "02-0B-01-04-00" }, new string[] { "Btn_Down_PaperStorehouse" }, new string[] { "" } } }
                }
            },
            {
                "SDP_2E", new Dictionary<string, string[][]>()
                {
                    { "查询电路板型号、固件版本号和软件版本号", new string[][] { new string[] { "01-01-00-00-00" }, new string[] { "Btn_Query_Board_FirmWare_Soft_Version" }, new string[] { "" } } },
                    { "查询初始化状态", new string[][] { new string[] { "01-09-00-00-00" }, new string[] { "Btn_Query_Init_Status" }, new string[] { "" } } },
                    { "查询限位传感器状态", new string[][] { new string[] { "01-04-09-00-00" }, new string[] { "Btn_Query_Position_Sensor_Status" }, new string[] { "" } } },
                    { "查询纸袋尺寸数量状态", new string[][] { new string[] { "01-0C-01-01-00" }, new string[] { "Btn_Query_PaperBag_Count_Status" }, new string[] { "" } } },
                    { "查询出袋状态", new string[][] { new string[] { "01-0C-01-02-00" }, new string[] { "Btn_Query_OutPutBag_Status" }, new string[] { "" } } },
                    { "查询出袋电机状态", new string[][] { new string[] { "01-0D-01-00-00" }, new string[] { "Btn_Query_Output_Bag_Motor_Status" }, new string[] { "" } } },
                    { "出袋", new string[][] { new string[] { "02-0B-01-01-00" }, new string[] { "Btn_OutPutBag" }, new string[] { "" } } },
                    { "停止出袋", new string[][] { new string[] { "02-0B-01-02-00" }, new string[] { "Btn_StopOutputBag" }, new string[] { "" } } },
                    { "电控板软件复位", new string[][] { new string[] { "04-02-02-00-00" }, new string[] { "Btn_MCB_Soft_Reset" }, new string[] { "" } } },
                    { "开导光灯", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Open_LGP_Light" }, new string[] { "" } } },
                    { "关导光灯", new string[][] { new string[] { "02-01-01-02-00" }, new string[] { "Btn_Close_LGP_Light" }, new string[] { "" } } },
                    { "开取报告口灯", new string[][] { new string[] { "02-01-02-01-00" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } },
                    { "关取报告口灯", new string[][] { new string[] { "02-01-02-02-00" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } },
                    { "开吹风风扇", new string[][] { new string[] { "02-07-00-01-00" }, new string[] { "Btn_Open_Blowing_Fan" }, new string[] { "" } } },
                    { "关吹风风扇", new string[][] { new string[] { "02-07-00-02-00" }, new string[] { "Btn_Close_Blowing_Fan" }, new string[] { "" } } },
                    { "升装纸仓", new string[][] { new string[] { "02-0B-01-03-00" }, new string[] { "Btn_Up_PaperStorehouse" }, new string[] { "" } } },
                    { "降装纸仓", new string[][] { new string[] { "02-0B-01-04-00" }, new string[] { "Btn_Down_PaperStorehouse" }, new string[] { "" } } }
                }
            },
            {
                "366_8", new Dictionary<string, string[][]>()
                {
                    { "查询板子型号、固件版本号和软件版本号", new string[][] { new string[] { "01-01-00-00-00" }, new string[] { "Btn_Query_Board_FirmWare_Soft_Version" }, new string[] { "" } } },
                    { "查询5100墨水", new string[][] { new string[] { "01-03-06-00-00" }, new string[] { "" }, new string[] { "" } } },
                    { "刷新RFID", new string[][] { new string[] { "01-07-00-00-00" }, new string[] { "" }, new string[] { "" } } },
                    { "扣减RFID", new string[][] { new string[] { "02-02-00-01-00-14" }, new string[] { "" }, new string[] { "" } } },
                    { "销毁RFID", new string[][] { new string[] { "02-02-00-02-00" }, new string[] { "" }, new string[] { "" } } },
                    { "废墨检测", new string[][] { new string[] { "01-03-05-00-00" }, new string[] { "" }, new string[] { "" } } },
                    { "开加热器", new string[][] { new string[] { "02-03-00-01-00" }, new string[] { "" }, new string[] { "" } } },
                    { "关加热器", new string[][] { new string[] { "02-03-00-02-00" }, new string[] { "" }, new string[] { "" } } }
                }
            },
            {
                "451_cut_screen", new Dictionary<string, string[][]>()
                {
                    { "查询板子型号、固件版本号和软件版本号", new string[][] { new string[] { "01-01-00-00-00" }, new string[] { "Btn_Version_Click" }, new string[] { "" } } },
                    { "查询5100墨水", new string[][] { new string[] { "01-03-06-00-00" }, new string[] { "" }, new string[] { "" } } },
                    { "刷新RFID", new string[][] { new string[] { "01-07-00-00-00" }, new string[] { "" }, new string[] { "" } } },
                    { "扣减RFID", new string[][] { new string[] { "02-02-00-01-00-14" }, new string[] { "" }, new string[] { "" } } },
                    { "销毁RFID", new string[][] { new string[] { "02-02-00-02-00" }, new string[] { "" }, new string[] { "" } } },
                    { "废墨检测", new string[][] { new string[] { "01-03-05-00-00" }, new string[] { "" }, new string[] { "" } } },
                    { "开加热器", new string[][] { new string[] { "02-03-00-01-00" }, new string[] { "" }, new string[] { "" } } },
                    { "关加热器", new string[][] { new string[] { "02-03-00-02-00" }, new string[] { "" }, new string[] { "" } } }
                }
            },
            {
                "5100_cut_screen", new Dictionary<string, string[][]>()
                {
                    { "查询板子型号、固件版本号和软件版本号", new string[][] { new string[] { "01-01-00-00-00" }, new string[] { "Btn_Version_Click" }, new string[] { "" } } },
                    { "查询5100墨水", new string[][] { new string[] { "01-03-06-00-00" }, new string[] { "" }, new string[] { "" } } },
                    { "刷新RFID", new string[][] { new string[] { "01-07-00-00-00" }, new string[] { "" }, new string[] { "" } } },
                    { "扣减RFID", new string[][] { new string[] { "02-02-00-01-00-14" }, new string[] { "" }, new string[] { "" } } },
                    { "销毁RFID", new string[][] { new string[] { "02-02-00-02-00" }, new string[] { "" }, new string[] { "" } } },
                    { "废墨检测", new string[][] { new string[] { "01-03-05-00-00" }, new string[] { "" }, new string[] { "" } } },
                    { "开加热器", new string[][] { new string[] { "02-03-00-01-00" }, new string[] { "" }, new string[] { "" } } },
                    { "关加热器", new string[][] { new string[] { "02-03-00-02-00" }, new string[] { "" }, new string[] { "" } } }
                }
            },
            {
                "SDP_2A", new Dictionary<string, string[][]>()
                {
                    { "查询电路板型号、固件版本号和软件版本号", new string[][] { new string[] { "01-01-00-00-00" }, new string[] { "Btn_Query_Board_FirmWare_Soft_Version" }, new string[] { "" } } },
                    { "电控板软件复位", new string[][] { new string[] { "04-02-02-00-00" }, new string[] { "Btn_MCB_Soft_Reset" }, new string[] { "" } } },
                    { "查询初始化状态", new string[][] { new string[] { "01-09-00-00-00" }, new string[] { "Btn_Query_Init_Status" }, new string[] { "" } } },
                    { "查询7280墨盒状态", new string[][] { new string[] { "01-03-02-00-00" }, new string[] { "Btn_Query_7280_Ink_Status" }, new string[] { "" } } },
                    { "查询510墨盒状态", new string[][] { new string[] { "01-03-03-00-00" }, new string[] { "Btn_Query_510_Ink_Status" }, new string[] { "" } } },
                    { "查询7280纸盒状态", new string[][] { new string[] { "01-02-02-00-00" }, new string[] { "Btn_Query_7280_Paper_Status" }, new string[] { "" } } },
                    { "查询7280废墨状态", new string[][] { new string[] { "01-0E-02-00-00" }, new string[] { "Btn_Query_7280_Wasted_Ink_Status" }, new string[] { "" } } },
                    { "查询510废墨状态", new string[][] { new string[] { "01-0E-03-00-00" }, new string[] { "Btn_Query_510_Wasted_Ink_Status" }, new string[] { "" } } },
                    { "查询出片状态", new string[][] { new string[] { "01-0F-00-00-00" }, new string[] { "Btn_Query_Output_Film_Status" }, new string[] { "" } } },
                    { "查询出片通道传感器状态", new string[][] { new string[] { "01-04-02-00-00" }, new string[] { "Btn_Query_Output_Film_Sensor_Status" }, new string[] { "" } } },
                    { "查询加热器温度", new string[][] { new string[] { "01-08-02-00-00" }, new string[] { "Btn_Query_Heater_Temp" }, new string[] { "" } } },
                    { "开加热器", new string[][] { new string[] { "02-03-00-01-00" }, new string[] { "Btn_Open_Heater" }, new string[] { "" } } },
                    { "关加热器", new string[][] { new string[] { "02-03-00-02-00" }, new string[] { "Btn_Close_Heater" }, new string[] { "" } } },
                    { "查询加热器状态", new string[][] { new string[] { "01-0B-00-00-00" }, new string[] { "Btn_Query_Heater_Status" }, new string[] { "" } } },
                    { "开加热风扇", new string[][] { new string[] { "02-07-00-01-00" }, new string[] { "Btn_Open_Heat_Fan" }, new string[] { "" } } },
                    { "关加热风扇", new string[][] { new string[] { "02-07-00-02-00" }, new string[] { "Btn_Close_Heat_Fan" }, new string[] { "" } } },
                    { "开导光灯", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Open_LGP_Light" }, new string[] { "" } } },
                    { "关导光灯", new string[][] { new string[] { "02-01-01-02-00" }, new string[] { "Btn_Close_LGP_Light" }, new string[] { "" } } },
                    { "开取报告口灯", new string[][] { new string[] { "02-01-02-01-00" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } },
                    { "关取报告口灯", new string[][] { new string[] { "02-01-02-02-00" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } },
                    { "正转出片电机", new string[][] { new string[] { "02-0C-02-01-00" }, new string[] { "Btn_Corotation_Output_Film_Motor" }, new string[] { "" } } },
                    { "停止出片电机", new string[][] { new string[] { "02-0C-02-02-00" }, new string[] { "Btn_Stop_Output_Film_Motor" }, new string[] { "" } } },
                    { "正转离合电机", new string[][] { new string[] { "02-0C-03-01-00" }, new string[] { "Btn_Corotation_Clutch_Motor" }, new string[] { "" } } },
                    { "停止离合电机", new string[][] { new string[] { "02-0C-03-02-00" }, new string[] { "Btn_Stop_Clutch_Motor" }, new string[] { "" } } },
                    { "心跳检测", new string[][] { new string[] { "06-00-00-01-00" }, new string[] { "Btn_Check_Heartbeat" }, new string[] { "" } } },
                    { "开蜂鸣器", new string[][] { new string[] { "02-0D-00-01-00" }, new string[] { "Btn_Open_Alarm" }, new string[] { "" } } },
                    { "关蜂鸣器", new string[][] { new string[] { "02-0D-00-02-00" }, new string[] { "Btn_Close_Alarm" }, new string[] { "" } } },
                    { "屏蔽7280墨盒功能", new string[][] { new string[] { "05-01-02-01-00" }, new string[] { "Btn_Disable_7280_Ink_Func" }, new string[] { "" } } },
                    { "启用7280墨盒功能", new string[][] { new string[] { "05-01-02-02-00" }, new string[] { "Btn_Enable_7280_Ink_Func" }, new string[] { "" } } },
                    { "屏蔽510墨盒功能", new string[][] { new string[] { "05-01-03-01-00" }, new string[] { "Btn_Disable_510_Ink_Func" }, new string[] { "" } } },
                    { "启用510墨盒功能", new string[][] { new string[] { "05-01-03-02-00" }, new string[] { "Btn_Enable_510_Ink_Func" }, new string[] { "" } } },
                    { "屏蔽废墨功能", new string[][] { new string[] { "05-01-05-01-00" }, new string[] { "Btn_Disable_Wasted_Ink_Func" }, new string[] { "" } } },
                    { "启用废墨功能", new string[][] { new string[] { "05-01-05-02-00" }, new string[] { "Btn_Enable_Wasted_Ink_Func" }, new string[] { "" } } }
                }
            },
            {
                "Beijing_Obrorio_BothSideLedCtl", new Dictionary<string, string[][]>()
                {
                    { "开所有灯", new string[][] { new string[] { "02-01-00-01-00" }, new string[] { "Btn_Version_Click" }, new string[] { "" } } },
                    { "关所有灯", new string[][] { new string[] { "02-01-00-02-00" }, new string[] { "" }, new string[] { "" } } },
                    { "开凭条口灯", new string[][] { new string[] { "02-01-07-01-00" }, new string[] { "" }, new string[] { "" } } },
                    { "关凭条口灯", new string[][] { new string[] { "02-01-07-02-00" }, new string[] { "" }, new string[] { "" } } },
                    { "开社保卡灯", new string[][] { new string[] { "02-01-04-01-00" }, new string[] { "" }, new string[] { "" } } },
                    { "关社保卡灯", new string[][] { new string[] { "02-01-04-02-00" }, new string[] { "" }, new string[] { "" } } },
                    { "开就诊卡灯", new string[][] { new string[] { "02-01-05-01-00" }, new string[] { "" }, new string[] { "" } } },
                    { "关就诊卡灯", new string[][] { new string[] { "02-01-05-02-00" }, new string[] { "" }, new string[] { "" } } },
                    { "开银联卡灯", new string[][] { new string[] { "02-01-06-01-00" }, new string[] { "" }, new string[] { "" } } },
                    { "关银联卡灯", new string[][] { new string[] { "02-01-06-02-00" }, new string[] { "" }, new string[] { "" } } }
                }
            },
            {
                "SDP_3C", new Dictionary<string, string[][]>()
                {
                    { "电控板软件复位", new string[][] { new string[] { "04-02-02-00-00" }, new string[] { "Btn_MCB_Soft_Reset" }, new string[] { "" } } },
                    { "装订机硬件初始化", new string[][] { new string[] { "00-01-03-00-00" }, new string[] { "Btn_Binder_Hw_Init" }, new string[] { "" } } },
                    { "查询451纸盒状态", new string[][] { new string[] { "01-02-01-00-00" }, new string[] { "Btn_Query_451_Paper_Status" }, new string[] { "" } } },
                    { "查询451墨盒状态", new string[][] { new string[] { "01-03-01-00-00" }, new string[] { "Btn_Query_451_Ink_Status" }, new string[] { "" } } },
                    { "查询限位传感器状态", new string[][] { new string[] { "01-04-09-00-00" }, new string[] { "Btn_Query_Postion_Sensor_Status" }, new string[] { "" } } },
                    { "查询装订机系统状态", new string[][] { new string[] { "01-05-03-00-00" }, new string[] { "Btn_Query_Binder_System_Status" }, new string[] { "" } } },
                    { "装订", new string[][] { new string[] { "02-08-00-01-00" }, new string[] { "Btn_Binder" }, new string[] { "" } } },
                    { "开取报告口灯", new string[][] { new string[] { "02-01-02-01-00" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } },
                    { "关取报告口灯", new string[][] { new string[] { "02-01-02-02-00" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } },
                    { "开导光灯", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Open_LGP_Light" }, new string[] { "" } } },
                    { "关导光灯", new string[][] { new string[] { "02-01-01-02-00" }, new string[] { "Btn_Close_LGP_Light" }, new string[] { "" } } },
                    { "开身份证灯", new string[][] { new string[] { "02-01-08-01-00" }, new string[] { "Btn_Open_IDCard_Light" }, new string[] { "" } } },
                    { "关身份证灯", new string[][] { new string[] { "02-01-08-02-00" }, new string[] { "Btn_Close_IDCard_Light" }, new string[] { "" } } },
                    { "查询装订机钉数量状态", new string[][] { new string[] { "01-05-02-00-00" }, new string[] { "Btn_Query_Binder_Nail_Count_Status" }, new string[] { "" } } },
                    { "开拍打风扇", new string[][] { new string[] { "02-07-03-01-00" }, new string[] { "Btn_Open_Beat_Blower" }, new string[] { "" } } },
                    { "关拍打风扇", new string[][] { new string[] { "02-07-03-02-00" }, new string[] { "Btn_Close_Beat_Blower" }, new string[] { "" } } },
                    { "开装订机手动模式", new string[][] { new string[] { "02-08-00-02-00" }, new string[] { "Btn_Open_ManualMode" }, new string[] { "" } } },
                    { "关装订机手动模式", new string[][] { new string[] { "02-08-00-03-00" }, new string[] { "Btn_Close_ManualMode" }, new string[] { "" } } },
                    { "查询装订机模式", new string[][] { new string[] { "01-05-01-00-00" }, new string[] { "Btn_Query_Binder_ManualMode" }, new string[] { "" } } }
                }
            },
            {
                "SDP_7D", new Dictionary<string, string[][]>()
                {
                    { "电控板软件复位", new string[][] { new string[] { "04-02-02-00-00" }, new string[] { "Btn_MCB_Soft_Reset" }, new string[] { "" } } },
                    { "查询451纸盒状态", new string[][] { new string[] { "01-02-01-00-00" }, new string[] { "Btn_Query_451_Paper_Status" }, new string[] { "" } } },
                    { "查询451墨盒状态", new string[][] { new string[] { "01-03-01-00-00" }, new string[] { "Btn_Query_451_Ink_Status" }, new string[] { "" } } },
                    { "开取报告口灯", new string[][] { new string[] { "02-01-02-01-00" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } },
                    { "关取报告口灯", new string[][] { new string[] { "02-01-02-02-00" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } },
                    { "开导光灯", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Open_LGP_Light" }, new string[] { "" } } },
                    { "关导光灯", new string[][] { new string[] { "02-01-01-02-00" }, new string[] { "Btn_Close_LGP_Light" }, new string[] { "" } } },
                    { "开身份证灯", new string[][] { new string[] { "02-01-08-01-00" }, new string[] { "Btn_Open_IDCard_Light" }, new string[] { "" } } },
                    { "关身份证灯", new string[][] { new string[] { "02-01-08-02-00" }, new string[] { "Btn_Close_IDCard_Light" }, new string[] { "" } } },
                    { "开凭条口灯", new string[][] { new string[] { "02-01-07-01-00" }, new string[] { "Btn_Open_Receipt_Export_Light" }, new string[] { "" } } },
                    { "关凭条口灯", new string[][] { new string[] { "02-01-07-02-00" }, new string[] { "Btn_Close_Receipt_Export_Light" }, new string[] { "" } } },
                    { "开社保卡灯", new string[][] { new string[] { "02-01-04-01-00" }, new string[] { "Btn_Open_Social_Security_Card_Light" }, new string[] { "" } } },
                    { "关社保卡灯", new string[][] { new string[] { "02-01-04-02-00" }, new string[] { "Btn_Close_Social_Security_Card_Light" }, new string[] { "" } } },
                    { "开就诊卡灯", new string[][] { new string[] { "02-01-05-01-00" }, new string[] { "Btn_Open_PatientID_Card_Light" }, new string[] { "" } } },
                    { "关就诊卡灯", new string[][] { new string[] { "02-01-05-02-00" }, new string[] { "Btn_Close_PatientID_Card_Light" }, new string[] { "" } } },
                    { "开银联卡灯", new string[][] { new string[] { "02-01-06-01-00" }, new string[] { "Btn_Open_UnionPay_Card_Light" }, new string[] { "" } } },
                    { "关银联卡灯", new string[][] { new string[] { "02-01-06-02-00" }, new string[] { "Btn_Close_UnionPay_Card_Light" }, new string[] { "" } } },
                    { "开证卡打印机灯", new string[][] { new string[] { "02-01-03-01-00" }, new string[] { "Btn_Open_Licence_Card_Printer_Light" }, new string[] { "" } } },
                    { "关证卡打印机灯", new string[][] { new string[] { "02-01-03-02-00" }, new string[] { "Btn_Close_Licence_Card_Printer_Light" }, new string[] { "" } } },
                    { "开入钞口照明灯", new string[][] { new string[] { "02-01-0B-01-00" }, new string[] { "Btn_Open_Money_Entry_Camera_Light" }, new string[] { "" } } },
                    { "关入钞口照明灯", new string[][] { new string[] { "02-01-0B-02-00" }, new string[] { "Btn_Close_Money_Entry_Camera_Light" }, new string[] { "" } } },
                    { "开取报告口照明灯", new string[][] { new string[] { "02-01-0C-01-00" }, new string[] { "Btn_Open_Paper_Export_Lighting_Light" }, new string[] { "" } } },
                    { "关取报告口照明灯", new string[][] { new string[] { "02-01-0C-02-00" }, new string[] { "Btn_Close_Paper_Export_Lighting_Light" }, new string[] { "" } } },
                    { "查询震动报警器状态", new string[][] { new string[] { "01-04-04-00-00" }, new string[] { "Btn_Query_Shake_Alarm_Status" }, new string[] { "" } } },
                    { "查询入钞口灯状态", new string[][] { new string[] { "01-06-09-00-00" }, new string[] { "Btn_Query_Money_Entry_Light_Status" }, new string[] { "" } } },
                    { "开震动报警器", new string[][] { new string[] { "02-05-00-01-00" }, new string[] { "Btn_Open_Shake_Alarm" }, new string[] { "" } } },
                    { "关震动报警器", new string[][] { new string[] { "02-05-00-02-00" }, new string[] { "Btn_Close_Shake_Alarm" }, new string[] { "" } } },
                    { "开告警灯", new string[][] { new string[] { "02-01-0F-01-00" }, new string[] { "Btn_Open_Alarm_Light" }, new string[] { "" } } },
                    { "关告警灯", new string[][] { new string[] { "02-01-0F-02-00" }, new string[] { "Btn_Close_Alarm_Light" }, new string[] { "" } } },
                    { "间隔250ms闪烁", new string[][] { new string[] { "02-01-00-03-00-01" }, new string[] { "Btn_Set_Lighting_Mode_250ms" }, new string[] { "" } } },
                    { "间隔400ms闪烁", new string[][] { new string[] { "02-01-00-03-00-02" }, new string[] { "Btn_Set_Lighting_Mode_400ms" }, new string[] { "" } } },
                    { "间隔1000ms闪烁", new string[][] { new string[] { "02-01-00-03-00-03" }, new string[] { "Btn_Set_Lighting_Mode_1000ms" }, new string[] { "" } } },
                    { "间隔1500ms闪烁", new string[][] { new string[] { "02-01-00-03-00-04" }, new string[] { "Btn_Set_Lighting_Mode_1500ms" }, new string[] { "" } } },
                    { "灯常亮", new string[][] { new string[] { "02-01-00-03-00-FF" }, new string[] { "Btn_Set_Lighting_Mode_Forever" }, new string[] { "" } } }
                }
            },
            {
                "SDP_7N", new Dictionary<string, string[][]>()
                {
                    { "电控板软件复位", new string[][] { new string[] { "04-02-02-00-00" }, new string[] { "Btn_MCB_Soft_Reset" }, new string[] { "" } } },
                    { "查询451纸盒状态", new string[][] { new string[] { "01-02-01-00-00" }, new string[] { "Btn_Query_451_Paper_Status" }, new string[] { "" } } },
                    { "查询451墨盒状态", new string[][] { new string[] { "01-03-01-00-00" }, new string[] { "Btn_Query_451_Ink_Status" }, new string[] { "" } } },
                    { "开发票口灯", new string[][] { new string[] { "02-01-10-01-00" }, new string[] { "Btn_Open_Invoice_Export_Light" }, new string[] { "" } } },
                    { "关发票口灯", new string[][] { new string[] { "02-01-10-02-00" }, new string[] { "Btn_Close_Invoice_Export_Light" }, new string[] { "" } } },
                    { "开取报告口灯", new string[][] { new string[] { "02-01-02-01-00" }, new string[] { "Btn_Open_Paper_Export_Light" }, new string[] { "" } } },
                    { "关取报告口灯", new string[][] { new string[] { "02-01-02-02-00" }, new string[] { "Btn_Close_Paper_Export_Light" }, new string[] { "" } } },
                    { "开导光灯", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Open_LGP_Light" }, new string[] { "" } } },
                    { "关导光灯", new string[][] { new string[] { "02-01-01-02-00" }, new string[] { "Btn_Close_LGP_Light" }, new string[] { "" } } },
                    { "开身份证灯", new string[][] { new string[] { "02-01-08-01-00" }, new string[] { "Btn_Open_IDCard_Light" }, new string[] { "" } } },
                    { "关身份证灯", new string[][] { new string[] { "02-01-08-02-00" }, new string[] { "Btn_Close_IDCard_Light" }, new string[] { "" } } },
                    { "开凭条口灯", new string[][] { new string[] { "02-01-07-01-00" }, new string[] { "Btn_Open_Receipt_Export_Light" }, new string[] { "" } } },
                    { "关凭条口灯", new string[][] { new string[] { "02-01-07-02-00" }, new string[] { "Btn_Close_Receipt_Export_Light" }, new string[] { "" } } },
                    { "开证卡打印机灯", new string[][] { new string[] { "02-01-03-01-01" }, new string[] { "Btn_Open_Licence_Card_Printer_Light" }, new string[] { "" } } },
                    { "关证卡打印机灯", new string[][] { new string[] { "02-01-03-02-01" }, new string[] { "Btn_Close_Licence_Card_Printer_Light" }, new string[] { "" } } },
                    { "开证卡打印机灯1", new string[][] { new string[] { "02-01-03-01-02" }, new string[] { "Btn_Open_Licence_Card_Printer_Light_1" }, new string[] { "" } } },
                    { "关证卡打印机灯1", new string[][] { new string[] { "02-01-03-02-02" }, new string[] { "Btn_Close_Licence_Card_Printer_Light_1" }, new string[] { "" } } },
                    { "开证卡打印机灯2", new string[][] { new string[] { "02-01-03-01-03" }, new string[] { "Btn_Open_Licence_Card_Printer_Light_2" }, new string[] { "" } } },
                    { "关证卡打印机灯2", new string[][] { new string[] { "02-01-03-02-03" }, new string[] { "Btn_Close_Licence_Card_Printer_Light_2" }, new string[] { "" } } },
                    { "开入钞口灯", new string[][] { new string[] { "02-01-09-01-00" }, new string[] { "Btn_Open_Money_Entry_Light" }, new string[] { "" } } },
                    { "关入钞口灯", new string[][] { new string[] { "02-01-09-02-00" }, new string[] { "Btn_Close_Money_Entry_Light" }, new string[] { "" } } },
                    { "开入钞口照明灯", new string[][] { new string[] { "02-01-0B-01-00" }, new string[] { "Btn_Open_Money_Entry_Camera_Lighting_Light" }, new string[] { "" } } },
                    { "关入钞口照明灯", new string[][] { new string[] { "02-01-0B-02-00" }, new string[] { "Btn_Close_Money_Entry_Camera_Lighting_Light" }, new string[] { "" } } },
                    { "查询震动报警器状态", new string[][] { new string[] { "01-04-04-00-00" }, new string[] { "Btn_Query_Shake_Alarm_Status" }, new string[] { "" } } },
                    { "查询入钞口照明灯状态", new string[][] { new string[] { "01-06-0B-00-00" }, new string[] { "Btn_Query_Money_Entry_Lighting_Light_Status" }, new string[] { "" } } },
                    { "开震动报警器", new string[][] { new string[] { "02-05-00-01-00" }, new string[] { "Btn_Open_Shake_Alarm" }, new string[] { "" } } },
                    { "关震动报警器", new string[][] { new string[] { "02-05-00-02-00" }, new string[] { "Btn_Close_Shake_Alarm" }, new string[] { "" } } },
                    { "查询左上门状态", new string[][] { new string[] { "01-04-06-00-01" }, new string[] { "Btn_Query_Left_Up_Door_Status" }, new string[] { "" } } },
                    { "查询左下门状态", new string[][] { new string[] { "01-04-06-00-02" }, new string[] { "Btn_Query_Left_Down_Door_Status" }, new string[] { "" } } },
                    { "查询右门状态", new string[][] { new string[] { "01-04-06-00-03" }, new string[] { "Btn_Query_Right_Door_Status" }, new string[] { "" } } }
                }
            },
            {
                "SDP_7A_1_0", new Dictionary<string, string[][]>()
                {
                    { "电控板软件复位", new string[][] { new string[] { "04-02-02-00-00" }, new string[] { "Btn_MCB_Soft_Reset" }, new string[] { "" } } },
                    { "查询7280纸张状态", new string[][] { new string[] { "01-02-02-00-00" }, new string[] { "Btn_Query_7280_Paper_Status" }, new string[] { "" } } },
                    { "开取报告口灯", new string[][] { new string[] { "02-01-02-01-01" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } },
                    { "关取报告口灯", new string[][] { new string[] { "02-01-02-02-01" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } },
                    { "开取报告口灯2", new string[][] { new string[] { "02-01-02-01-02" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } },
                    { "关取报告口灯2", new string[][] { new string[] { "02-01-02-02-02" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } },
                    { "查询红外传感器状态", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Query_Infrared_Sensor_Status" }, new string[] { "" } } }
                }
            },
            {
                "SDP_7A_1_1", new Dictionary<string, string[][]>()
                {
                    { "电控板软件复位", new string[][] { new string[] { "04-02-02-00-00" }, new string[] { "Btn_MCB_Soft_Reset" }, new string[] { "" } } },
                    { "查询7280纸张状态", new string[][] { new string[] { "01-02-02-00-00" }, new string[] { "Btn_Query_7280_Paper_Status" }, new string[] { "" } } },
                    { "开取报告口灯", new string[][] { new string[] { "02-01-02-01-01" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } },
                    { "关取报告口灯", new string[][] { new string[] { "02-01-02-02-01" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } },
                    { "开取报告口灯2", new string[][] { new string[] { "02-01-02-01-02" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } },
                    { "关取报告口灯2", new string[][] { new string[] { "02-01-02-02-02" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } },
                    { "查询红外传感器状态", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Query_Infrared_Sensor_Status" }, new string[] { "" } } },
                    { "开发卡机灯", new string[][] { new string[] { "02-01-0D-01-00" }, new string[] { "Btn_Open_Card_Sender_Light" }, new string[] { "" } } },
                    { "关发卡机灯", new string[][] { new string[] { "02-01-0D-02-00" }, new string[] { "Btn_Close_Card_Sender_Light" }, new string[] { "" } } },
                    { "开导光灯", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Open_LGP_Light" }, new string[] { "" } } },
                    { "关导光灯", new string[][] { new string[] { "02-01-01-02-00" }, new string[] { "Btn_Close_LGP_Light" }, new string[] { "" } } },
                    { "开身份证灯", new string[][] { new string[] { "02-01-08-01-00" }, new string[] { "Btn_Open_IDCard_Light" }, new string[] { "" } } },
                    { "关身份证灯", new string[][] { new string[] { "02-01-08-02-00" }, new string[] { "Btn_Close_IDCard_Light" }, new string[] { "" } } },
                    { "开凭条口灯", new string[][] { new string[] { "02-01-07-01-00" }, new string[] { "Btn_Open_Receipt_Export_Light" }, new string[] { "" } } },
                    { "关凭条口灯", new string[][] { new string[] { "02-01-07-02-00" }, new string[] { "Btn_Close_Receipt_Export_Light" }, new string[] { "" } } },
                    { "开社保卡灯", new string[][] { new string[] { "02-01-04-01-00" }, new string[] { "Btn_Open_Social_Security_Card_Light" }, new string[] { "" } } },
                    { "关社保卡灯", new string[][] { new string[] { "02-01-04-02-00" }, new string[] { "Btn_Close_Social_Security_Card_Light" }, new string[] { "" } } },
                    { "开就诊卡灯", new string[][] { new string[] { "02-01-05-01-00" }, new string[] { "Btn_Open_PatientID_Card_Light" }, new string[] { "" } } },
                    { "关就诊卡灯", new string[][] { new string[] { "02-01-05-02-00" }, new string[] { "Btn_Close_PatientID_Card_Light" }, new string[] { "" } } },
                    { "开银联卡灯", new string[][] { new string[] { "02-01-06-01-00" }, new string[] { "Btn_Open_UnionPay_Card_Light" }, new string[] { "" } } },
                    { "关银联卡灯", new string[][] { new string[] { "02-01-06-02-00" }, new string[] { "Btn_Close_UnionPay_Card_Light" }, new string[] { "" } } },
                    { "开密码键盘照明灯", new string[][] { new string[] { "02-01-0E-01-00" }, new string[] { "Btn_Open_Pwd_Keyboard_Lighting_Light" }, new string[] { "" } } },
                    { "关密码键盘照明灯", new string[][] { new string[] { "02-01-0E-02-00" }, new string[] { "Btn_Close_Pwd_Keyboard_Lighting_Light" }, new string[] { "" } } },
                    { "开入钞口照明灯", new string[][] { new string[] { "02-01-0B-01-00" }, new string[] { "Btn_Open_Money_Entry_Camera_Light" }, new string[] { "" } } },
                    { "关入钞口照明灯", new string[][] { new string[] { "02-01-0B-02-00" }, new string[] { "Btn_Close_Money_Entry_Camera_Light" }, new string[] { "" } } },
                    { "开取报告口照明灯", new string[][] { new string[] { "02-01-0C-01-00" }, new string[] { "Btn_Open_Paper_Export_Lighting_Light" }, new string[] { "" } } },
                    { "关取报告口照明灯", new string[][] { new string[] { "02-01-0C-02-00" }, new string[] { "Btn_Close_Paper_Export_Lighting_Light" }, new string[] { "" } } },
                    { "查询震动报警器状态", new string[][] { new string[] { "01-04-04-00-00" }, new string[] { "Btn_Query_Shake_Alarm_Status" }, new string[] { "" } } },
                    { "查询废墨状态", new string[][] { new string[] { "01-06-09-00-00" }, new string[] { "Btn_Query_Wasted_Ink_Status" }, new string[] { "" } } },
                    { "开震动报警器", new string[][] { new string[] { "02-05-00-01-00" }, new string[] { "Btn_Open_Shake_Alarm" }, new string[] { "" } } },
                    { "关震动报警器", new string[][] { new string[] { "02-05-00-02-00" }, new string[] { "Btn_Close_Shake_Alarm" }, new string[] { "" } } },
                    { "开入钞口灯", new string[][] { new string[] { "02-01-09-01-00" }, new string[] { "Btn_Open_Money_Entry_Light" }, new string[] { "" } } },
                    { "关入钞口灯", new string[][] { new string[] { "02-01-09-02-00" }, new string[] { "Btn_Close_Money_Entry_Light" }, new string[] { "" } } }
                }
            },
            {
                "VelneRelRFID", new Dictionary<string, string[][]>()
                {
                    { "刷新RFID", new string[][] { new string[] { "01-07-00-00-00" }, new string[] { "Btn_Reflesh_RFID" }, new string[] { "" } } },
                    { "扣减RFID", new string[][] { new string[] { "02-02-00-01-00-DE-A8" }, new string[] { "Btn_Deducted_RFID" }, new string[] { "" } } },
                    { "销毁RFID", new string[][] { new string[] { "02-02-00-02-00" }, new string[] { "Btn_Destroy_RFID" }, new string[] { "" } } }
                }
            },
            {
                "SDP_7W", new Dictionary<string, string[][]>()
                {
                    { "电控板软件复位", new string[][] { new string[] { "04-02-02-00-00" }, new string[] { "Btn_MCB_Soft_Reset" }, new string[] { "" } } },
                    { "装订机硬件初始化", new string[][] { new string[] { "00-01-03-00-00" }, new string[] { "Btn_Binder_Hw_Init" }, new string[] { "" } } },
                    { "查询451纸盒状态", new string[][] { new string[] { "01-02-01-00-00" }, new string[] { "Btn_Query_451_Paper_Status" }, new string[] { "" } } },
                    { "查询限位传感器状态", new string[][] { new string[] { "01-04-09-00-00" }, new string[] { "Btn_Query_Postion_Sensor_Status" }, new string[] { "" } } },
                    { "查询装订机系统状态", new string[][] { new string[] { "01-05-03-00-00" }, new string[] { "Btn_Query_Binder_System_Status" }, new string[] { "" } } },
                    { "装订", new string[][] { new string[] { "02-08-00-01-00" }, new string[] { "Btn_Binder" }, new string[] { "" } } },
                    { "开取报告口灯", new string[][] { new string[] { "02-01-02-01-00" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } },
                    { "关取报告口灯", new string[][] { new string[] { "02-01-02-02-00" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } },
                    { "开导光灯", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Open_LGP_Light" }, new string[] { "" } } },
                    { "关导光灯", new string[][] { new string[] { "02-01-01-02-00" }, new string[] { "Btn_Close_LGP_Light" }, new string[] { "" } } },
                    { "开身份证灯", new string[][] { new string[] { "02-01-08-01-00" }, new string[] { "Btn_Open_IDCard_Light" }, new string[] { "" } } },
                    { "关身份证灯", new string[][] { new string[] { "02-01-08-02-00" }, new string[] { "Btn_Close_IDCard_Light" }, new string[] { "" } } },
                    { "查看装订机钉数量状态", new string[][] { new string[] { "01-05-02-00-00" }, new string[] { "Btn_Query_Binder_Nail_Count_Status" }, new string[] { "" } } },
                    { "开装订机手动模式", new string[][] { new string[] { "02-08-00-02-00" }, new string[] { "Btn_Open_ManualMode" }, new string[] { "" } } },
                    { "关装订机手动模式", new string[][] { new string[] { "02-08-00-03-00" }, new string[] { "Btn_Close_ManualMode" }, new string[] { "" } } },
                    { "查询装订机模式", new string[][] { new string[] { "01-05-01-00-00" }, new string[] { "Btn_Query_Binder_ManualMode" }, new string[] { "" } } }
                }
            },
            {
                "SDP_3A", new Dictionary<string, string[][]>()
                {
                    { "电控板软件复位", new string[][] { new string[] { "04-02-02-00-00" }, new string[] { "Btn_MCB_Soft_Reset" }, new string[] { "" } } },
                    { "装订机硬件初始化", new string[][] { new string[] { "00-01-03-00-00" }, new string[] { "Btn_Binder_Hw_Init" }, new string[] { "" } } },
                    { "查询451纸张状态", new string[][] { new string[] { "01-02-01-00-00" }, new string[] { "Btn_Query_451_Paper_Status" }, new string[] { "" } } },
                    { "查询451墨水状态", new string[][] { new string[] { "01-03-01-00-00" }, new string[] { "Btn_Query_451_Ink_Status" }, new string[] { "" } } },
                    { "查询限位传感器状态", new string[][] { new string[] { "01-04-09-00-00" }, new string[] { "Btn_Query_Postion_Sensor_Status" }, new string[] { "" } } },
                    { "查询装订机系统状态", new string[][] { new string[] { "01-05-03-00-00" }, new string[] { "Btn_Query_Binder_System_Status" }, new string[] { "" } } },
                    { "装订", new string[][] { new string[] { "02-08-00-01-00" }, new string[] { "Btn_Binder" }, new string[] { "" } } },
                    { "开取报告口灯", new string[][] { new string[] { "02-01-02-01-00" }, new string[] { "Btn_Open_PaperExport_Light" }, new string[] { "" } } },
                    { "关取报告口灯", new string[][] { new string[] { "02-01-02-02-00" }, new string[] { "Btn_Close_PaperExport_Light" }, new string[] { "" } } },
                    { "开导光灯", new string[][] { new string[] { "02-01-01-01-00" }, new string[] { "Btn_Open_LGP_Light" }, new string[] { "" } } },
                    { "关导光灯", new string[][] { new string[] { "02-01-01-02-00" }, new string[] { "Btn_Close_LGP_Light" }, new string[] { "" } } },
                    { "开身份证灯", new string[][] { new string[] { "02-01-08-01-00" }, new string[] { "Btn_Open_IDCard_Light" }, new string[] { "" } } },
                    { "关身份证灯", new string[][] { new string[] { "02-01-08-02-00" }, new string[] { "Btn_Close_IDCard_Light" }, new string[] { "" } } },
                    { "查看装订机钉数量状态", new string[][] { new string[] { "01-05-02-00-00" }, new string[] { "Btn_Query_Binder_Nail_Count_Status" }, new string[] { "" } } },
                    { "开风扇", new string[][] { new string[] { "02-07-00-01-00" }, new string[] { "Btn_Open_Blower" }, new string[] { "" } } },
                    { "关风扇", new string[][] { new string[] { "02-07-00-02-00" }, new string[] { "Btn_Close_Blower" }, new string[] { "" } } },
                    { "开装订机手动模式", new string[][] { new string[] { "02-08-00-02-00" }, new string[] { "Btn_Open_ManualMode" }, new string[] { "" } } },
                    { "关装订机手动模式", new string[][] { new string[] { "02-08-00-03-00" }, new string[] { "Btn_Close_ManualMode" }, new string[] { "" } } },
                    { "查询装订机模式", new string[][] { new string[] { "01-05-01-00-00" }, new string[] { "Btn_Query_Binder_ManualMode" }, new string[] { "" } } }
                }
            }
        };

        public NewInterface()
        {
            // InitializeComponent must run first, because the handlers wired below refer to the
            // named controls it creates.
            InitializeComponent();
            this.Closing += new EventHandler<CancelEventArgs>(NewInterface_Closing);
            // The caption shows the search message until OpenCOM's call to AfterInitProcess, or
            // its catch block, replaces it.
            this.Caption = "自动识别串口中...";
            childHwnd = GetForegroundWindow();
            childWidth = this.Width;
            childHeight = this.Height;

            // The circle-test control drives start, stop, the per-run work and select-all through
            // these events. The barcode/port control drives barcode entry and the port toggle; the
            // search itself waits for Window_Loaded.
            ctucNewBoard.StartCircleTestEvent += new CircleTestUsrCtl.StartCircleTestDele(CtucNewInterface_StartCircleTestEvent);
            ctucNewBoard.StopCircleTestEvent += new CircleTestUsrCtl.StopCircleTestDele(CtucNewInterface_StopCircleTestEvent);
            ctucNewBoard.DoRealWorkEvent += new CircleTestUsrCtl.DoRealWorkDele(CtucNewInterface_DoRealWorkEvent);
            ctucNewBoard.SelectAllEvent += new CircleTestUsrCtl.SelectAllDele(CtucNewInterface_SelectAllEvent);
            ctucNewBoard.UnSelectAllEvent += new CircleTestUsrCtl.UnSelectAllDele(CtucNewInterface_UnSelectAllEvent);            
            ucbcocNewBoard.InputBarCodeEvent += new UsrCtlBarCodeOpenCom.InputBarCodeDele(UcbcocNewInterface_InputBarCodeEvent);
            ucbcocNewBoard.SwitchComEvent += new UsrCtlBarCodeOpenCom.SwitchComDele(UcbcocNewInterface_SwitchComEvent);
        }

        /// <summary>
        /// 串口操作按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UcbcocNewInterface_SwitchComEvent(object sender, RoutedEventArgs e)
        {
            // Toggles the port according to the switch button's caption: a caption starting with
            // 打开 means the port is closed, so a search starts; any other caption closes the port.
            // The open branch passes firstInit false, so on success AfterInitProcess enables the
            // command buttons at once instead of waiting for a barcode.
            try
            {
                if (ucbcocNewBoard.btnSwitchCOM.Content.ToString().StartsWith("打开"))
                {
                    // Cleared before searching because AfterInitProcess appends to title on
                    // success; without this the old board's text would stay in front.
                    this.title = "";
                    UpdateWindowTitle(this.title);

                    // The button stays disabled until AfterInitProcess or OpenCOM's catch block
                    // enables it again, so a second search cannot start in the meantime.
                    ucbcocNewBoard.btnSwitchCOM.IsEnabled = false;
                    ucbcocNewBoard.btnSwitchCOM.Content = "正在打开串口";
                    Common.Common.switch_button_state(gbFunc, false);

                    // OpenCOM runs on a background thread so the window stays responsive; its
                    // control updates are marshalled through Dispatcher.Invoke.
                    Thread thrd = new Thread(() => { OpenCOM(false); });
                    thrd.IsBackground = true;
                    thrd.Start();
                }
                else
                {
                    // With no port open, comInstance is null and this line throws; the catch shows
                    // the message and nothing below runs.
                    comInstance.CloseCOM();

                    ucbcocNewBoard.btnSwitchCOM.Content = "打开串口";
                    Common.Common.switch_button_state(gbFunc, false);
                    ucbcocNewBoard.btnSwitchCOM.IsEnabled = true;
                    this.title = "";
                    UpdateWindowTitle(this.title);
                    ClearBtns();

                    // arrFuncs is emptied because its captions belong to the closed board; the
                    // next search refills it in AddBtn.
                    arrFuncs.Clear();
                    comInstance = null;
                }
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "UcbcocNewInterface_SwitchComEvent函数异常：" + ex.Message);
                log.WriteLog(logFileName, "UcbcocNewInterface_SwitchComEvent函数异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 输入条码单击事件相应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UcbcocNewInterface_InputBarCodeEvent(object sender, RoutedEventArgs e)
        {
            // Serves two kinds of input from the same text box. Text that passes the frame test
            // below is decoded and shown without enabling anything. Any other non-empty text is
            // taken as the unit's barcode: it enables the command buttons and Start, and renames
            // the log so later results go to a file named after the board and barcode.
            try
            {
                // Trimmed before the checks, so surrounding whitespace does not stop a pasted
                // frame from being recognised.
                strBarCode = ucbcocNewBoard.txtBarCode.Text.Trim();

                // Empty input also disables the function group, so clearing the box and confirming
                // locks the command buttons again.
                if (string.IsNullOrEmpty(strBarCode))
                {
                    System.Windows.MessageBox.Show("输入条码后才可以操作！");
                    strBarCode = string.Empty;
                    Common.Common.switch_button_state(gbFunc, false);
                    return;
                }

                // A quick text test comes first. StartsWith and Contains are case-sensitive, so a
                // frame typed with a lowercase 0d is treated as a barcode.
                if (strBarCode.StartsWith("55") && strBarCode.Contains("0D"))
                {
                    byte[] frame = Common.Common.HexStringToByte(strBarCode);
                    // trimmedFrame is frame shortened from the end by the CalcEndZeroCount value;
                    // a 12-byte frame with a count of 2 keeps bytes 0 to 9, and only the first and
                    // last of those are checked.
                    int endZeroCount = comInstance.CalcEndZeroCount(frame);
                    byte[] trimmedFrame = new byte[frame.Length - endZeroCount];
                    System.Array.Copy(frame, trimmedFrame, trimmedFrame.Length);

                    // Text that passes the string test but fails this byte check falls through and
                    // is treated as an ordinary barcode.
                    if (trimmedFrame[0] == 0x55 && trimmedFrame[trimmedFrame.Length - 1] == 0x0d)
                    {
                        string result = "";
                        result += strBarCode + "报文解析结果=>\r\n";
                        
                        // The untrimmed frame goes to AnalysisProtocolFrame; the trimmed copy only
                        // serves the 0x55/0x0D check above.
                        byte[] cmd = comInstance.AnalysisProtocolFrame(frame);
                        // Byte 5 of the frame picks the label. 0xFF prints the frame as a sent
                        // command; any other value prints it as a reply whose result is decoded
                        // too. A frame shorter than six bytes throws here and ends in the catch
                        // block.
                        if (frame[5] == 0xff)
                        {
                            result += "发送指令：";
                            result += comInstance.GetCmdCodeString(JuDingPrinter.Common.Common.ByteToHexString(cmd, "-"));
                        }
                        else
                        {
                            result += "应答指令：";
                            result += comInstance.GetCmdCodeString(JuDingPrinter.Common.Common.ByteToHexString(cmd, "-"));
                            result += "\r\n应答结果：\r\n";

                            // GetResult takes the same hyphen-separated hex text. PrintResult gets
                            // an empty caption, so no dictBoards caption matches and data items
                            // print under their own names.
                            JuDingPrinter.Interface.RetVal ret = comInstance.GetResult(JuDingPrinter.Common.Common.ByteToHexString(cmd, "-"));
                            result += PrintResult("", ret);
                        }

                        Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, result);
                        // Returning here leaves the command buttons as they were, so decoding a
                        // frame does not count as entering a barcode.
                        return;
                    }
                }

                // Start is enabled explicitly, separately from the function group.
                Common.Common.switch_button_state(gbFunc, true);
                ctucNewBoard.btnStartTest.IsEnabled = true;

                // With several board entries the log name is set once per entry, and the last one
                // wins. For example, board type X：SDP_2A with barcode 123 gives
                // SDP_2A_条码123检测日志.log. A null comInstance throws here and ends in the catch
                // block.
                foreach (var item in comInstance.dictComInfo[comInstance.largeBoardType])
                {
                    logFileName = (item.boardType.Contains("：") ? item.boardType.Split('：')[1] : item.boardType) + "_条码" + strBarCode + "检测日志.log";
                }
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "UcbcocNewInterface_InputBarCodeEvent函数异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "UcbcocNewInterface_InputBarCodeEvent函数异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 打印测试结果
        /// </summary>
        /// <param name="btnText"></param>
        /// <param name="ret"></param>
        private string PrintResult(string btnText, JuDingPrinter.Interface.RetVal ret)
        {
            // Builds the text that is shown and logged for one reply. A non-empty ErrorCode means
            // failure: the text gets the code, its description and the driver's message. Otherwise
            // it gets the Result flag and one line per returned data item. Any exception,
            // including a type missing from dictBoards, is reported and an empty string is
            // returned, so callers still carry on.
            try
            {
                string msg = "";
                if (!string.IsNullOrEmpty(ret.ErrorCode))
                {
                    // Enum.Parse accepts a defined member name or a numeric string; anything else
                    // throws, and the method returns an empty string.
                    JuDingPrinter.Common.ErrorCode.EmErrorCode errorCode = (JuDingPrinter.Common.ErrorCode.EmErrorCode)Enum.Parse(typeof(JuDingPrinter.Common.ErrorCode.EmErrorCode), ret.ErrorCode);
                    msg = btnText + "通信失败，错误码：" + ret.ErrorCode;
                    msg += "，错误码定义：" + JuDingPrinter.Common.EnumDescription.GetFieldText(errorCode) + "，\r\n";
                    msg += "错误消息：" + ret.Message + "\r\n";
                }
                else
                {
                    msg = btnText + "通信成功，返回结果=>" + ret.Result + "\r\n";

                    string[] itemLabels = null;
                    if (ret.Data != null)
                    {
                        // Labels are found by matching btnText against the current board's
                        // captions. A btnText with no match, such as the empty caption from the
                        // barcode handler, leaves itemLabels null.
                        foreach (var item in dictBoards[type])
                        {
                            if (item.Key == btnText)
                            {
                                itemLabels = item.Value[2];
                                break;
                            }
                        }

                        int j = 0;
                        foreach (var item in ret.Data)
                        {
                            // Labels are used only when the first one is non-empty, and are then
                            // taken in order, one per data item. Otherwise each item's own Name is
                            // printed before its value.
                            msg += (itemLabels != null && itemLabels.Length > 0 && !string.IsNullOrEmpty(itemLabels[0]) ? itemLabels[j++] + "：" + item.Name : item.Name) + "，实际返回值：" + item.Value + "\r\n";
                        }
                    }
                }

                return msg;
            }
            catch (Exception ex)
            {

                JuDingPrinter.Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "PrintResult函数异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "PrintResult函数异常：" + ex.Message);
                return "";
            }            
        }

        /// <summary>
        /// 开始执行循环测试
        /// </summary>
        private void CtucNewInterface_DoRealWorkEvent()
        {
            // Raised by the circle-test control to do the actual work. It first rebuilds arrFuncs
            // from the selected buttons, so the report names exactly those operations, then hands
            // the selection to TestNewInterface. That helper gets BtnOperate's name and parameter
            // type as strings, so the compiler will not catch a rename of BtnOperate or a change
            // to its parameter.
            try
            {
                this.arrFuncs.Clear();
                foreach (Button btn in listSelect)
                {
                    // Each caption is read through the dispatcher and cut by its last character; a
                    // caption 开导光灯√ becomes 开导光灯.
                    this.Dispatcher.Invoke(new Action(() => { arrFuncs.Add(btn.Content.ToString().Substring( 0, btn.Content.ToString().Length - 1)); }));
                }
                Common.AutoTestCommon.TestNewInterface<NewInterface>(listSelect, this.instance, this.interval, "BtnOperate", "object");
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "CtucNewInterface_DoRealWorkEvent函数异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "CtucNewInterface_DoRealWorkEvent函数异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 全部选择循环测试按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucNewInterface_SelectAllEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selects every button that OpenCOM collected, adding each to listSelect through
                // the shared helper.
                Common.AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "CtucNewInterface_SelectAllEvent函数异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "CtucNewInterface_SelectAllEvent函数异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 全部不选择循环测试按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucNewInterface_UnSelectAllEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same helper with false, which clears the selection on every collected button.
                Common.AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, false);
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "CtucNewInterface_UnSelectAllEvent函数异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "CtucNewInterface_UnSelectAllEvent函数异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 停止循环测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucNewInterface_StopCircleTestEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets the stop flag on the control and asks it to stop; the report is left to the
                // thread below.
                ctucNewBoard.isStop = true;

                this.ctucNewBoard.StopCircleTest();

                // Waits on a separate thread until the runner reports it is idle. Only then are
                // the counts read and the report shown, so the last round is included. The report
                // itself is built on the UI thread, from the caption list of this run even if a
                // device removal has meanwhile replaced arrFuncs.
                ArrayList funcs = arrFuncs;
                Thread thread = new Thread(() =>
                {
                    // Polls every millisecond on this thread instead of waiting on the UI thread,
                    // which BtnOperate still needs for its Dispatcher.Invoke calls while a step
                    // finishes.
                    while (ctucNewBoard.isRunning)
                    {
                        Thread.Sleep(1);
                    }

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Re-enables the whole gridNewBoard area, undoing the gridBtns lock set
                        // when the test started.
                        JuDingPrinter.Common.Common.switch_button_state(gridNewBoard, true);
                        ucbcocNewBoard.btnSwitchCOM.IsEnabled = true;
                        ctucNewBoard.btnStopTest.IsEnabled = false;
                        testRslt.testCount = ctucNewBoard.testCount;
                        testRslt.realTestCount = ctucNewBoard.realTestCount;
                        // PrintTestResult gets the property list that GetClassProperties builds
                        // from testRslt, together with the captured captions. The text it returns
                        // is logged and then shown in a blocking message box.
                        string msg = ctucNewBoard.PrintTestResult(JuDingPrinter.Common.ReflectCommon.GetClassProperties<TestRsltClass>(testRslt), funcs);  
                        
                        JuDingPrinter.log.WriteLog(logFileName, msg);
                        ctucNewBoard.btnStopTest.IsEnabled = false;
                        System.Windows.MessageBox.Show(msg);
                    }));
                });

                // Background, so a runner that never goes idle does not keep the process alive
                // after the window closes.
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "CtucNewInterface_StopCircleTestEvent函数异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "CtucNewInterface_StopCircleTestEvent函数异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 开始循环测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtucNewInterface_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            // Checks the preconditions and starts a circle test. IsFindCOM is refreshed from
            // dictComInfo, where the last entry's state wins: states true then false give false.
            // The handler then needs at least one selected button, and it reads the interval as
            // whole seconds, so "3" gives 3000 ms. Finally it starts a fresh TestRsltClass, which
            // drops earlier counts, locks the manual buttons and starts the control.
            try
            {
                
                // With no port open, comInstance is null and this throws into the catch block, so
                // no test starts.
                foreach (var item in comInstance.dictComInfo[comInstance.largeBoardType])
                {
                    IsFindCOM = item.state;
                }
                if (!IsFindCOM)
                {
                    System.Windows.MessageBox.Show("未找到串口！请重新打开本窗口进行查找串口！");
                    return;
                }

                if (listSelect.Count <= 0)
                {
                    System.Windows.MessageBox.Show("未选择要进行测试的按钮！请选择！");
                    return;
                }

                // int.Parse throws on an item that is not an integer, which also stops the start
                // through the catch.
                interval = int.Parse(ctucNewBoard.cbboxTestInterval.SelectedItem.ToString());

                interval *= 1000;

                this.testRslt = new TestRsltClass();
                
                Common.Common.switch_button_state(gridBtns, false);
                this.ctucNewBoard.StartCircleTest();
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "CtucNewInterface_StartCircleTestEvent函数异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "CtucNewInterface_StartCircleTestEvent函数异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewInterface_Closing(object sender, CancelEventArgs e)
        {
            // Asks for confirmation only when closeSelf is true; answering No cancels the close
            // and skips everything else. The port is then closed if one is open, and the hook is
            // removed. RemoveHook matches the delegate added in Window_Loaded because a new
            // delegate for the same method and target compares equal. The source searched is
            // window1's; a null presentation source throws and is caught.
            try
            {
                if (this.closeSelf)
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show("确定要关闭NewInterface测试工具?", "提示", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Runs only on the confirmed path, not when message 170 has cleared closeSelf.
                    JuDingPrinter.Common.Common.FlushMemory();                    
                }

                if (comInstance != null)
                {
                    comInstance.CloseCOM();
                }
                (PresentationSource.FromVisual(window1) as System.Windows.Interop.HwndSource).RemoveHook(new System.Windows.Interop.HwndSourceHook(this.WndProc));
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "NewInterface_Closing函数异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "NewInterface_Closing函数异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 更新窗口标题文本
        /// </summary>
        /// <param name="msg"></param>
        private void UpdateWindowTitle(string msg)
        {
            // Dispatcher.Invoke is synchronous, so a worker thread continues only after the
            // caption has changed; on the UI thread the action runs directly.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Caption = msg;
                }));
        }

        /// <summary>
        /// 更新组合框标题
        /// </summary>
        /// <param name="gbox"></param>
        /// <param name="msg"></param>
        private void UpdateGroupBoxTitle(GroupBox gbox, string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                gbox.Header = msg;
            }));
        }

        /// <summary>
        /// 生成COM操作类实例
        /// </summary>
        /// <returns></returns>
        private JuDingPrinter.JuDingPrinterClass CreateInstance(string type, string com)
        {
            // Creates comInstance if none exists, using double-checked locking on the static
            // lockObj so that two searches cannot both construct a driver. Empty type and port
            // strings are passed in; OpenCOM then reads the found board from largeBoardType and
            // dictComInfo. AutoReportEvent is subscribed on every call that has an instance, so a
            // second call on the same instance would add a second handler. Exceptions are shown,
            // and the current comInstance, possibly null, is returned.
            try
            {
                if (comInstance == null)
                {
                    lock (lockObj)
                    {
                        if (comInstance == null)
                        {
                            comInstance = new JuDingPrinter.JuDingPrinterClass(type, com);
                        }
                    }
                }

                if (comInstance != null)
                {
                    comInstance.AutoReportEvent += new Action<JuDingPrinter.Interface.JuDingPrinterEntity.AutoReportEventEnum>(ComInstance_AutoReportEvent);
                }
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "CreateInstance函数异常：" + ex.Message);
            }

            return comInstance;
        }

        /// <summary>
        /// 接收驱动主动上报的事件
        /// </summary>
        /// <param name="reportType"></param>
        private void ComInstance_AutoReportEvent(JuDingPrinter.Interface.JuDingPrinterEntity.AutoReportEventEnum reportType)
        {
            // Only the kind of report is shown, not its content. An enum value not listed here
            // leaves msg empty, and the empty string is still passed to UpdateMsgTxt.
            string msg = "";
            switch (reportType)                
            {
                case JuDingPrinter.Interface.JuDingPrinterEntity.AutoReportEventEnum.Status:
                    msg = "主动上报状态\r\n"; break;
                case JuDingPrinter.Interface.JuDingPrinterEntity.AutoReportEventEnum.Data:
                    msg = "主动上报数据\r\n"; break;
                case JuDingPrinter.Interface.JuDingPrinterEntity.AutoReportEventEnum.Error:
                    msg = "主动上报错误\r\n"; break;
                case JuDingPrinter.Interface.JuDingPrinterEntity.AutoReportEventEnum.Warning:
                    msg = "主动上报告警\r\n"; break;               
            }

            Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, msg);
        }

        /// <summary>
        /// 初始化操作
        /// </summary>
        private void Init()
        {
            // Entry point of the load-time worker thread. It searches with firstInit true, so
            // buttons stay disabled until a barcode is given. If OpenCOM throws past its own
            // handler, the switch button is restored, the caption shows an unknown board with no
            // port, and the error is logged and shown.
            try
            {
                OpenCOM(true);
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ucbcocNewBoard.btnSwitchCOM.IsEnabled = true;
                    ucbcocNewBoard.btnSwitchCOM.Content = "打开串口";
                }));

                AfterInitProcess(false, "未知板子型号", "", true);
                JuDingPrinter.log.WriteLog(logFileName, title + "Init函数异常：" + ex.Message);
                System.Windows.MessageBox.Show(ex.Message);
            }
        }


        #endregion

        #region 事件相应

        /// <summary>
        /// 窗口已加载相应事件函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts the search on a background STA thread so loading returns at once. It then
            // hooks WndProc into this window's HwndSource to receive the close message and
            // device-change notifications.
            try
            {
                Thread thrd = new Thread(Init);
                thrd.IsBackground = true;
                thrd.SetApartmentState(ApartmentState.STA);
                thrd.Start();

                (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).AddHook(new System.Windows.Interop.HwndSourceHook(this.WndProc));
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "Window_Loaded函数异常" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "Window_Loaded函数异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 查找串口按钮事件函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFindCOM_Click(object sender, RoutedEventArgs e)
        {
            // Same port toggle as the switch handler, with two differences in the open branch. It
            // searches with firstInit true, so buttons wait for a barcode. It does not clear title
            // first, so a successful search appends to whatever caption text remains. The close
            // branch matches the switch handler's step for step.
            try
            {
                if (ucbcocNewBoard.btnSwitchCOM.Content.ToString().StartsWith("打开"))
                {
                    ucbcocNewBoard.btnSwitchCOM.IsEnabled = false;
                    ucbcocNewBoard.btnSwitchCOM.Content = "正在打开串口";

                    Thread thrd = new Thread(() => { OpenCOM(true); });
                    thrd.IsBackground = true;
                    thrd.Start();
                }
                else
                {
                    // As in the switch handler, a null comInstance throws here and the catch only
                    // reports it.
                    comInstance.CloseCOM();

                    ucbcocNewBoard.btnSwitchCOM.Content = "打开串口";
                    Common.Common.switch_button_state(gbFunc, false);
                    ucbcocNewBoard.btnSwitchCOM.IsEnabled = true;

                    this.title = "";
                    UpdateWindowTitle(this.title);
                    ClearBtns();

                    arrFuncs.Clear();
                    comInstance = null;
                }
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "btnFindCOM_Click函数异常" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "btnFindCOM_Click函数异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Removes every command button and the selection, and resets the layout cursor so
        /// CreateBtn starts again at the top-left. It touches UI elements, so it has to run on the
        /// UI thread. listAllBtns is left as it is, and callers clear arrFuncs themselves.
        /// </summary>
        private void ClearBtns()
        {
            this.gridBtns.Children.Clear();
            listSelect.Clear();
            this.totalBtnWidth = 0;
            this.totalBtnHeight = 10;
        }

        /// <summary>
        /// Public entry that shows a message box and then runs the find-port toggle as if that
        /// button had been clicked; its three arguments are ignored.
        /// </summary>
        public void Call(object o1, object o2, object o3)
        {
            System.Windows.MessageBox.Show("shit");
            this.btnFindCOM_Click(null, null);
        }

        /// <summary>
        /// 按钮统一单击响应处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 初始化过程结束后的处理
        /// </summary>
        /// <param name="state"></param>
        public void AfterInitProcess(bool state,string type, string com,bool firstInit)
        {
            // Applies the result of a search for one board entry. On success the switch button
            // becomes the close button and Stop is disabled. The function group is enabled only
            // when firstInit is false. title gains a segment such as SDP_2A测试工具 V1.0（串口：COM3） and
            // is appended to, so several entries give one caption listing all of them. On failure
            // title is replaced rather than appended, the function group is disabled, and the
            // driver's msg is shown when an instance exists.
            try
            {
                if (state)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (firstInit)
                        {
                            Common.Common.switch_button_state(gbFunc, false);
                        }
                        else
                        {
                            Common.Common.switch_button_state(gbFunc, true);
                        }

                        ctucNewBoard.btnStopTest.IsEnabled = false;
                        ucbcocNewBoard.btnSwitchCOM.IsEnabled = true;
                        ucbcocNewBoard.btnSwitchCOM.Content = "关闭串口";
                    }));

                    title = title + type + "测试工具 V1.0（串口：" + com + "） ";
                    UpdateWindowTitle(title);
                }
                else
                {
                    title = type + "测试工具 V1.0（串口：未找到）";
                    UpdateWindowTitle(title);

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Common.Common.switch_button_state(gbFunc, false);
                        ucbcocNewBoard.btnSwitchCOM.IsEnabled = true;
                        ucbcocNewBoard.btnSwitchCOM.Content = "打开串口";
                    }));

                    if (comInstance != null)
                    {
                        System.Windows.MessageBox.Show(comInstance.msg);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "AfterInitProcess函数异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "AfterInitProcess函数异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 查找串口
        /// </summary>
        private void OpenCOM(bool firstInit)
        {
            // Searches for a board and prepares the UI for it. With no instance, or an empty
            // largeBoardType, it reports failure and drops the instance. Otherwise, for each entry
            // under largeBoardType, it builds that board's buttons, sets type and IsFindCOM,
            // reports through AfterInitProcess, and fills the barcode box and log name with a
            // random barcode; the last entry's values remain. It then collects all buttons and
            // selects them if Select All is ticked.
            try
            {
                CreateInstance("", "");

                if (comInstance == null || string.IsNullOrEmpty(comInstance.largeBoardType))
                {
                    AfterInitProcess(false, "未知板子型号", "", firstInit);
                    // Cleared only after AfterInitProcess, which needs the instance to show its
                    // msg.
                    comInstance = null;
                    return;
                }

                foreach (var item in comInstance.dictComInfo[comInstance.largeBoardType])
                {
                    // AddBtn runs before AfterInitProcess, so the buttons exist before the
                    // function group can be enabled.
                    AddBtn(item.boardType);
                    type = item.boardType.Contains("：") ? item.boardType.Split('：')[1] : item.boardType;
                    AfterInitProcess(item.state, type, item.com, firstInit);
                    IsFindCOM = item.state;

                    // A new Random for each entry; Next(1, 99999999) returns 1 to 99999998 because
                    // the upper bound is exclusive. This value only goes into the text box and the
                    // log name; strBarCode is unchanged until the barcode handler runs.
                    int barCode = new Random().Next(1, 99999999);
                    this.Dispatcher.Invoke(new Action(() => { ucbcocNewBoard.txtBarCode.Text = barCode.ToString(); }));
                    logFileName = type + "_条码" + barCode.ToString() + "检测日志.log";
                }

                // Collected after every entry's buttons exist, on the UI thread because it walks
                // gridBtns.
                this.Dispatcher.Invoke(new Action(() => {listAllBtns = Common.Common.GetBtnsFromContainer(gridBtns); }));

                if (Common.AutoTestCommon.GetCheckBoxValue(ctucNewBoard.chbSelectAll))
                {
                    // Cleared first so the selection is rebuilt from the new set of buttons only.
                    listSelect.Clear();
                    Common.AutoTestCommon.SwitchAllBtnStatus(listAllBtns, listSelect, true);
                }
            }
            catch (Exception ex)
            {
                // Failure path: it restores the switch button, marks the caption as port not
                // found, logs, drops the instance and shows the error from this worker thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ucbcocNewBoard.btnSwitchCOM.IsEnabled = true;
                    ucbcocNewBoard.btnSwitchCOM.Content = "打开串口";
                }));

                UpdateWindowTitle(title + "（串口：未找到）");
                JuDingPrinter.log.WriteLog(logFileName, title + "（查找串口出错）：" + ex.Message);
                comInstance = null;
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 使用代码创建Button
        /// </summary>
        /// <param name="name"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private bool CreateBtn(string name, string content,string cmd)
        {
            // Adds one command button to gridBtns through its dispatcher, synchronously, so
            // OpenCOM's worker continues only after the button exists. Buttons are placed by
            // margin, left to right. A new row starts 55 pixels lower when the cursor plus 100
            // would pass gbFunc's width. Returns true unless the Invoke throws.
            try
            {
                this.gridBtns.Dispatcher.Invoke(new Action(() =>
                {
                    // The wrap test adds a fixed 100, not this button's width. With gbFunc 400
                    // wide, buttons of 4 and 8 characters move the cursor to 82 + 154 = 236. 236 +
                    // 100 = 336 fits, so the next button stays on this row whatever its width.
                    if ((totalBtnWidth + 100) > gbFunc.Width)
                    {
                        totalBtnWidth = 0;
                        totalBtnHeight += 55;
                    } 
                    // Width is 18 pixels per caption character, so 开导光灯 (4 characters) is 72 wide;
                    // a height of 45 against a row step of 55 leaves 10 pixels between rows.
                    Button b = new Button
                    {
                        Name = name,
                        Content = content,
                        Height = 45,
                        Width = content.Length * 18,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                        Margin = new System.Windows.Thickness(totalBtnWidth, totalBtnHeight, 0, 0),
                        VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        Visibility = System.Windows.Visibility.Visible
                    };

                    // The hex command is kept in Tag; BtnOperate reads it back and sends it
                    // unchanged.
                    b.Tag = cmd;
                    b.Click += Btn_Click;

                    gridBtns.Children.Add(b);

                    // Moves the cursor on by the button's width plus a 10-pixel gap.
                    totalBtnWidth += ((int)b.Width + 10);
                }));

                    return true;
            }
            catch (Exception ex)
            {

                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "CreateBtn函数异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "CreateBtn函数异常：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 添加按钮
        /// </summary>
        /// <param name="board"></param>
        private void AddBtn(string board)
        {
            // Builds the buttons and caption list for one board entry. The board type keeps only
            // the text after the first full-width colon, up to any second one, so X：SDP_7D becomes
            // SDP_7D. Each dictBoards item, in the dictionary's enumeration order, gives a button
            // with its Name, caption and command, plus an arrFuncs entry. A type not in dictBoards
            // throws KeyNotFoundException, which is shown and logged, and no buttons are made.
            try
            {
                string type = board.Contains("：") ? board.Split('：')[1] : board;
                foreach (var item in dictBoards[type])
                {
                    CreateBtn(item.Value[1][0], item.Key, item.Value[0][0]);
                    arrFuncs.Add(item.Key);
                }
            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, "AddBtn函数异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, "AddBtn函数异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 根据类型字典构造出的Button单击响应事件函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            // Clicks on generated buttons go through BtnOperate, the same method the circle-test
            // runner invokes.
            BtnOperate(sender);
        }

        /// <summary>
        /// Runs one command for a button, whether clicked or driven by the runner. If SwitchBtn
        /// reports the click as handled, nothing is sent. Otherwise the command from Tag is sent
        /// and its reply awaited; the time and outcome go to testRslt, and the result is shown and
        /// logged. A null reply counts as a failure and is shown, but it is not logged or passed to
        /// JudgeCirTestingBtnStatus. An exception is shown and logged without being counted.
        /// </summary>
        public void BtnOperate(object sender)
        {
            string txt = "";
            string msg = string.Empty;

            try
            {                
                Button btn = sender as Button;
                // The caption loses a trailing √; the result is used in messages and as the key
                // PrintResult matches against dictBoards captions.
                txt = Common.Common.RemoveLastChar(Common.Common.GetBtnText(btn),"√");

                if (ctucNewBoard.SwitchBtn(listSelect, btn)) { return; }

                string cmd = "";
                // Tag is read through the dispatcher because this method also runs on the
                // circle-test thread.
                this.Dispatcher.Invoke(new Action(() => { cmd = btn.Tag.ToString(); }));

                // The stopwatch measures from here to the Stop call below: SendCmd plus the
                // board-type refresh.
                swInterfaceTestUseTime.Reset();
                swInterfaceTestUseTime.Restart();

                // 发送命令(等待应答)
                JuDingPrinter.Interface.RetVal retVal = comInstance.SendCmd(cmd);

                // type is refreshed before PrintResult, which uses it as the dictBoards key;
                // X：SDP_2A becomes SDP_2A.
                type = comInstance.boardType;
                type = type.Contains("：") ? type.Split('：')[1] : type;

                swInterfaceTestUseTime.Stop();

                if (retVal == null)
                {
                    msg = txt + "操作失败，无返回值";
                    Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, msg);
                    Common.AutoTestCommon.CalculTestCount<TestRsltClass>(testRslt, btn, false, (int)swInterfaceTestUseTime.ElapsedMilliseconds);
                
                    return;
                }
                else
                {
                    msg += PrintResult(txt, retVal);
                    // retVal.Result decides success for the counters, while PrintResult chooses
                    // its wording from ErrorCode.
                    Common.AutoTestCommon.CalculTestCount<TestRsltClass>(testRslt, btn, retVal.Result, (int)swInterfaceTestUseTime.ElapsedMilliseconds);
                }

                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, msg);
                log.WriteLog(logFileName, msg);

                // Updates the circle-test state of this button, only after its result has been
                // counted, shown and logged.
                ctucNewBoard.JudgeCirTestingBtnStatus(listSelect, btn);


            }
            catch (Exception ex)
            {
                Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, txt + "操作异常：" + ex.Message);
                JuDingPrinter.log.WriteLog(logFileName, txt + "操作异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 打开串口单击响应处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// 串口数据接收处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="bits"></param>
        private void Comm_DataReceived(object sender, SerialDataReceivedEventArgs e, byte[] bits)
        {
            // Decodes the received bytes with Encoding.Default and shows them as text, so binary
            // frames appear as whatever characters that encoding produces.
            string asciiread = System.Text.Encoding.Default.GetString(bits);

            Common.Common.UpdateMsgTxt(ucsmNewBoard.lbMsg, asciiread);
        }

        #endregion

    }
}
