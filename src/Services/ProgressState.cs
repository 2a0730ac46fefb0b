using GalaSoft.MvvmLight;

namespace CydeTra.Services
{
    /// <summary>
    /// The progress of a running operation, for bindings.
    /// </summary>
    public class ProgressState : ObservableObject
    {
        private int _value;

        public int Value
        {
            get => _value;
            set => Set(ref _value, value);
        }
    }

    /// <summary>
    /// Hands the main window's progress state to whatever reports progress.
    /// </summary>
    public static class ProgressProvider
    {
        public static ProgressState CurrentState { get; set; }
    }
}
