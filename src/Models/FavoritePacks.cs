/*
 * A named list of packs for display in bindings.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace CydeTra.Models
{
    public class FavoritePacks : ObservableObject
    {
        private List<Pack> _packs;
        public string Name { get; set; }
        public List<Pack> PackList
        {
            get => _packs;
            // Only replacing the whole list notifies bindings. Adding to the List in place does
            // not.
            set { _packs = value; RaisePropertyChanged(() => PackList); }
        }

    }
}
