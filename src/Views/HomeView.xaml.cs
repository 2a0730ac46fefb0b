/*
 * Code-behind for the home page; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace CydeTra.Views
{
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
