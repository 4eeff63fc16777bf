/*
 * Fills a window with the running assembly's version and the date Common.GetPe32Time returns for
 * the assembly file.
 */
using System.Reflection;
using System.Windows;
using JuDingPrinter.Common;

namespace testInterface
{
    /// <summary>
    /// VersionInfo.xaml 的交互逻辑：工具的版本和发布日期
    /// </summary>
    public partial class VersionInfo : Window
    {
        public VersionInfo()
        {
            InitializeComponent();
            // Owned by the main window, so WPF keeps it above that window and closes it with it.
            Owner = Application.Current.MainWindow;
            Assembly assembly = Assembly.GetExecutingAssembly();
            lblVersion.Content = "版本：V" + assembly.GetName().Version.ToString();
            lblDate.Content = "发布日期：" + Common.GetPe32Time(assembly.Location).ToString("yyyy-MM-dd");
        }
    }
}
