/*
 * Shows the favorite packs stored in the database one page at a time. The list can be narrowed by
 * a name search and an optional collection, and is ordered by each pack's AddedTime. Any change to
 * SelectedCollection, SearchText, SortOrder or CurrentPage reruns FilterPacks. FilterPacks
 * rebuilds the query, recomputes TotalPages and refills the one Packs collection in place.
 * Collections holds only collections that have at least one pack. A "PackUpdated" message on the
 * default Messenger triggers the same reload the constructor performs, so other view models keep
 * this page current by sending it.
 */
using CydeTra.Models;
using CydeTra.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Animation;
using SQLiteNetExtensions.Extensions;
using CydeTra.Services;

namespace CydeTra.ViewModel
{
    public class ApiResponse
    {
        public List<Product> data { get; set; }
    }
    
    public class Product
    {
        public int id { get; set; }
        public Attributes attributes { get; set; }
    }

    public class Attributes
    {
        public string name { get; set; }
        public string short_description { get; set; }
        public string link_chrome { get; set; }
        public string link_edge { get; set; }

    }


    public class FavoriteCursorsViewModel : ViewModelBase
    {
        /// <summary>
        /// Every query here goes through the wrapper's database member.
        /// </summary>
        private readonly CCDataBase _database;

        private ObservableCollection<Collection> _collections;
        private Collection _selectedCollection;

        private ObservableCollection<Pack> _packs;
        private int _totalPages;

        /// <summary>
        /// FilterPacks tests only for "Desc"; any other value, "Asc" included, sorts oldest first.
        /// </summary>
        public List<string> SortOptions { get { return _sortOptions; } }

        public ObservableCollection<Collection> Collections
        {
            get { return _collections; }
            // There is no equality check, so every assignment notifies bindings, even when the
            // same list is set again.
            set {
                _collections = value;
                RaisePropertyChanged("Packs");
                RaisePropertyChanged("Collections");
            }
        }
        public Collection SelectedCollection
        {
            get { return _selectedCollection; }
            set
            {
                // Set returns true only on a real change. The page is then reset so the new filter
                // starts at its first page. If CurrentPage was not already 1, its setter runs
                // FilterPacks as well, so the query can run twice.
                if (Set(ref _selectedCollection, value))
                {
                    CurrentPage = 1;
                    FilterPacks();
                }
            }
        }
        public ObservableCollection<Pack> Packs
        {
            get { return _packs; }
            // FilterPacks never calls this setter; it clears and refills the existing collection.
            set { 
                _packs = value;
                RaisePropertyChanged("Packs");
                RaisePropertyChanged("IsPacks");
            }
        }
        public int CurrentPage
        {
            get { return _currentPage; }
            set {
                // No range check is done here; GoToNextPage, GoToPreviousPage and GoToPage keep
                // the value between 1 and TotalPages.
                if (Set(ref _currentPage, value))
                {
                    FilterPacks();
                    RaisePropertyChanged("Packs");
                    RaisePropertyChanged("IsFirstPage");
                    RaisePropertyChanged("IsLastPage");
                    RaisePropertyChanged("IsPacks");
                }
            }
        }

        public RelayCommand GoToNextPageCommand { get; private set; }
        public RelayCommand GoToPreviousPageCommand { get; private set; }
        public RelayCommand<int> GoToPageCommand { get; private set; }
        public RelayCommand<string> SearchCommand { get; private set; }
        public RelayCommand ClearSearchCommand { get; private set; }
        public RelayCommand ClearFiltersCommand { get; private set; }

        public int TotalPages
        {
            get { return _totalPages; }
            set
            {
                // Set notifies only TotalPages; FilterPacks raises IsShowPagination afterwards.
                Set(ref _totalPages, value);
            }
        }

        private string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if(Set(ref _searchText, value))
                {
                    // Non-empty text asks, through the "ShowFavoritePageView" message, for this
                    // page to be shown, and sets IsSearch. Setting empty text leaves IsSearch as
                    // it was, so ClearFilters resets it explicitly.
                    if (!String.IsNullOrEmpty(_searchText))
                    {
                        Messenger.Default.Send(new NotificationMessage("ShowFavoritePageView"));
                        IsSearch = true;
                    }

                    CurrentPage = 1;
                    FilterPacks();
                }
            }
        }

        private List<string> _sortOptions = new List<string>() { "Desc", "Asc" };

        private string _sortOrder = "Desc";
        public string SortOrder
        {
            get { return  _sortOrder; }
            set {
                if (Set(ref _sortOrder, value))
                {
                    RaisePropertyChanged("Packs");
                    FilterPacks();
                }
            }
        }

        private bool _isSearch = false;
        public bool IsSearch
        {
            get { return _isSearch; }
            set { Set(ref _isSearch, value); }
        }

        private int _currentPage = 1;
        /// <summary>
        /// Page size for both FilterPacks and CalculateTotalPages. For example, 40 matches give
        /// Math.Ceiling(40 / 18.0) = 3 pages, and the third page holds 4 packs.
        /// </summary>
        private int _itemsPerPage = 18;

        public FavoriteCursorsViewModel(CCDataBase database)
        {
            _database = database;

            // This must come before FilterPacks runs, because FilterPacks calls Packs.Clear().
            Packs = new ObservableCollection<Pack>();
            ClearFiltersCommand = new RelayCommand(ClearFilters);
            GoToNextPageCommand = new RelayCommand(GoToNextPage);
            GoToPreviousPageCommand = new RelayCommand(GoToPreviousPage);
            GoToPageCommand = new RelayCommand<int>(GoToPage);
            // The argument is ignored; the search uses whatever SearchText is bound.
            SearchCommand = new RelayCommand<string>((searchText) =>
            {
                FilterPacks();
            });
            // Clearing the search resets every filter, not just the text.
            ClearSearchCommand = new RelayCommand(ClearFilters);

            // FilterPacks, which runs last, overwrites this unfiltered page count with the count
            // for the current filters.
            CalculateTotalPages();
            LoadCollections();
            FilterPacks();

            Messenger.Default.Register<NotificationMessage>(this, OnNotificationReceived);
        }

        private void OnNotificationReceived(NotificationMessage message)
        {
            // Every other notification is ignored.
            if (message.Notification == "PackUpdated")
            {
                CalculateTotalPages();
                LoadCollections();
                FilterPacks();
            }
        }

        private void ClearFilters()
        {
            // Each setter here may already run FilterPacks. The final call still refreshes the
            // list when every value was already at its default and no setter fired.
            SelectedCollection = null;
            SortOrder = "Desc";
            CurrentPage = 1;
            SearchText = String.Empty;
            IsSearch = false;
            FilterPacks();
        }

        /// <summary>
        /// Rebuilds the page from the database each time. The query starts from favorites and adds
        /// the search, collection and ordering steps in turn. It is counted before paging and then
        /// cut to one page.
        /// </summary>
        private void FilterPacks()
        {
            var filteredPacks = _database.database.Table<Pack>().Where(pack => pack.IsFavorite).AsQueryable();

            if (!string.IsNullOrEmpty(SearchText))
            {
                // Both sides are lowercased, so "Arrow" matches a pack named "Blue ARROWS".
                filteredPacks = filteredPacks.Where(pack => pack.Name.ToLower().Contains(SearchText.ToLower()));
            }

            if (SelectedCollection != null)
            {
                filteredPacks = filteredPacks.Where(pack => pack.CollectionId == SelectedCollection.Id);
            }

            if (SortOrder == "Desc")
            {
                filteredPacks = filteredPacks.OrderByDescending(pack => pack.AddedTime);
            }
            else
            {
                filteredPacks = filteredPacks.OrderBy(pack => pack.AddedTime);
            }

            // The cast to double keeps the fraction, so 37 matches give 37 / 18 = 2.06, which
            // rounds up to 3 pages. Zero matches give 0 pages.
            TotalPages = (int)Math.Ceiling((double)filteredPacks.Count() / _itemsPerPage);

            // Rows before the current page are skipped. On page 2, Skip(18).Take(18) yields
            // matches 19 to 36. A CurrentPage above TotalPages yields an empty page.
            filteredPacks = filteredPacks.Skip((CurrentPage - 1) * _itemsPerPage).Take(_itemsPerPage);

            var packs = filteredPacks.ToList();

            // The same instance is refilled, so the Packs setter never runs. That is why the
            // derived properties are raised by hand below.
            Packs.Clear();
            foreach (var packRecord in packs)
            {
                Packs.Add(packRecord);
            }

            RaisePropertyChanged("Packs");
            RaisePropertyChanged("IsPacks");
            RaisePropertyChanged("IsPacksEmpty");
            RaisePropertyChanged("TotalPages");
            RaisePropertyChanged("IsShowPagination");
        }

        private void ApplyPagination(List<Pack> packs)
        {
            // Дополнительный код для отображения выбранной страницы пагинации
            // Например, разбиение packs по страницам и вывод выбранной страницы
            Packs = new ObservableCollection<Pack>(packs.Skip((CurrentPage - 1) * 10).Take(10));
        }

        private void CalculateTotalPages()
        {
            // This counts every favorite and ignores the search and collection filters.
            int totalPacks = _database.database.Table<Pack>().Count(pack => pack.IsFavorite);
            TotalPages = (int)Math.Ceiling((double)totalPacks / _itemsPerPage);
        }
        private void LoadCollections()
        {
            // GetAllWithChildren loads each collection together with its related Packs.
            // Collections with no packs are then dropped in memory.
            var collections = _database.database.GetAllWithChildren<Collection>().Where(collection =>
            {
                return collection.Packs != null && collection.Packs.Count > 0;
            }).ToList();

            Collections = new ObservableCollection<Collection>(collections);
        }

        private void GoToNextPage()
        {
            if (CurrentPage < TotalPages)
            {
                CurrentPage++;
            }
        }

        private void GoToPreviousPage()
        {
            if (CurrentPage > 1)
            {
                CurrentPage--;
            }
        }

        private void GoToPage(int page)
        {
            // A page outside 1..TotalPages is ignored. With TotalPages at 0, no page is accepted.
            if (page >= 1 && page <= TotalPages)
            {
                CurrentPage = page;
            }
        }

        public bool IsFirstPage
        {
            get { return CurrentPage == 1; }
        }

        public bool IsLastPage
        {
            get { return CurrentPage == TotalPages; }
        }
        public bool IsPacks
        {
            get
            {
                return Packs != null && Packs.Count > 0;
            }
        }
        public bool IsPacksEmpty
        {
            get
            {
                return Packs == null || Packs.Count == 0;
            }
        }

        /// <summary>
        /// Pagination stays hidden while all matches fit on one page, which means 18 or fewer.
        /// </summary>
        public bool IsShowPagination
        {
            get
            {
                return TotalPages > 1;
            }
        }
    }
}
