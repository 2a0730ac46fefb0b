/*
 * Drives a delete confirmation popup through one open flag. The show command opens it, and the
 * confirm and cancel commands both close it. The view binds to the flag and to the three commands.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CydeTra.ViewModel
{
    public class DeleteButtonPackViewModel : ViewModelBase
    {
        private bool _isPopupOpen;
        /// <summary>
        /// Set raises PropertyChanged only when the value actually changes, so opening an already
        /// open popup notifies nothing.
        /// </summary>
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => Set(ref _isPopupOpen, value);
        }

        public ICommand ShowDeletePopupCommand { get; private set; }
        public ICommand ConfirmDeleteCommand { get; private set; }
        public ICommand CancelDeleteCommand { get; private set; }

        /// <summary>
        /// Each command is created without a canExecute check, so all three stay enabled.
        /// </summary>
        public DeleteButtonPackViewModel()
        {
            ShowDeletePopupCommand = new RelayCommand(OnDelete);
            ConfirmDeleteCommand = new RelayCommand(OnConfirmDelete);
            CancelDeleteCommand = new RelayCommand(OnCancelDelete);
        }

        private void OnDelete()
        {
            // Show the popup
            IsPopupOpen = true;
        }

        private void OnConfirmDelete()
        {
            // Close the popup
            IsPopupOpen = false;
        }

        private void OnCancelDelete()
        {
            // Close the popup
            IsPopupOpen = false;
        }
    }
}
