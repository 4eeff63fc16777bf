namespace testInterface
{
    using Microsoft.VisualBasic.ApplicationServices;
    using System.Windows;

    /// <summary>
    /// Keeps one copy of the tool running: the first copy runs the WPF application with MainWindow,
    /// a second copy only brings that window forward.
    /// </summary>
    public class SingleInstanceApplicationWrapper : WindowsFormsApplicationBase
    {
        private MainWindow window;

        public SingleInstanceApplicationWrapper()
        {
            this.IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            Application app = new Application();
            window = new MainWindow();
            app.Run(window);
            return false;
        }

        /// <summary>Raised in the first copy when another copy starts; the window is brought forward on its own thread.</summary>
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
            window.Dispatcher.Invoke(new System.Action(() =>
            {
                if (window.WindowState == System.Windows.WindowState.Minimized)
                {
                    window.WindowState = System.Windows.WindowState.Normal;
                }
                window.Activate();
            }));
        }
    }
}
