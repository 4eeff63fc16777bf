/*
 * The control's code does one thing: a click on btnClean clears lbMsg, discarding every message
 * shown so far.
 */
using System.Windows;
using System.Windows.Controls;

namespace testInterface
{
    /// <summary>
    /// UsrCtlShowMsg.xaml 的交互逻辑：消息显示区，lbMsg 显示每个功能的结果，btnClean 清空
    /// </summary>
    public partial class UsrCtlShowMsg : UserControl
    {
        public UsrCtlShowMsg()
        {
            InitializeComponent();
        }

        private void btnClean_Click(object sender, RoutedEventArgs e)
        {
            lbMsg.Clear();
        }
    }
}
