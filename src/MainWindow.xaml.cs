/*
 * The window keeps a tray icon for when it is hidden, and a message hook through which a second
 * start of the program reaches it. RestoreFromTray is the single way back to view: the icon's
 * double-click calls it directly, and the hook calls it through App. The hook can only be attached
 * once the window has a native handle.
 */
using CydeTra.Services;
using System;
using System.Windows;
using System.Windows.Interop;
using NotifyIcon = System.Windows.Forms.NotifyIcon;

namespace CydeTra
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The tray icon that MainViewModel.HiddenToTray shows; a double-click on it brings the window back.
        /// </summary>
        public static NotifyIcon _notifyIcon;

        public MainWindow()
        {
            InitializeComponent();
            // The icon is created after InitializeComponent, so its tooltip takes the title that
            // the XAML sets.
            _notifyIcon = new NotifyIcon { Icon = Properties.Resources.app, Text = Title };
            _notifyIcon.DoubleClick += (sender, e) => RestoreFromTray();
            // Disposing the icon when the window closes takes it out of the tray.
            Closed += (sender, e) => _notifyIcon.Dispose();
        }

        public void RestoreFromTray()
        {
            // Once the window is back in view, the tray icon is hidden.
            _notifyIcon.Visible = false;
            Show();
            ShowInTaskbar = true;
            // A minimized window would stay minimized after Show, so its state is set back to
            // Normal.
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            Activate();
            // The native call also asks Windows to bring the window to the foreground.
            UnsafeNative.SetForegroundWindow(new WindowInteropHelper(this).Handle);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The handle only exists from this point on, so the hook cannot be added earlier, for
            // example in the constructor.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        // A second start sends its arguments as WM_COPYDATA; answering TRUE (1) tells it they arrived.
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            string text = UnsafeNative.GetMessage(msg, lParam);
            if (text != null)
            {
                ((App)Application.Current).SignalExternalCommandLineArgs(new[] { text });
                handled = true;
                return new IntPtr(1);
            }
            // Every other message stays unhandled, so WPF processes it as usual.
            return IntPtr.Zero;
        }
    }
}
