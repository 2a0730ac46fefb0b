/*
 * View model for packs of one cursor type.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace CydeTra.Models
{
    public class ViewCursorByType : ViewModelBase
    {
        private ObservableCollection<Pack> _packs;
        public string NameType { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
       

        public ObservableCollection<Pack> Packs
        {
            get => _packs; set
            {
                // Set would also skip an identical reference, so this early return adds nothing
                // beyond the same check.
                if (_packs == value)
                    return;
                Set(ref _packs, value);
            }
        }

        public ObservableCollection<CursorInfo> CursorByTypeCollection { get; set; }

        /// <summary>
        /// Both collections start empty, so bindings never see null. Id starts at
        /// Enums.CursorType.Unknown until it is assigned.
        /// </summary>
        public ViewCursorByType()
        {
            NameType = string.Empty;
            Url = string.Empty;
            Id = (int)Enums.CursorType.Unknown;
            Packs = new ObservableCollection<Pack>();
            CursorByTypeCollection = new ObservableCollection<CursorInfo>();
        }
    }
}
