using GalaSoft.MvvmLight;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using CydeTra.Views;
using System.Windows.Forms;
using System;
using CommonServiceLocator;
using CydeTra.Models;
using System.Diagnostics;
using CydeTra.Services;
using GalaSoft.MvvmLight.Messaging;
using Application = System.Windows.Application;
using Window = System.Windows.Window;
using UserControl = System.Windows.Controls.UserControl;

namespace CydeTra.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc snippet</strong> to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private WindowState _windowState;
        public  string      _status;
        private UserControl _contentWorkArea;
        public MultilingualService multilingualService;

        public void ChangeProgress(int val)
        {
            ProgressProvider.CurrentState.Value = val;
        }

        public WindowState WindowState
        {
            get => _windowState;
            set => Set(ref _windowState, value);
        }

        public string Status
        {
            get => _status;
            set => Set(ref _status, value);

        }

        /// <summary>
        /// Gets the user control property.
        /// </summary>
        public UserControl ContentWorkArea
        {
            get => _contentWorkArea;
            set => Set(ref _contentWorkArea, value);
        }

        /// <summary>
        /// Gets the hidden to tray command.
        /// </summary>
        public RelayCommand HiddenToTrayCommand { get; private set; }

        /// <summary>
        /// Gets the maximize to screen command.
        /// </summary>
        public RelayCommand ToggleMaximizeCommand { get; private set; }

        /// <summary>
        /// Gets the hidden to main window command.
        /// </summary>
        public RelayCommand MinimizeWindowCommand { get; private set; }

        /// <summary>
        /// Gets the open settings page command.
        /// </summary>
        public RelayCommand OpenSettingsPageCommand { get; private set; }

        /// <summary>
        /// Gets the open favorite page command.
        /// </summary>
        public RelayCommand OpenFavoritePageCommand { get; private set; }

        public RelayCommand DefaultCursorCommand { get; private set; }

        /// <summary>
        /// Gets the open home page command.
        /// </summary>
        public RelayCommand OpenHomePageCommand { get; private set; }

        /// <summary>
        /// Gets the open upload cursor page command.
        /// </summary>
        public RelayCommand UploadCursorCommand { get; private set; }

        /// <summary>
        /// Gets the open HelpArticle command.
        /// </summary>
        public RelayCommand OpenHowToUseLinkCommand { get; private set; }

        /// <summary>
        /// Gets the open MouseDoubleClick command.
        /// </summary>
        public RelayCommand MouseDoubleClickCommand { get; private set; }

        /// <summary>
        /// Gets the open LinkCollection command.
        /// </summary>
        public RelayCommand OpenLinkCollectionCommand { get; private set; }

        /// <summary>
        /// Gets the open LinkCreator command.
        /// </summary>
        public RelayCommand OpenLinkCreatorCommand { get; private set; }

        /// <summary>
        /// Gets the open LinkConstructor command.
        /// </summary>
        public RelayCommand OpenLinkConstructorCommand { get; private set; }

        /// <summary>
        /// Gets the open OpenLinkWebSite command.
        /// </summary>
        public RelayCommand OpenLinkWebSiteCommand { get; private set; }

        /// <summary>
        /// Gets the progress state of the finding file process.
        /// Can be Unknown at the start of the operation and valid when it completes.
        /// </summary>
        public ProgressState Progress { get; } = new ProgressState();

        public RegistryService registryService = new RegistryService();
        public StorageService  storageService = new StorageService();

        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel()
        {
            ContentWorkArea = new HomeView();

            OpenSettingsPageCommand = new RelayCommand(OpenSettingsPage);
            OpenFavoritePageCommand = new RelayCommand(OpenFavoritePage);
            OpenHomePageCommand     = new RelayCommand(OpenHomePage);
            DefaultCursorCommand    = new RelayCommand(DefaultCursor);

            HiddenToTrayCommand      = new RelayCommand(HiddenToTray);
            MouseDoubleClickCommand  = new RelayCommand(MouseDoubleClick);
            UploadCursorCommand      = new RelayCommand(UploadCursor);
            ToggleMaximizeCommand    = new RelayCommand(ToggleMaximize);
            OpenHowToUseLinkCommand  = new RelayCommand(() => OpenUrl("https://cursors.example/how-to-use"));
            OpenLinkCreatorCommand   = new RelayCommand(() => OpenUrl("https://cursors.example/cursor-creator"));
            OpenLinkConstructorCommand = new RelayCommand(() => OpenUrl("https://cursors.example/constructor"));
            OpenLinkWebSiteCommand   = new RelayCommand(() => OpenUrl("https://cursors.example/"));
            MinimizeWindowCommand    = new RelayCommand(MinimizeWindow);

            registryService.ReadAllFromRegistry();

            if (SettingsApp.NameApplication == null) registryService.WriteAllStartupToRegistry();
            registryService.RegisterInStartup(SettingsApp.IsRunAtWindows);

            multilingualService = new MultilingualService(SettingsApp.Language);
            NotificationService.EnableNotification(!SettingsApp.IsUnsubscribeFromNotifications);
            ProgressProvider.CurrentState = Progress;

            // Подписываемся на сообщения
            Messenger.Default.Register<NotificationMessage>(this, OnNotificationReceived);
            Messenger.Default.Register<NotificationMessage<Pack>>(this, OnPackMessageReceived);
        }

        private void OnPackMessageReceived(NotificationMessage<Pack> message)
        {
            var database = ServiceLocator.Current.GetInstance<CCDataBase>().database;
            Pack pack = message.Content;
            if (message.Notification == "ApplyPackCommand")
            {
                registryService.SetCydeTra(storageService.LoadPack(pack.Path, true).Pack.Cursors.Normal);
                registryService.SetDefaultCursor();
                ServiceLocator.Current.GetInstance<HomeViewModel>().setDefaultCursorPack();
                pack.IsActive = true;
                database.Execute("UPDATE packs SET IsActive=1 WHERE Id=?", pack.Id);
            }
            else if (message.Notification == "DeletePackCommand")
            {
                storageService.DeletePackFromFolder(pack.Path);
                database.Delete<Pack>(pack.Id);
                ServiceLocator.Current.GetInstance<HomeViewModel>().CollectionFilling();
                Messenger.Default.Send(new NotificationMessage("PackUpdated"));
            }
        }

        private void OnNotificationReceived(NotificationMessage message)
        {
            // Обработка полученного сообщения
            if (message.Notification == "ShowFavoritePageView")
            {
                // Открытие страницы favorite
                OpenFavoritePage();
            }
        }

        private void OpenUrl(string url)
        {
            System.Diagnostics.Process.Start(url);
        }

        private void OpenSettingsPage()
        {
            if (!(ContentWorkArea is SettingsView))
            {
                ContentWorkArea = new SettingsView();
            }
        }

        private void OpenFavoritePage()
        {
            ServiceLocator.Current.GetInstance<HomeViewModel>().CollectionOnlyFavorites();

            ContentWorkArea = new FavoriteView();
        }

        private void DefaultCursor()
        {
            SettingsApp.CursorSize = "2";
            ServiceLocator.Current.GetInstance<HomeViewModel>().setDefaultCursorPack();
            registryService.SetCydeTra(new CursorType());
            registryService.SetDefaultCursor();
        }

        private void HiddenToTray()
        {
            Application.Current.MainWindow.Visibility = Visibility.Hidden;
            Application.Current.MainWindow.ShowInTaskbar = false;
            MainWindow._notifyIcon.Visible = true;
        }

        private void ToggleMaximize()
        {
            var window = Application.Current.MainWindow;
            if (window != null)
            {
                if (window.WindowState == WindowState.Maximized)
                {
                    SystemCommands.RestoreWindow(window);
                }
                else
                {
                    SystemCommands.MaximizeWindow(window);
                }
            }
        }

        private void MinimizeWindow()
        {
            var window = Application.Current.MainWindow;
            if (window != null)
            {
                SystemCommands.MinimizeWindow(window);
            }
        }

        private void MouseDoubleClick()
        {
            Application.Current.MainWindow.WindowState = WindowState.Normal;
            Application.Current.MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Application.Current.MainWindow.Width = 960;
            // WindowStartupLocation counts only before the first Show: a shown window is centred here.
            Application.Current.MainWindow.Left = SystemParameters.WorkArea.Left + (SystemParameters.WorkArea.Width - Application.Current.MainWindow.Width) / 2;
            Application.Current.MainWindow.Top = SystemParameters.WorkArea.Top + (SystemParameters.WorkArea.Height - Application.Current.MainWindow.Height) / 2;
        }

        public void OpenHomePage()
        {
            if (!(ContentWorkArea is HomeView))
            {
                ContentWorkArea = new HomeView();
            }
        }

        private void UploadCursor()
        {
            ContentWorkArea = new UploadCursorsView();
        }
    }

    public class MyItem
    {
        public int Value { get; set; }
        public string Name { get; set; }
    }
}
