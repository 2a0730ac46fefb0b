/*
 * Code-behind that only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace CydeTra.Views
{
    public partial class FavoriteView : UserControl
    {
        public FavoriteView()
        {
            InitializeComponent();
        }
    }
}
