/*
 * Implements a WPF control that runs a repeated test loop and turns its counters into a text
 * report. The start and stop buttons only raise events, and the host's handlers can then call
 * StartCircleTest or StopCircleTest. StartCircleTest runs CircleTest on a background STA thread,
 * which raises DoRealWorkEvent once per round until the count runs out or isStop is true. The
 * worker thread and the UI share isRunning, isStop and isCircleTesting. StopCircleTest waits on
 * another thread for isRunning to drop before it restores the controls. PrintTestResult formats
 * colon-separated records into the report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;
using JuDingPrinter.Common;

namespace testInterface
{
    /// <summary>
    /// CircleTestUsrCtl.xaml 的交互逻辑
    /// </summary>
    public partial class CircleTestUsrCtl : UserControl
    {
        /// <summary>
        /// CircleTest reads this before each round, and both start methods reset it to false.
        /// Nothing in this control sets it to true, so whoever requests the stop sets it.
        /// </summary>
        public bool isStop = false;
        /// <summary>
        /// StopCircleTest's watcher thread polls this flag, and CircleTest clears it once its loop
        /// exits.
        /// </summary>
        public bool isRunning = false;
        /// <summary>
        /// Holds the planned round count parsed from the combo box, while realTestCount counts the
        /// rounds started so far in the current run.
        /// </summary>
        public int testCount = 0;
        public int realTestCount = 0;

        /// <summary>
        /// True from StartCircleTest until ProcessAfterStopCircleTest. SwitchBtn and
        /// JudgeCirTestingBtnStatus use it to freeze function-button selection during a run.
        /// </summary>
        public bool isCircleTesting = false;

        public CircleTestUsrCtl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills both combo boxes with fixed choices and keeps both buttons disabled until the
        /// circle-test checkbox is checked.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            string[] aryTestTimesSource = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "15", "20", "25", "30", "35", "40", "45", "50", "60", "70", "80", "90", "100", "200", "300", "500", "1000", "2000", "3000", "5000", "10000", "100000", "1000000", "10000000", "100000000" };
            foreach (string aryTimeString in aryTestTimesSource)
            {
                cbboxTesttimes.Items.Add(aryTimeString);
            }

            string[] aryTestIntervalSource = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "15", "20", "25", "30", "35", "40", "45", "50", "60", "70", "80", "90", "100", "120", "150", "180", "200", "240", "300", "360" };
            foreach (string aryTimeString in aryTestIntervalSource) {
                cbboxTestInterval.Items.Add(aryTimeString);
            }

            // Selecting the first entry, "1", means StartCircleTest always finds a SelectedItem to
            // convert to a string.
            cbboxTesttimes.SelectedItem = cbboxTesttimes.Items[0];
            cbboxTestInterval.SelectedItem = cbboxTestInterval.Items[0];
            btnStartTest.IsEnabled = false;
            btnStopTest.IsEnabled = false;
            
        } 

        //开始循环测试
        public event StartCircleTestDele StartCircleTestEvent;
        /// <summary>
        /// The click starts nothing by itself. It only forwards to StartCircleTestEvent, whose
        /// handler can call StartCircleTest.
        /// </summary>
        public delegate void StartCircleTestDele(object sender, RoutedEventArgs e);
        private void btnStartTest_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) checkbox is not equal to
            // false and also raises the event.
            if (chbCirTest.IsChecked == false) { 
                
            }
            else
            {
                if (StartCircleTestEvent != null) {
                    StartCircleTestEvent.Invoke(sender, e);
                }
            }
        }


        //进行实际功能的委托
        public event DoRealWorkDele DoRealWorkEvent;
        /// <summary>
        /// CircleTest invokes this once per round on its worker thread, so handlers run off the UI
        /// thread and must use the dispatcher to touch controls.
        /// </summary>
        public delegate void DoRealWorkDele();

        //停止循环测试
        public event StopCircleTestDele StopCircleTestEvent;
        /// <summary>
        /// CircleTest also raises StopCircleTestEvent, with a null sender and null args, when all
        /// rounds finish, so handlers must accept nulls.
        /// </summary>
        public delegate void StopCircleTestDele(object sender, RoutedEventArgs e);
        private void btnStopTest_Click(object sender, RoutedEventArgs e)
        {
            if (StopCircleTestEvent != null)
            {
                StopCircleTestEvent.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Uses Dispatcher.Invoke so it can be called from the UI thread or from the worker, as
        /// happens when CircleTest raises the stop event after its last round. The controls are
        /// restored only after the current round returns and isRunning drops.
        /// </summary>
        public void StopCircleTest() {
            this.Dispatcher.Invoke(new Action(() =>
            {
                btnStopTest.IsEnabled = false;   
                btnStopTest.Content = "正在停止测试...";
            }));
           // Polling on a separate background thread keeps the UI thread free while a
           // DoRealWorkEvent handler finishes its round. The 1 ms sleep avoids a pure busy spin.
           Thread threadCheckStatus=new Thread(()=>{
               while(isRunning)
               {
                   Thread.Sleep(1);
               }
               this.Dispatcher.Invoke(new Action(() =>
               {
                   ProcessAfterStopCircleTest();
               }));
           });
           threadCheckStatus.IsBackground = true;
           threadCheckStatus.Start();
        }

        /// <summary>
        /// Touches controls directly, so it must run on the UI thread. StopCircleTest dispatches it
        /// there. Clearing isCircleTesting here unlocks function-button selection.
        /// </summary>
        public void ProcessAfterStopCircleTest() { 
            btnStartTest.Content = "开始测试";
            btnStopTest.Content = "停止测试";
            cbboxTesttimes.IsEnabled = true;
            btnStartTest.IsEnabled = true;
            btnStopTest.IsEnabled = false;
            chbSelectAll.IsEnabled = true;
            chbCirTest.IsEnabled = true;
            cbboxTestInterval.IsEnabled = true;
            isCircleTesting = false;
        }

        /// <summary>
        /// Set only by StartCircleTest. PrintTestResult uses it for the start stamp and the total
        /// elapsed time, so a report made without that call shows DateTime's default value.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// Locks the input controls, resets the shared flags, and hands the selected round count to
        /// CircleTest as a string.
        /// </summary>
        public void StartCircleTest() {
            try {
                btnStartTest.Content = "测试中...";
                btnStartTest.IsEnabled = false;
                btnStopTest.IsEnabled = true;
                cbboxTesttimes.IsEnabled = false;
                cbboxTestInterval.IsEnabled = false;
                chbSelectAll.IsEnabled = false;
                chbCirTest.IsEnabled = false;
                // Set before the thread starts, so a stop request made before the first round
                // begins waits until the worker has seen isStop and cleared the flag.
                isRunning = true;
                isStop = false;
                isCircleTesting = true;
                startTime = DateTime.Now;
                Thread threadStart = new Thread(CircleTest);
                // An STA apartment lets DoRealWorkEvent handlers create COM or WPF objects that
                // need a single-threaded apartment. Marking the thread as background stops it from
                // keeping the process alive at exit.
                threadStart.SetApartmentState(ApartmentState.STA);
                threadStart.IsBackground = true;
                threadStart.Start(cbboxTesttimes.SelectedItem.ToString());
            } catch (Exception ex) {
                MessageBox.Show("循环测试出错：" + ex.Message);
            }
        }

        public delegate void CircleTestDele(object param);

        /// <summary>
        /// Runs a caller-supplied routine in place of CircleTest. It changes fewer controls than
        /// StartCircleTest and leaves isRunning, isCircleTesting and startTime unchanged.
        /// </summary>
        public void StartCircleTest2(CircleTestDele fun)
        {
            try
            {
                btnStartTest.Content = "测试中...";
                btnStopTest.IsEnabled = true;
                cbboxTesttimes.IsEnabled = false;
                isStop = false;
                // CircleTestDele takes one object and returns void, which matches
                // ParameterizedThreadStart, so fun.Invoke can be passed to the thread directly.
                Thread threadStart = new Thread(fun.Invoke);
                threadStart.IsBackground = true;
                threadStart.Start(cbboxTesttimes.SelectedItem.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show("循环测试出错：" + ex.Message);
            }
        }

        /// <summary>
        /// Example with param "3": the label first shows 0 done and 3 left. Each pass decrements
        /// the count and then shows 1/2, 2/1 and 3/0. The fourth check fails because 0 &gt; 0 is
        /// false. isStop is tested only between rounds, so a stop waits for the current handler to
        /// return.
        /// </summary>
        private void CircleTest(object param)
        {
            // This local shadows the field. The field keeps the planned total while the local
            // counts down.
            int testCount = int.Parse(param.ToString());
            this.testCount = testCount;
            realTestCount = 0;
            JuDingPrinter.Common.Common.SetBtnText(btnStartTest,"测试中(做" + realTestCount.ToString() + ",剩" + testCount.ToString() + ")");
            while (testCount-- > 0 && !isStop)
            {
                realTestCount++;
                JuDingPrinter.Common.Common.SetBtnText(btnStartTest, "测试中(做" + realTestCount.ToString() + ",剩" + testCount.ToString() + ")");
                
                // Set before each round (StartCircleTest already set it for the run) so
                // StopCircleTest's watcher keeps waiting while a round is in progress. It is
                // cleared only after the loop exits.
                isRunning = true;
                //进行实际功能测试
                if (DoRealWorkEvent != null) {
                    DoRealWorkEvent.Invoke();
                }
            }
            // Cleared before the stop event is raised, so a handler that calls StopCircleTest
            // finds its watcher restoring the controls right away.
            isRunning = false;
            // After an isStop exit the stop was already requested elsewhere, so the event is
            // raised only when every round has completed.
            if (!isStop)
            {
                if (StopCircleTestEvent != null)
                {
                    StopCircleTestEvent.Invoke(null, null);
                }
            }
        }

        /// <summary>
        /// Each entry is split on ':', with field 1 as the value and field 2 as the label. A
        /// non-string entry throws InvalidCastException, and fewer than three fields throws
        /// IndexOutOfRangeException. The actual-round record sets testTimes, so a time record of
        /// 250 with testTimes 10 prints 25. With no such record, the float division gives Infinity,
        /// or NaN for 0/0, instead of throwing.
        /// </summary>
        public string PrintTestResult(ArrayList arrResult)
        {
            StringBuilder msg = new StringBuilder();
            bool isSucceedZero = false;
            bool isFailedZero = false;
            bool isTestTimeZero = false;
            bool isHardWareError = false;

            int testTimes = 0;
            int funcNo=0;
            msg.Append("==============循环测试结果=============\r\n");
            msg.Append("开始时间：" + startTime.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n");
            foreach (string str in arrResult)
            {
                string[] temp = str.Split(':');
                if (temp[2] == "计划测试轮数" || temp[2] == "实际测试轮数")
                {
                    msg.Append(temp[2] + "：" + temp[1] + "\r\n");
                    if (temp[2] == "实际测试轮数")
                    {
                        msg.Append("\r\n");
                        testTimes = int.Parse(temp[1]);
                    }
                }
                else if (temp[2].EndsWith("测试次数"))
                {
                    // A count record starts a new function. It resets the per-function flags and
                    // numbers the line, so records are read in the order count, success, failure,
                    // time.
                    isSucceedZero = false;
                    isFailedZero = false;
                    isTestTimeZero = false;
                    msg.Append("（" + (++funcNo).ToString() + "）");
                    msg.Append(temp[2] + "：" + temp[1]);
                    if (temp[1] == "0")
                    {
                        isTestTimeZero = true;
                    }
                }
                else if (temp[2].EndsWith("测试成功次数"))
                {
                    msg.Append(" 成功次数：" + temp[1]);
                    if (temp[1] == "0")
                    {
                        isSucceedZero = true;
                    }
                }
                else if (temp[2].EndsWith("测试失败次数"))
                {
                    msg.Append(" 失败次数：" + temp[1] + "\r\n");
                    if (temp[1] == "0")
                    {
                        isFailedZero = true;
                    }
                }
                else if (temp[2].EndsWith("测试耗时"))
                {
                    msg.Append("接口平均耗时(毫秒)：" + float.Parse(temp[1]) / testTimes + "\r\n");
                    if (temp[1] == "0")
                    {
                        isFailedZero = true;
                    }
                }

                // Checked after every record against the current function's flags. Once set, the
                // flag stays set, so a single function with zero successes and zero failures but a
                // non-zero count adds the warning even if later functions pass.
                if (isSucceedZero && isFailedZero && !isTestTimeZero)
                {
                    isHardWareError = true;
                }
            }
            if (isHardWareError)
            {
                string warningMsg = "==============警告信息=============\r\n";
                warningMsg += "硬件板子通讯异常！\r\n请检查硬件板子是否连接好或模块是否安装！\r\n具体错误可查看GlobalErrorLog目录下的日志！\r\n";
                msg.Append(warningMsg);
            }
            msg.Append("\r\n结束时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n");
            // Elapsed milliseconds since startTime are cast to int before they are formatted.
            msg.Append("测试总耗时：" + JuDingPrinter.Common.Common.GetTestTime((int)(DateTime.Now - startTime).TotalMilliseconds) + "\r\n");
            msg.Append("==============循环测试结束=============\r\n");
            return msg.ToString();
        }

        /// <summary>
        /// Reports only functions named in arrFuncs. The function name is the label text before its
        /// first "测试", so "AB测试次数" gives "AB". The EndsWith test runs first, which guarantees
        /// IndexOf finds the marker. Unlisted functions are skipped entirely, warning flags
        /// included.
        /// </summary>
        public string PrintTestResult(ArrayList arrResult,ArrayList arrFuncs)
        {
            StringBuilder msg = new StringBuilder();
            bool isSucceedZero = false;
            bool isFailedZero = false;
            bool isTestTimeZero = false;
            bool isHardWareError = false;

            int testTimes = 0;
            int funcNo = 0;
            msg.Append("==============循环测试结果=============\r\n");
            msg.Append("开始时间：" + startTime.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n");
            foreach (string str in arrResult)
            {
                string[] temp = str.Split(':');
                if (temp[2] == "计划测试轮数" || temp[2] == "实际测试轮数")
                {
                    msg.Append(temp[2] + "：" + temp[1] + "\r\n");
                    if (temp[2] == "实际测试轮数")
                    {
                        msg.Append("\r\n");
                        testTimes = int.Parse(temp[1]);
                    }
                }
                else if (temp[2].EndsWith("测试次数") && arrFuncs.Contains(temp[2].Substring(0,temp[2].IndexOf("测试"))))
                {
                    isSucceedZero = false;
                    isFailedZero = false;
                    isTestTimeZero = false;
                    msg.Append("（" + (++funcNo).ToString() + "）");
                    msg.Append(temp[2].Substring(0, temp[2].IndexOf("测试")) + "->次数：" + temp[1]);
                    if (temp[1] == "0")
                    {
                        isTestTimeZero = true;
                    }
                }
                else if (temp[2].EndsWith("测试成功次数") && arrFuncs.Contains(temp[2].Substring(0, temp[2].IndexOf("测试"))))
                {
                    msg.Append("， 成功：" + temp[1]);
                    if (temp[1] == "0")
                    {
                        isSucceedZero = true;
                    }
                }
                else if (temp[2].EndsWith("测试失败次数") && arrFuncs.Contains(temp[2].Substring(0, temp[2].IndexOf("测试"))))
                {
                    msg.Append("， 失败：" + temp[1] + "， ");
                    if (temp[1] == "0")
                    {
                        isFailedZero = true;
                    }
                }
                else if (temp[2].EndsWith("测试耗时") && arrFuncs.Contains(temp[2].Substring(0, temp[2].IndexOf("测试"))))
                {
                    msg.Append("平均耗时(毫秒)：" + float.Parse(temp[1]) / testTimes + "\r\n");
                    if (temp[1] == "0")
                    {
                        isFailedZero = true;
                    }
                }

                if (isSucceedZero && isFailedZero && !isTestTimeZero)
                {
                    isHardWareError = true;
                }
            }
            if (isHardWareError)
            {
                string warningMsg = "==============警告信息=============\r\n";
                warningMsg += "硬件板子通讯异常！\r\n请检查硬件板子是否连接好或模块是否安装！\r\n具体错误可查看GlobalErrorLog目录下的日志！\r\n";
                msg.Append(warningMsg);
            }
            msg.Append("\r\n结束时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n");
            msg.Append("测试总耗时：" + JuDingPrinter.Common.Common.GetTestTime((int)(DateTime.Now - startTime).TotalMilliseconds) + "\r\n");
            msg.Append("==============循环测试结束=============\r\n");
            return msg.ToString();
        }

        #region 全选和全消

        //更改方法选择状态（全选或全消）
        public event SelectAllDele SelectAllEvent;
        /// <summary>
        /// SelectAllEvent is raised with a null sender and null args, both from the select-all
        /// checkbox and when circle test is checked.
        /// </summary>
        public delegate void SelectAllDele(object sender, RoutedEventArgs e);
        private void chbSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            //全消
            if (UnSelectAllEvent != null) {
                UnSelectAllEvent.Invoke(null, null);
            }
        }

        public event UnSelectAllDele UnSelectAllEvent;
        public delegate void UnSelectAllDele(object sender, RoutedEventArgs e);

        /// <summary>
        /// Setting chbSelectAll.IsChecked to true raises its Checked handler if it was unchecked,
        /// so one click can raise SelectAllEvent twice.
        /// </summary>
        private void chbCirTest_Checked(object sender, RoutedEventArgs e)
        {
            btnStartTest.IsEnabled = true;
            chbSelectAll.IsEnabled = true;
            cbboxTesttimes.IsEnabled = true;
            chbSelectAll.IsEnabled = true;
            btnStopTest.IsEnabled = true;
            chbSelectAll.IsChecked = true;
            //全选
            if (SelectAllEvent != null) {
                SelectAllEvent.Invoke(null, null);
            }
        }

        /// <summary>
        /// Unchecking select-all here raises its Unchecked handler if it was checked, so
        /// UnSelectAllEvent can be raised twice.
        /// </summary>
        private void chbCirTest_UnChecked(object sender, RoutedEventArgs e)
        {
            btnStartTest.IsEnabled = false;
            chbSelectAll.IsEnabled = false;
            cbboxTesttimes.IsEnabled = false;
            chbSelectAll.IsEnabled = false;
            btnStopTest.IsEnabled = false;
            chbSelectAll.IsChecked = false;
            //全消
            if (UnSelectAllEvent != null)
            {
                UnSelectAllEvent.Invoke(null, null);
            }
        }

        public delegate void StopCircleTestDeleFunc(object param);
        private void chbSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            if (SelectAllEvent != null)
            {
                SelectAllEvent.Invoke(null, null);
            }
        }

        /// <summary>
        /// Checks Contains first, so the list never holds the same button twice.
        /// </summary>
        public void AddToList(List<Button> list, Button btn) {
            if (!list.Contains(btn)) {
                list.Add(btn);
            }
        }

        public void RemoveFromList(List<Button> list, Button btn) {
            if (list.Contains(btn))
            {
                list.Remove(btn);
            }
        }

        public bool ListExist(List<Button> list, Button btn) {
            if (list.Contains(btn))
            {
                return true;
            }
            return false;
        }

        //判断全选全消按键状态
        public bool SwitchBtn(List<Button> list, Button btn) {
            // Returns false when circle test is off or a run is in progress. Otherwise it returns
            // true, either after a notice when select-all is on or after toggling the button's
            // selection and keeping the list matched to it.
            if (AutoTestCommon.GetCheckBoxValue(chbCirTest)) {
                if (this.isCircleTesting)
                {
                    return false;
                }

                if (AutoTestCommon.GetCheckBoxValue(chbSelectAll))
                {
                    MessageBox.Show("目前是循环测试全部功能模式！如需单独测试，请取消'循环测试'\r\n如需选择测试一部分，则取消'全部测试'！");
                    return true;
                }
                else
                {
                    if (!AutoTestCommon.IsBtnSelected(btn))
                    {
                        AutoTestCommon.SelectBtn(btn);
                        if (!ListExist(list, btn))
                        {
                            AddToList(list, btn);
                        }
                    }
                    else
                    {
                        AutoTestCommon.UnSelectBtn(btn);
                        if (ListExist(list, btn))
                        {
                            RemoveFromList(list, btn);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// During a run, reselects any listed button that appears unselected, so the selection
        /// cannot be dropped mid-test. Outside a run it does nothing.
        /// </summary>
        public void JudgeCirTestingBtnStatus(List<Button> list, Button btn) {
            if (this.isCircleTesting)
            {
                if (ListExist(list, btn)) {
                    if (!AutoTestCommon.IsBtnSelected(btn))
                    {
                        AutoTestCommon.SelectBtn(btn);
                    }
                }
            }
        }
        #endregion
    }
}
