/*
 * Turns the control's input into two events for the hosting window. A click on btnStartWork, or
 * Enter in txtBarCode, raises InputBarCodeEvent. A click on btnSwitchCOM raises SwitchComEvent.
 * With no subscriber, nothing happens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace testInterface
{
    /// <summary>
    /// UsrCtlBarCodeOpenCom.xaml 的交互逻辑：输入条码（按钮或回车）和打开/关闭串口
    /// </summary>
    public partial class UsrCtlBarCodeOpenCom : UserControl
    {
        public UsrCtlBarCodeOpenCom()
        {
            InitializeComponent();
        }

        //输入条码
        public event InputBarCodeDele InputBarCodeEvent;
        public delegate void InputBarCodeDele(object sender, RoutedEventArgs e);
        private void btnStartWork_Click(object sender, RoutedEventArgs e)
        {
            // With no handler attached, a click or Enter is silently ignored.
            if (InputBarCodeEvent != null)
            {
                InputBarCodeEvent.Invoke(sender, e);
            }
        }

        //扫码枪以回车结束
        private void txtBarCode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Passes btnStartWork as the sender, so handlers see the same sender for Enter as
                // for a click. The KeyEventArgs goes on as the RoutedEventArgs.
                btnStartWork_Click(btnStartWork, e);
            }
        }

        //打开或关闭串口
        public event SwitchComDele SwitchComEvent;
        public delegate void SwitchComDele(object sender, RoutedEventArgs e);
        private void btnSwitchCOM_Click(object sender, RoutedEventArgs e)
        {
            if (SwitchComEvent != null)
            {
                SwitchComEvent.Invoke(sender, e);
            }
        }
    }
}
