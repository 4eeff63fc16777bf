/*
 * Holds the pass/fail counters for one SDP_3C test session, nested in the window class. It has
 * planned and actual round counts plus a Count/SuccessCount/FailCount triple for each of 15 device
 * functions. Some handlers increment the triples directly; others go through CalculTestCount with
 * this type as its type argument. When a cycle test stops, the window copies in the round counts
 * and passes the reflected property list to PrintTestResult for the summary. StartCircleTest
 * replaces the instance, so counts never carry over between runs.
 */
using System.ComponentModel;

namespace testInterface
{
    public partial class SDP_3C
    {
        /// <summary>
        /// Each triple's prefix matches a window button name without "btn", for example btnBind and
        /// BindCount, or btnInk and InkCount. Every member is a public int auto-property starting
        /// at 0.
        /// </summary>
        public class TestResult
        {
            /// <summary>
            /// Copied from ctucSDP_3C.testCount in the stop handler just before the summary is
            /// printed.
            /// </summary>
            [Description("计划测试轮数")]
            public int testCount
            {
                get;
                set;
            }

            /// <summary>
            /// Copied from ctucSDP_3C.realTestCount alongside testCount in the same stop handler.
            /// </summary>
            [Description("实际测试轮数")]
            public int realTestCount
            {
                get;
                set;
            }

            //复位系统
            [Description("复位系统测试次数")]
            public int ResetSystemCount
            {
                get;
                set;
            }

            /// <summary>
            /// The ResetSystem triple is updated only through CalculTestCount in
            /// btnResetSystem_Click; no handler increments it directly.
            /// </summary>
            [Description("复位系统测试成功次数")]
            public int ResetSystemSuccessCount
            {
                get;
                set;
            }

            [Description("复位系统测试失败次数")]
            public int ResetSystemFailCount
            {
                get;
                set;
            }

            //初始化
            [Description("初始化测试次数")]
            public int InitCount
            {
                get;
                set;
            }

            [Description("初始化测试成功次数")]
            public int InitSuccessCount
            {
                get;
                set;
            }

            [Description("初始化测试失败次数")]
            public int InitFailCount
            {
                get;
                set;
            }

            //查询纸张
            [Description("查询纸张测试次数")]
            public int GetPaperCount
            {
                // The GetPaper triple is incremented by hand. Count rises before the device call,
                // SuccessCount after the message is shown and logged, and FailCount in the catch.
                get;
                set;
            }

            [Description("查询纸张测试成功次数")]
            public int GetPaperSuccessCount
            {
                get;
                set;
            }

            [Description("查询纸张测试失败次数")]
            public int GetPaperFailCount
            {
                get;
                set;
            }

            //查询墨水
            [Description("查询墨水测试次数")]
            public int InkCount
            {
                // The Ink triple follows the same by-hand order as GetPaper, with success counted
                // only after the log write.
                get;
                set;
            }

            [Description("查询墨水测试成功次数")]
            public int InkSuccessCount
            {
                get;
                set;
            }

            [Description("查询墨水测试失败次数")]
            public int InkFailCount
            {
                get;
                set;
            }

            /// <summary>
            /// Incremented by hand in btnGetAllSensorStatus_Click, with success counted after the
            /// message is shown.
            /// </summary>
            [Description("查询所有传感器状态测试次数")]
            public int GetAllSensorStatusCount
            {
                get;
                set;
            }

            [Description("查询所有传感器状态测试成功次数")]
            public int GetAllSensorStatusSuccessCount
            {
                get;
                set;
            }

            [Description("查询所有传感器状态测试失败次数")]
            public int GetAllSensorStatusFailCount
            {
                get;
                set;
            }

            /// <summary>
            /// Not incremented directly. btnCheckSensorStatus_Click passes its button to
            /// CalculTestCount with the labels "状态正常" and "状态异常".
            /// </summary>
            [Description("检测所有传感器测试次数")]
            public int CheckSensorStatusCount
            {
                get;
                set;
            }

            [Description("检测所有传感器测试成功次数")]
            public int CheckSensorStatusSuccessCount
            {
                get;
                set;
            }

            [Description("检测所有传感器测试失败次数")]
            public int CheckSensorStatusFailCount
            {
                get;
                set;
            }
            //查询装订装置状态
            [Description("查询装订装置状态测试次数")]
            public int GetBinderStatusCount
            {
                // Incremented by hand. A status string without a '|' throws in the handler and
                // lands in FailCount.
                get;
                set;
            }

            [Description("查询装订装置状态测试成功次数")]
            public int GetBinderStatusSuccessCount
            {
                get;
                set;
            }

            [Description("查询装订装置状态测试失败次数")]
            public int GetBinderStatusFailCount
            {
                get;
                set;
            }
            //装订
            [Description("装订测试次数")]
            public int BindCount
            {
                // Left untouched when the binder is not ready, because the bind handler returns
                // before CalculTestCount.
                get;
                set;
            }

            [Description("装订测试成功次数")]
            public int BindSuccessCount
            {
                get;
                set;
            }

            [Description("装订测试失败次数")]
            public int BindFailCount
            {
                get;
                set;
            }
            //取纸口灯
            [Description("取纸口灯测试次数")]
            public int SwitchGetPaperLedCount
            {
                get;
                set;
            }

            [Description("取纸口灯测试成功次数")]
            public int SwitchGetPaperLedSuccessCount
            {
                get;
                set;
            }

            [Description("取纸口灯测试失败次数")]
            public int SwitchGetPaperLedFailCount
            {
                get;
                set;
            }
            //导光灯
            [Description("导光灯测试次数")]
            public int SwitchLightCount
            {
                get;
                set;
            }

            [Description("导光灯测试成功次数")]
            public int SwitchLightSuccessCount
            {
                get;
                set;
            }

            [Description("导光灯测试失败次数")]
            public int SwitchLightFailCount
            {
                get;
                set;
            }
            //身份证灯
            [Description("身份证灯测试次数")]
            public int SwitchCheckCardLightCount
            {
                get;
                set;
            }

            [Description("身份证灯测试成功次数")]
            public int SwitchCheckCardLightSuccessCount
            {
                get;
                set;
            }

            [Description("身份证灯测试失败次数")]
            public int SwitchCheckCardLightFailCount
            {
                get;
                set;
            }
            //装订机钉状态
            [Description("查看装订机钉数量状态测试次数")]
            public int GetBinderNailCountStatusCount
            {
                get;
                set;
            }

            [Description("查看装订机钉数量状态测试成功次数")]
            public int GetBinderNailCountStatusSuccessCount
            {
                get;
                set;
            }

            [Description("查看装订机钉数量状态测试失败次数")]
            public int GetBinderNailCountStatusFailCount
            {
                get;
                set;
            }
            //风扇
            [Description("风扇测试次数")]
            public int SwitchBlowerCount
            {
                get;
                set;
            }

            [Description("风扇测试成功次数")]
            public int SwitchBlowerSuccessCount
            {
                get;
                set;
            }

            [Description("风扇测试失败次数")]
            public int SwitchBlowerFailCount
            {
                get;
                set;
            }
            //装订机手动模式
            [Description("装订机手动模式测试次数")]
            public int SwitchBinderManualModeCount
            {
                get;
                set;
            }

            [Description("装订机手动模式测试成功次数")]
            public int SwitchBinderManualModeSuccessCount
            {
                get;
                set;
            }

            [Description("装订机手动模式测试失败次数")]
            public int SwitchBinderManualModeFailCount
            {
                get;
                set;
            }
            //查询装订机模式
            [Description("查询装订机模式测试次数")]
            public int GetBinderModeCount
            {
                // Incremented by hand. SuccessCount rises whenever GetBinderMode returns, whether
                // it reports manual or automatic mode.
                get;
                set;
            }

            [Description("查询装订机模式测试成功次数")]
            public int GetBinderModeSuccessCount
            {
                get;
                set;
            }

            [Description("查询装订机模式测试失败次数")]
            public int GetBinderModeFailCount
            {
                get;
                set;
            }
        }
    }
}
