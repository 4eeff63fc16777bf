// Stand-in for Xceed.Wpf.Toolkit's ChildWindow, WindowControl, WindowState and WindowContainer:
// the in-window panel host that testInterface's MainWindow puts each board test panel in.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.Primitives;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>A content control with a caption shown above its content.</summary>
    public class WindowControl : ContentControl
    {
        static WindowControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowControl), new FrameworkPropertyMetadata(typeof(WindowControl)));
        }

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(WindowControl), new PropertyMetadata(string.Empty));

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }
    }
}

namespace Xceed.Wpf.Toolkit
{
    public enum WindowState
    {
        Closed,
        Open
    }

    /// <summary>A window drawn inside its WindowContainer: Open shows it, Closed hides it; its caption bar's × closes it.</summary>
    public class ChildWindow : WindowControl
    {
        public ChildWindow()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opening or closing here only switches Visibility, while Xceed's ChildWindow also offers
        /// a modal mode and a startup position, which this stub does not have.
        /// </summary>
        public static readonly DependencyProperty WindowStateProperty =
            DependencyProperty.Register("WindowState", typeof(WindowState), typeof(ChildWindow),
                new PropertyMetadata(WindowState.Closed, (d, e) => ((ChildWindow)d).Visibility =
                    (WindowState)e.NewValue == WindowState.Open ? Visibility.Visible : Visibility.Collapsed));

        public WindowState WindowState
        {
            get { return (WindowState)GetValue(WindowStateProperty); }
            set { SetValue(WindowStateProperty, value); }
        }

        public Visibility SaveVisibility { get; set; }

        public Visibility CancelVisibility { get; set; }

        public SizeToContent SizeToContent { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_CloseButton") is Button closeButton)
            {
                closeButton.Click += (sender, e) => Close();
            }
        }

        public event EventHandler<CancelEventArgs> Closing;

        public event EventHandler Closed;

        public void Close()
        {
            CancelEventArgs args = new CancelEventArgs();
            Closing?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }
            WindowState = WindowState.Closed;
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The canvas that holds the ChildWindows.</summary>
    public class WindowContainer : Canvas
    {
    }
}
