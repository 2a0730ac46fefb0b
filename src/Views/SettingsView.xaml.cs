/*
 * Code-behind for the settings page. Its Save handler takes the MainViewModel from the page's
 * DataContext and writes every setting to the registry. It then applies the start-with-Windows
 * choice, the language and the notification switch from the static SettingsApp values.
 */
using CydeTra.Models;
using CydeTra.Services;
using CydeTra.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace CydeTra.Views
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        // Stores the settings and applies them as MainViewModel does at start.
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The cast throws unless the page's DataContext is a MainViewModel.
            var mainViewModel = (MainViewModel)DataContext;
            mainViewModel.registryService.WriteAllToRegistry();
            mainViewModel.registryService.RegisterInStartup(SettingsApp.IsRunAtWindows);
            // Building a new MultilingualService is what applies the chosen language; the settings
            // tests show its constructor switching the UI culture.
            mainViewModel.multilingualService = new MultilingualService(SettingsApp.Language);
            NotificationService.EnableNotification(!SettingsApp.IsUnsubscribeFromNotifications);
        }
    }
}
