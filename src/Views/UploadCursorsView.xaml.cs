using CydeTra.ViewModel;
using System.Windows.Controls;

namespace CydeTra.Views
{
    public partial class UploadCursorsView : UserControl
    {
        /// <summary>
        /// The page opens empty, for a new pack; the Edit commands then fill it with EditCydeTra.
        /// </summary>
        public UploadCursorsView()
        {
            InitializeComponent();
            ((UploadCursorsViewModel)DataContext).EditCydeTra(null);
        }
    }
}
