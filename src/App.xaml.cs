/*
 * The program's start, one instance only. App.xaml builds the view model locator. A second start
 * hands its arguments to the running program and ends; the first starts the socket server, imports
 * the pack folders and shows the main window.
 */
using CommonServiceLocator;
using CydeTra.Services;
using CydeTra.Services.Sockets;
using CydeTra.ViewModel;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Windows;
using WebSocketSharp.Server;

namespace CydeTra
{
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// The socket server listens on ws://127.0.0.1:SocketPort/SocketPath for the cursor web site.
        /// </summary>
        public const int SocketPort = 7890;
        public const string SocketPath = "/cydetra";

        private Mutex _instanceMutex;
        private WebSocketServer _server;

        protected override void OnStartup(StartupEventArgs e)
        {
            _instanceMutex = new Mutex(true, "CydeTra.SingleInstance", out bool isFirstInstance);
            if (!isFirstInstance)
            {
                // MainWindow's title finds it even while it is hidden in the tray.
                IntPtr window = UnsafeNative.FindWindow(null, "CydeTra");
                if (window != IntPtr.Zero)
                {
                    UnsafeNative.SendMessage(window, string.Join(" ", e.Args));
                }
                Shutdown();
                return;
            }
            base.OnStartup(e);
            // App.xaml's resources are made at their first lookup: the locator sets ServiceLocator's provider.
            FindResource("Locator");

            _server = new WebSocketServer(IPAddress.Loopback, SocketPort);
            _server.AddWebSocketService(SocketPath, () => new MyWebSocket(_server));
            _server.Start();

            ServiceLocator.Current.GetInstance<HomeViewModel>().RefillDataAll();

            MainWindow = new MainWindow();
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _server?.Stop();
            base.OnExit(e);
        }

        /// <summary>
        /// A second start's arguments arrived: the running program comes forward.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            ((MainWindow)MainWindow).RestoreFromTray();
            return true;
        }
    }
}
