/*
 * Hosts one hardware test tool at a time inside ChildContainer, chosen from a combo box that is
 * filled from dictVersions. On load, config.ini's [Tool] Version and IsSelect decide which tool
 * opens automatically and whether the user may change it; Version may be a dictVersions key such
 * as "17" or a tool name. Choosing a tool first force-closes any open child, then creates the
 * matching child window, records its handle under the tool name and resizes the main window around
 * it. The static version string is shared by loading, selection, closing and handle lookup. The
 * remaining handlers are standalone tests: a checksum frame, a list of printer commands and a
 * serial-port stress run.
 */
using JuDingPrinter;
using JuDingPrinter.CommandRequest;
using JuDingPrinter.Common;
using JuDingPrinter.Data;
using JuDingPrinter.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using ThreadState = System.Threading.ThreadState;
using MessageBox = System.Windows.MessageBox;

namespace testInterface
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 变量
        /// <summary>
        /// Holds the value read from config.ini, then the tool name it maps to, then each name
        /// picked in the combo box; being static, it is shared by every MainWindow instance.
        /// </summary>
        static string version = string.Empty;
        /// <summary>
        /// Sent to a child's recorded handle just before that child is closed; SendMessage does not
        /// return until the target window has handled it.
        /// </summary>
        static int WM_CLOSE_CHILD = 0xAA;//关闭子窗口消息码
        #endregion

        #region 引用系统窗体API
        /// <summary>
        /// 获取当前活动窗口句柄
        /// </summary>
        /// <returns></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// 发送消息给某窗口
        /// </summary>
        /// <returns></returns>
        [DllImport("User32.dll")]
        public static extern int SendMessage(
        IntPtr wnd,
        // handle to destination window
        int msg,
        // message
        IntPtr wP,
        // first message parameter
        IntPtr lP // second message parameter
        );
        #endregion

        /// <summary>
        /// Size reported by the current child tool; the selection handler copies it here and sizes
        /// the window and ChildContainer from it.
        /// </summary>
        public double childWidth;
        public double childHeight;
        /// <summary>
        /// config.ini is looked for next to the executable, not in the current working directory.
        /// </summary>
        string configFilePath = AppDomain.CurrentDomain.BaseDirectory + "config.ini";

        /// <summary>
        /// Taken only by HasActiveChild while it walks the child list.
        /// </summary>
        object lock_obj = new object();
        /// <summary>
        /// ForceCloseChildWindow empties this map before every new selection, so each tool name is
        /// added at most once and Add never meets a duplicate key.
        /// </summary>
        Dictionary<string, IntPtr> dictChildHwnds = new Dictionary<string, IntPtr>();//版本名称、子窗口句柄
        /// <summary>
        /// "1" lets the user change tools (combo box and reset button enabled); any other value
        /// locks them. It comes from IsSelect in config.ini, defaults to "0", and is forced to "1"
        /// when the file or its Version entry is missing.
        /// </summary>
        string isSelect = string.Empty;//是否手动选择文件
        /// <summary>
        /// Keys are the numbers config.ini's Version may hold; values are the exact combo-box texts
        /// that the selection handler's switch matches, so a renamed value must also be renamed in
        /// its case. Key "0" is the placeholder and opens no tool.
        /// </summary>
        Dictionary<string, string> dictVersions = new Dictionary<string, string>()//下拉框控件的version对应的版本名称
        {
            { "0" ,"请选择" },
            { "1" ,"Bejing_Obrorio"}, 
            { "2" ,"Beijing_Obrorio_BothSideLedCtl" }, 
            { "3" ,"FXP_2" },
            { "4" ,"HQ450"}, 
            { "5" ,"HQ_508"}, 
            { "6" ,"NewInterface(电路板硬件通用操作接口)"}, 
            { "7" ,"SDP_2"}, 
            { "8" ,"SDP_2C"}, 
            { "9" ,"SDP_2D"}, 
            { "10" ,"SDP_3"}, 
            { "11" ,"SDP_3C"}, 
            { "12" ,"SDP_7A_1_0"}, 
            { "13" ,"SDP_7A_1_1(兼容1.0版本)"}, 
            { "14" ,"SDP_7B"}, 
            { "15" ,"SDP_7D(兼容两侧LED电路板和SDP_8D电路板)"}, 
            { "16" ,"SDP_7D_HW(南沙工厂治具测试)"}, 
            { "17" ,"SDP_8"}, 
            { "18" ,"SDP_8_new(Ixvonex机器)"}, 
            { "19" ,"SDP_8B(兼容2.0版本)"}, 
            { "20" ,"SDP_8B_2"}
        };

        /// <summary>
        /// Wires the close confirmation and fills the combo box; the initial selection is made
        /// later by Window_Loaded.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);

            // Items are added by enumerating this dictionary, and the rest of the window treats
            // Items[0] as the placeholder, so it must stay the first entry.
            foreach (KeyValuePair<string, string> line in dictVersions)
            {
                cbboxVersion.Items.Add(line.Value);
            }
        }

        /// <summary>
        /// Reports whether any hosted child is in the Open state; any exception while walking the
        /// list is swallowed and reads as false.
        /// </summary>
        private bool HasActiveChild()
        {
            try
            {
                lock (lock_obj)
                {
                    foreach (ChildWindow child in ChildContainer.Children)
                    {
                        // 检查子窗口是否是激活状态
                        if (child.WindowState == Xceed.Wpf.Toolkit.WindowState.Open)
                        {
                            return true;
                        }
                    }
                }

            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the first child in the Open state, or null when there is none; unlike
        /// HasActiveChild, it takes no lock and lets exceptions through.
        /// </summary>
        private ChildWindow GetActiveChild()
        {
            foreach (ChildWindow child in ChildContainer.Children)
            {
                // 检查子窗口是否是激活状态
                if (child.WindowState == Xceed.Wpf.Toolkit.WindowState.Open)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Asks for confirmation on every close and prefixes a warning when a test tool is still
        /// open; answering No cancels the close, and Yes lets it proceed without touching the
        /// children.
        /// </summary>
        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string str = string.Empty;
            if (this.HasActiveChild())
            {
                str = "有打开的测试工具窗体！！！";
            }
            MessageBoxResult result = MessageBox.Show(str + "确定要关闭?", "提示", MessageBoxButton.YesNo);

            if (result == MessageBoxResult.No)
            { e.Cancel = true; }
            else
            {
            }
        }

        /// <summary>
        /// Restores the tool choice from config.ini: reads Version and IsSelect, sets the locks,
        /// maps a numeric Version to its name, and opens that tool through the selection handler.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The title shows the assembly version and a build date that Common.GetPe32Time
                // reads from the executable file.
                this.Title = "电路板硬件功能测试工具 版本：V" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + " 发布日期：" + Common.GetPe32Time(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString("yyyy-MM-dd");

                // The drop-down is closed at this point, so the selection handler ignores this
                // change.
                cbboxVersion.SelectedItem = cbboxVersion.Items[0];
               
                // Without config.ini, version keeps its prior value and no tool is matched below,
                // so the user has to pick one.
                if (!File.Exists(configFilePath))
                {
                    MessageBox.Show("config.ini配置文件不存在！需手动选择测试工具版本！");
                    isSelect = "1";
                }
                else
                {
                    IniFile ini = new IniFile(configFilePath);
                    version = ini.ReadIniData("Tool", "Version");
                    isSelect = ini.ReadIniData("Tool", "IsSelect");
                    // A missing IsSelect entry locks the tool choice.
                    if (string.IsNullOrEmpty(isSelect))
                    {
                        isSelect = "0";
                    }
                    
                    if (string.IsNullOrEmpty(version))
                    {
                        MessageBox.Show("config.ini配置文件中Version参数为空！需手动选择测试工具版本！");
                        isSelect = "1";
                    }
                }

                // These enabled states can still be overridden below, because a matched tool
                // disables the combo box again.
                if (isSelect == "1")
                {
                    btnReset.IsEnabled = true;
                    cbboxVersion.IsEnabled = true;
                }
                else
                {
                    btnReset.IsEnabled = false;
                    cbboxVersion.IsEnabled = false;
                }


                // Translates a numeric key to its tool name; for example, Version=17 becomes
                // "SDP_8". A value that is already a name matches no key and passes through
                // unchanged.
                foreach (KeyValuePair<string, string> line in dictVersions)
                {
                    if (version == line.Key)
                    {
                        version = line.Value;
                        break;
                    }
                }

                // Selects the item whose text equals the tool name; with no match nothing opens
                // and the states above stand. Version=0 maps to the placeholder, which matches
                // item 0 but is rejected by the handler, so no child opens and the combo box still
                // ends disabled.
                for (int i = 0; i < cbboxVersion.Items.Count; i++)
                {
                    if (version == cbboxVersion.Items[i].ToString().Trim())
                    {
                        // This assignment fires SelectionChanged while the drop-down is closed, so
                        // that event does nothing; the explicit call below, made while
                        // IsDropDownOpen is briefly true, passes the handler's guard and opens the
                        // tool.
                        cbboxVersion.SelectedItem = cbboxVersion.Items[i];

                        cbboxVersion.IsDropDownOpen = true; //保证，首次SelectionChanged触发，第二次不触发
                        this.cbboxVersion_SelectionChanged(null, null);
                        cbboxVersion.IsDropDownOpen = false;

                        // After a match, the combo box is locked whatever IsSelect said; when
                        // btnReset is enabled, it can unlock it.
                        cbboxVersion.IsEnabled = false;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure during loading is only reported; the window stays open with whatever
                // state was set before the failure.
                MessageBox.Show("执行Window_Loaded函数出错：" + ex.Message);
            }
        }

        /// <summary>
        /// Only shows a fixed message box.
        /// </summary>
        private void Test_StartCircleTestEvent(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("开始了");
        }
        /// <summary>
        /// 强制关闭所有子窗体
        /// </summary>
        private void ForceCloseChildWindow()
        {
            // For each child, the handle stored under the current version name is looked up and
            // sent the close message, and the child is closed after a 100 ms pause. The selection
            // handler hosts at most one child, so this is the handle of the tool being replaced.
            foreach (ChildWindow child in ChildContainer.Children)
            {
                IntPtr hwnd = GetChildHwnd(version);

                //发关闭子窗口消息
                if (hwnd != IntPtr.Zero)
                {
                    SendMessage(hwnd, WM_CLOSE_CHILD, IntPtr.Zero, IntPtr.Zero);
                }
                // The pause runs on the UI thread and blocks it for 100 ms per child.
                Thread.Sleep(100);
                child.Close();//关闭测试子窗体
            }
            // Clearing the handle map lets the next selection add the same tool name again.
            dictChildHwnds.Clear();
            ChildContainer.Children.Clear();//关闭全部子窗口
            Common.FlushMemory();
        }

        private void cbboxVersion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try 
	        {
                // Acts only while the drop-down is open and a real tool is selected; selection
                // changes made in code while the drop-down is closed, and the placeholder, are
                // ignored.
                if (cbboxVersion.IsDropDownOpen && !(cbboxVersion.SelectedItem == cbboxVersion.Items[0]))
                {
                    // This must come first, because it clears dictChildHwnds before the case below
                    // adds the new name to it.
                    this.ForceCloseChildWindow();                  

                    ChildWindow childWindow = null;
                    version = cbboxVersion.SelectedItem.ToString().Trim();

                    // Each case creates the tool window, sets its instance field to itself, stores
                    // its childHwnd under the selected name, and copies its size. Every
                    // non-placeholder name in dictVersions has a case, and the two SDP_7D entries
                    // use the Bejing_Obrorio_Independ classes. A name without a case leaves
                    // childWindow null, and the resulting NullReferenceException is caught and
                    // shown below.
                    switch (version)
                    {
                        case "SDP_8":
                            childWindow = new SDP_8();
                            (childWindow as SDP_8).instance = (childWindow as SDP_8);

                            dictChildHwnds.Add(version, (childWindow as SDP_8).childHwnd);

                            this.childWidth = (childWindow as SDP_8).childWidth;
                            this.childHeight = (childWindow as SDP_8).childHeight;
                            break;
                        case "SDP_8_new(Ixvonex机器)":
                            childWindow = new SDP_8_new();
                            (childWindow as SDP_8_new).instance = (childWindow as SDP_8_new);

                            dictChildHwnds.Add(version, (childWindow as SDP_8_new).childHwnd);

                            this.childWidth = (childWindow as SDP_8_new).childWidth;
                            this.childHeight = (childWindow as SDP_8_new).childHeight;
                            break;
                        case "SDP_8B(兼容2.0版本)":
                            childWindow = new SDP_8B();
                            (childWindow as SDP_8B).instance = (childWindow as SDP_8B);

                            dictChildHwnds.Add(version, (childWindow as SDP_8B).childHwnd);

                            this.childWidth = (childWindow as SDP_8B).childWidth;
                            this.childHeight = (childWindow as SDP_8B).childHeight;
                            break;
                        case "SDP_8B_2":
                            childWindow = new SDP_8B_2();
                            (childWindow as SDP_8B_2).instance = (childWindow as SDP_8B_2);

                            dictChildHwnds.Add(version, (childWindow as SDP_8B_2).childHwnd);

                            this.childWidth = (childWindow as SDP_8B_2).childWidth;
                            this.childHeight = (childWindow as SDP_8B_2).childHeight;
                            break;
                        case "SDP_3":
                            childWindow = new SDP_3();
                            (childWindow as SDP_3).instance = (childWindow as SDP_3);

                            dictChildHwnds.Add(version, (childWindow as SDP_3).childHwnd);

                            this.childWidth = (childWindow as SDP_3).childWidth;
                            this.childHeight = (childWindow as SDP_3).childHeight;
                            break;
                        case "SDP_3C":
                            childWindow = new SDP_3C();
                            (childWindow as SDP_3C).instance = (childWindow as SDP_3C);

                            dictChildHwnds.Add(version, (childWindow as SDP_3C).childHwnd);

                            this.childWidth = (childWindow as SDP_3C).childWidth;
                            this.childHeight = (childWindow as SDP_3C).childHeight;
                            break;
                        case "SDP_2C":
                            childWindow = new SDP_2C();
                            (childWindow as SDP_2C).instance = (childWindow as SDP_2C);

                            dictChildHwnds.Add(version, (childWindow as SDP_2C).childHwnd);

                            this.childWidth = (childWindow as SDP_2C).childWidth;
                            this.childHeight = (childWindow as SDP_2C).childHeight;
                            break;
                        case "SDP_2":
                            childWindow = new SDP_2();
                            (childWindow as SDP_2).instance = (childWindow as SDP_2);

                            dictChildHwnds.Add(version, (childWindow as SDP_2).childHwnd);

                            this.childWidth = (childWindow as SDP_2).childWidth;
                            this.childHeight = (childWindow as SDP_2).childHeight;
                            break;
                        case "SDP_2D":
                            childWindow = new SDP_2D();
                            (childWindow as SDP_2D).instance = (childWindow as SDP_2D);

                            dictChildHwnds.Add(version, (childWindow as SDP_2D).childHwnd);

                            this.childWidth = (childWindow as SDP_2D).childWidth;
                            this.childHeight = (childWindow as SDP_2D).childHeight;
                            break;

                        case "FXP_2":
                            childWindow = new FXP_2();
                            (childWindow as FXP_2).instance = (childWindow as FXP_2);

                            dictChildHwnds.Add(version, (childWindow as FXP_2).childHwnd);

                            this.childWidth = (childWindow as FXP_2).childWidth;
                            this.childHeight = (childWindow as FXP_2).childHeight;
                            break;
                        case "Bejing_Obrorio":
                            childWindow = new Bejing_Obrorio();
                            (childWindow as Bejing_Obrorio).instance = (childWindow as Bejing_Obrorio);

                            dictChildHwnds.Add(version, (childWindow as Bejing_Obrorio).childHwnd);

                            this.childWidth = (childWindow as Bejing_Obrorio).childWidth;
                            this.childHeight = (childWindow as Bejing_Obrorio).childHeight;
                            break;

                        case "SDP_7D(兼容两侧LED电路板和SDP_8D电路板)":
                            childWindow = new Bejing_Obrorio_Independ();
                            (childWindow as Bejing_Obrorio_Independ).instance = (childWindow as Bejing_Obrorio_Independ);

                            dictChildHwnds.Add(version, (childWindow as Bejing_Obrorio_Independ).childHwnd);

                            this.childWidth = (childWindow as Bejing_Obrorio_Independ).childWidth;
                            this.childHeight = (childWindow as Bejing_Obrorio_Independ).childHeight;
                            break;
                        case "SDP_7D_HW(南沙工厂治具测试)":
                            childWindow = new Bejing_Obrorio_Independ_TestHW();
                            (childWindow as Bejing_Obrorio_Independ_TestHW).instance = (childWindow as Bejing_Obrorio_Independ_TestHW);

                            dictChildHwnds.Add(version, (childWindow as Bejing_Obrorio_Independ_TestHW).childHwnd);

                            this.childWidth = (childWindow as Bejing_Obrorio_Independ_TestHW).childWidth;
                            this.childHeight = (childWindow as Bejing_Obrorio_Independ_TestHW).childHeight;
                            break;
                        case "Beijing_Obrorio_BothSideLedCtl":
                            childWindow = new Beijing_Obrorio_BothSideLedCtl();
                            (childWindow as Beijing_Obrorio_BothSideLedCtl).instance = (childWindow as Beijing_Obrorio_BothSideLedCtl);

                            dictChildHwnds.Add(version, (childWindow as Beijing_Obrorio_BothSideLedCtl).childHwnd);

                            this.childWidth = (childWindow as Beijing_Obrorio_BothSideLedCtl).childWidth;
                            this.childHeight = (childWindow as Beijing_Obrorio_BothSideLedCtl).childHeight;
                            break;
                        case "HQ450":
                            childWindow = new HQ450();
                            (childWindow as HQ450).instance = (childWindow as HQ450);

                            dictChildHwnds.Add(version, (childWindow as HQ450).childHwnd);

                            this.childWidth = (childWindow as HQ450).childWidth;
                            this.childHeight = (childWindow as HQ450).childHeight;
                            break;
                        case "HQ_508":
                            childWindow = new HQ_508();
                            (childWindow as HQ_508).instance = (childWindow as HQ_508);

                            dictChildHwnds.Add(version, (childWindow as HQ_508).childHwnd);

                            this.childWidth = (childWindow as HQ_508).childWidth;
                            this.childHeight = (childWindow as HQ_508).childHeight;
                            break;
                        case "SDP_7B":
                            childWindow = new SDP_7B();
                            (childWindow as SDP_7B).instance = (childWindow as SDP_7B);

                            dictChildHwnds.Add(version, (childWindow as SDP_7B).childHwnd);

                            this.childWidth = (childWindow as SDP_7B).childWidth;
                            this.childHeight = (childWindow as SDP_7B).childHeight;
                            break;
                        case "SDP_7A_1_0":
                            childWindow = new SDP_7A_1_0();
                            (childWindow as SDP_7A_1_0).instance = (childWindow as SDP_7A_1_0);

                            dictChildHwnds.Add(version, (childWindow as SDP_7A_1_0).childHwnd);

                            this.childWidth = (childWindow as SDP_7A_1_0).childWidth;
                            this.childHeight = (childWindow as SDP_7A_1_0).childHeight;
                            break;
                        case "SDP_7A_1_1(兼容1.0版本)":
                            childWindow = new SDP_7A_1_1();
                            (childWindow as SDP_7A_1_1).instance = (childWindow as SDP_7A_1_1);

                            dictChildHwnds.Add(version, (childWindow as SDP_7A_1_1).childHwnd);

                            this.childWidth = (childWindow as SDP_7A_1_1).childWidth;
                            this.childHeight = (childWindow as SDP_7A_1_1).childHeight;
                            break;
                        case "NewInterface(电路板硬件通用操作接口)":
                            childWindow = new NewInterface();
                            (childWindow as NewInterface).instance = (childWindow as NewInterface);

                            dictChildHwnds.Add(version, (childWindow as NewInterface).childHwnd);

                            this.childWidth = (childWindow as NewInterface).childWidth;
                            this.childHeight = (childWindow as NewInterface).childHeight;
                            break;
                    }
                 
                    // The Open state is also what HasActiveChild and GetActiveChild look for.
                    childWindow.WindowState = Xceed.Wpf.Toolkit.WindowState.Open;
                    ChildContainer.Children.Add(childWindow);

                    // Fixed margins are added to the child's size; for example, an 800×600 child
                    // gives an 820×690 window.
                    this.Width = this.childWidth + 20;
                    this.Height = this.childHeight + 90;
                    this.ChildContainer.Width = this.childWidth;
                    this.ChildContainer.Height = this.childHeight;
                    // Locks the choice until btnReset enables the combo box again.
                    cbboxVersion.IsEnabled = false;
                }
	        }
	        catch (Exception ex)
	        {
                MessageBox.Show("执行cbboxVersion_SelectionChanged函数出错：" + ex.Message);
	        }
        }

        /// <summary>
        /// Linear scan for an exact, case-sensitive key match; IntPtr.Zero means no handle was
        /// recorded, and ForceCloseChildWindow then skips SendMessage.
        /// </summary>
        private IntPtr GetChildHwnd(string version)
        {
            foreach (string key in dictChildHwnds.Keys)
            {
                if (key == version)
                {
                    return dictChildHwnds[key];
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Closes every child, returns to the placeholder, and opens the drop-down, so that the
        /// user's next pick passes the selection handler's guard; the placeholder selection itself
        /// happens while the drop-down is still closed and is ignored.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ForceCloseChildWindow();
                cbboxVersion.IsEnabled = true;
                cbboxVersion.SelectedItem = cbboxVersion.Items[0];

                cbboxVersion.IsDropDownOpen = true;

            }
            catch (Exception ex)
            {
                MessageBox.Show("执行btnReset_Click函数出错：" + ex.Message);
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Builds a 9-byte frame whose byte 7 is the low 8 bits of the sum of bytes 0 to 6,
            // then shows that checksum in decimal; nothing is sent.
            byte[] cmd = new byte[9];
            cmd[0] = 0x84;
            cmd[1] = 0x25;
            cmd[2] = 0x16;
            cmd[3] = 0x73;
            cmd[4] = 0x00;
            cmd[5] = 0x01;
            cmd[6] = 0x01;
            // Worked example: 0x84+0x25+0x16+0x73+0x00+0x01+0x01 = 308, and the byte cast keeps
            // 308 − 256 = 52 (0x34) in the default unchecked context.
            cmd[7] = (byte)(cmd[0] + cmd[1] + cmd[2] + cmd[3] + cmd[4] + cmd[5] + cmd[6]);
            cmd[8] = 0x88;

            MessageBox.Show(cmd[7].ToString());
        }

        private void button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        ///新接口大圆测试
        /// </summary>
        private void btnNewInterfaceTest_Click(object sender, RoutedEventArgs e)
        {
           // Sends each command string through a new JuDingPrinterClass in array order and
           // collects one block of Message, items and Result per reply, shown together at the end.
           // An exception on any command, including a null reply, stops the run and shows only
           // that exception's message, so the text gathered so far is not shown.
           try
            {
                IJuDingPrinter jdp = new JuDingPrinterClass();
                // Each command is written as five hyphen-separated two-digit hex fields, and the
                // order here is the order in which they are sent.
                string[] cmds ={ "01-01-00-00-00", 
                "01-09-00-00-00", 
                "01-04-09-00-00", 
                "01-0C-01-01-00",
                "01-0C-01-02-00",
                "01-0D-01-00-00",
                "02-0B-01-01-00",
                "02-0B-01-02-00",
                "04-02-02-00-00",
                "02-01-01-01-00",
                "02-01-01-02-00",
                "02-01-02-01-00",
                "02-01-02-02-00",
            };

                RetVal retVal = null;
                List<Item> list = null;
                string str = "";
                string items = "";

                for (int i = 0; i < cmds.Length; i++)
                {
                    retVal = jdp.SendCmd(cmds[i]);
                    list = retVal.Data;
                    // Each reply's line holds only its own items; a reply with no Data still
                    // adds its Message and Result.
                    items = "";
                    if (list != null)
                    {
                        foreach (Item item in list)
                        {
                            items += " Name = " + item.Name + ", No = " + item.No + ", State = " + item.State.ToString() + ", Value = " + item.Value;
                        }
                    }
                    str += "消息：" + retVal.Message + "\r\n数据：" + items + "\r\n结果：" + retVal.Result.ToString() + "\r\n";
                }

                MessageBox.Show(str);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #region 测试快速终止串口

        /// <summary>
        /// 操作串口线程对象
        /// </summary>
        static readonly object LckCom = new object();

        /// <summary>
        /// Stress test of one serial port: opens COM5 at 9600 baud, then starts a new background
        /// thread every 10 ms while countdown runs from 3000 down to 0. Each thread waits for
        /// LckCom, sends one frame, logs the reply to com_test_&lt;date&gt;.log and aborts itself,
        /// while start errors go to com_err_&lt;date&gt;.log.
        /// </summary>
        private void btnTestQuickWriteCom_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                byte[][] findCOMCmdArray ={ new byte[]{0x4E, 0xEA, 0x00, 0xAC, 0xFF, 0x02, 0xFF, 0xFF, 0x0D },
                                           new byte[]{0x4E, 0xEA, 0x01, 0xAC, 0xFF, 0x02, 0x11, 0x11, 0x0D }};

                byte[][] ctlAllExportLedCmdArray ={  new byte[]{0x4E, 0xEA, 0x00, 0xAC, 0x11, 0x02, 0xE1, 0xFF, 0x0D },
                                                    new byte[]{0x4E, 0xEA, 0x00, 0xAC, 0x22, 0x02, 0x1E, 0xFF, 0x0D },
                                                    new byte[]{0x4E, 0xEA, 0x01, 0xAC, 0xAA, 0x02, 0x00, 0x00, 0x0D },
                                                    new byte[]{0x4E, 0xEA, 0x01, 0xAC, 0xAA, 0x02, 0xFF, 0xFF, 0x0D } };

                string path = "com_test_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                string errPath = "com_err_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";

                SerialClass theCom = new SerialClass("COM5", 9600);
                // A failed open is retried once, and only two failures in a row end the test.
                bool opened = theCom.openPort();
                if (opened == false)
                {
                    opened = theCom.openPort();
                    if (opened == false)
                    {
                        MessageBox.Show("打开串口失败");
                        return;
                    }
                }
                int countdown = 3000;

                byte[] recvbuf = new byte[9];

                int i = 0;

                Thread th = null;
                // With the >= test, countdown takes the values 3000 down to 0, so 3001 threads are
                // started in all.
                while (countdown >= 0)
                {
                    try
                    {
                        // The body names its own thread through Thread.CurrentThread, not through
                        // th, which the loop reassigns to newer threads.
                        th = new Thread(new ThreadStart((() =>
                        {
                            try
                            {
                                lock (LckCom)
                                {

                                    // The counter is incremented under LckCom, so each logged
                                    // count is distinct even though all threads share the captured
                                    // i.
                                    i++;

                                    JuDingPrinter.log.WriteLog(path, "执行次数: " + i.ToString());

                                    JuDingPrinter.log.WriteLog(path, "线程:" + Thread.CurrentThread.ManagedThreadId.ToString() + "  =>发送 " + Common.ByteToHexString(findCOMCmdArray[0]));
                                    // All threads share recvbuf, so each reply overwrites the
                                    // last. The wait is 200.
                                    theCom.SendCommand(ctlAllExportLedCmdArray[0], ref recvbuf, 200);
                                    JuDingPrinter.log.WriteLog(path, "线程:" + Thread.CurrentThread.ManagedThreadId.ToString() + "  =>接收 " + Common.ByteToHexString(recvbuf));

                                    // Abort raises ThreadAbortException inside the lock; the lock
                                    // is released as the exception leaves the lock statement, the
                                    // catch below logs it, and the exception is raised again when
                                    // that catch ends, which ends the thread.
                                    Thread.CurrentThread.Abort();

                                }
                            }
                            catch (System.Threading.ThreadAbortException te)
                            {
                                JuDingPrinter.log.WriteLog(path, "线程:" + Thread.CurrentThread.ManagedThreadId.ToString() + " 结束异常：" + te.Message);
                            }
                            catch (Exception ee)
                            {
                                JuDingPrinter.log.WriteLog(path, "异常：" + ee.Message);
                            }
                        })));


                        // Background threads do not keep the process alive if it exits while they
                        // are still waiting for the lock.
                        th.IsBackground = true;
                        th.Start();
                    }
                    catch (ThreadStartException eee)
                    {
                        JuDingPrinter.log.WriteLog(errPath, "线程:" + th.ManagedThreadId.ToString() + " 开始异常：" + eee.Message);
                    }
                    catch (Exception eee)
                    {
                        JuDingPrinter.log.WriteLog(errPath, "while循环 线程（" + th.ManagedThreadId.ToString() + "）异常:" + eee.Message);
                    }

                    // The 10 ms pause only paces thread creation; the threads themselves may queue
                    // much longer on LckCom.
                    Thread.Sleep(10);

                    countdown--;
                }

                // Shown once all threads have been started, not when they finish, because no
                // thread is joined.
                MessageBox.Show("测试结束");

            }
            catch (ThreadAbortException te)
            {
                MessageBox.Show("线程终止异常：" + te.ToString());
            }
            catch (ThreadInterruptedException te)
            {
                MessageBox.Show("线程中断异常：" + te.ToString());
            }
            catch (Exception ee)
            {
                MessageBox.Show("串口异常：" + ee.ToString());
            }
        }
        #endregion

        private void btnVersion_Click(object sender, RoutedEventArgs e)
        {
            // Each click creates and shows another VersionInfo window without blocking the main
            // window.
            VersionInfo versionInfo = new VersionInfo();
            versionInfo.Show();
        }
    }
}
