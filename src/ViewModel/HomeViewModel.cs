/*
 * Backs the home screen. It shows the six most recently added packs and the collections that
 * contain packs, and offers commands to apply, edit, delete, favorite or open a pack. Data comes
 * from the shared database wrapper and from pack folders read through StorageService. Changes are
 * announced on the default Messenger: "ApplyPackCommand" and "DeletePackCommand" carry the pack
 * for a handler to act on, and "PackUpdated" makes FavoriteCursorsViewModel reload. Other view
 * models are reached through the service locator, to switch the main content area to the upload
 * view for editing and to keep the favorites page's Packs in step. RefillData imports a single
 * pack folder into the database.
 */
using CydeTra.Models;
using CydeTra.Services;
using CydeTra.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;
using Newtonsoft.Json;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Resources;

namespace CydeTra.ViewModel
{
    public class HomeViewModel : ViewModelBase
    {
        /// <summary>
        /// Only CollectionOnlyFavorites fills this. DeleteCursor reaches RemoveFromCollection,
        /// which enumerates it, so it must be set before a pack is deleted.
        /// </summary>
        public ObservableCollection<ViewCursorByType> mViewCursorByTypeCollection;
        private ObservableCollection<Product> _productList;
        private ObservableCollection<Pack> _latestPacks;
        private ObservableCollection<Collection> _collections;
        /// <summary>
        /// Each instance creates its own StorageService, which is used for every folder read and
        /// delete.
        /// </summary>
        private readonly StorageService storageService = new StorageService();
        private readonly CCDataBase _database;
        private Pack _currentPack;
        
        public ObservableCollection<ViewCursorByType> ViewCursorByTypeCollection
        {
            get { return mViewCursorByTypeCollection; }
            set
            {
                if (mViewCursorByTypeCollection == value)
                    return;

                Set(ref mViewCursorByTypeCollection, value);
            }
        }
        public ObservableCollection<Product> ProductList
        {
            get { return _productList; }
            set { 
                _productList = value; 
                RaisePropertyChanged("ProductList");
            }
        }
        public ObservableCollection<Pack> LatestPacks
        {
            get { return _latestPacks; }
            set { 
                _latestPacks = value;  
                RaisePropertyChanged("LatestPacks");
            }
        }
        public ObservableCollection<Collection> Collections
        {
            get { return _collections; }
            set { 
                _collections = value;
                RaisePropertyChanged("Collections");
            }
        }
        /// <summary>
        /// Each command takes an object and casts it to Pack, or to string for OpenUrlCommand. A
        /// parameter of any other type throws InvalidCastException.
        /// </summary>
        public RelayCommand<object> EditCydeTraCommand { get; private set; }
        public RelayCommand<object> DeleteCursorCommand { get; private set; }
        public RelayCommand<object> SetFavoriteCursorCommand { get; set; }
        public RelayCommand<object> LinkCydeTraCommand { get; private set; }
        public RelayCommand<object> ApplyPackCommand { get; private set; }
        public RelayCommand<object> EditPackCommand { get; set; }
        public RelayCommand<object> DeletePackCommand { get; private set; }
        public RelayCommand<object> OpenUrlCommand { get; private set; }

        public Pack CurrentPack
        {
            get { return _currentPack; }
            set
            {
                _currentPack = value;
                RaisePropertyChanged(() => CurrentPack);
            }
        }
        /// <summary>
        /// Both loads query the database at construction, so it must be ready before this view
        /// model is created.
        /// </summary>
        public HomeViewModel(CCDataBase database)
        {
            _database = database;
            LatestPacks = new ObservableCollection<Pack>();
            EditCydeTraCommand = new RelayCommand<object>((arg) => EditCydeTra(arg));
            DeleteCursorCommand = new RelayCommand<object>((arg) => DeleteCursor(arg));
            SetFavoriteCursorCommand = new RelayCommand<object>((arg) => SetFavoriteCursor(arg));
            LinkCydeTraCommand = new RelayCommand<object>((arg) => LinkCydeTra(arg));
            ApplyPackCommand = new RelayCommand<object>((arg) => ApplyPack(arg));
            EditPackCommand = new RelayCommand<object>((arg) => EditPack(arg));
            DeletePackCommand = new RelayCommand<object>((arg) => DeletePack(arg));
            OpenUrlCommand = new RelayCommand<object>((arg) => OpenUrl(arg));

            LoadLatestPacks();
            LoadCollections();
        }

        private void OpenUrl(object arg)
        {
            // The argument is passed to Process.Start unchanged.
            System.Diagnostics.Process.Start((string)arg);
        }

        private void LoadCollections()
        {
            var collections = _database.database.GetAllWithChildren<Collection>().Where(collection =>
            {
                return collection.Packs != null && collection.Packs.Count > 0;
            }).ToList();

            Collections = new ObservableCollection<Collection>(collections);
        }

        private void ApplyPack(object pack)
        {
            // The message goes out first, for whichever recipient actually applies the pack. The
            // flags below are changed only in memory and are never written to the database here.
            Messenger.Default.Send(new NotificationMessage<Pack>((Pack)pack, "ApplyPackCommand"));
            CurrentPack = (Pack)pack;

            foreach(var item in LatestPacks)
            {
                // Every other pack among LatestPacks is marked inactive, so at most the chosen one
                // shows as active.
                if(item != CurrentPack)
                {
                    item.IsActivePack = false;
                }
            }

            CurrentPack.IsActivePack = true;
        }

        private void EditPack(object cursorInfoObject)
        {
            Pack pack = (Pack)cursorInfoObject;
            // The whole pack is read back from its folder. The upload view is swapped in first,
            // and then its view model receives the loaded data to edit.
            CursorInfo cursorInfo = this.storageService.LoadPack(pack.Path, true);
            ServiceLocator.Current.GetInstance<MainViewModel>().ContentWorkArea = new UploadCursorsView();
            ServiceLocator.Current.GetInstance<UploadCursorsViewModel>().EditCydeTra(cursorInfo);
        }
        private void DeletePack(object pack)
        {
            // Deletion itself is left to whoever handles this message. Messenger.Default.Send
            // calls its recipients before returning, so the reload below sees their changes.
            Messenger.Default.Send(new NotificationMessage<Pack>((Pack)pack, "DeletePackCommand"));
            LoadLatestPacks();
        }
        private void LoadLatestPacks()
        {
            var query = _database.database.Table<Pack>().AsQueryable();
            // The newest six packs by AddedTime, or fewer if the table holds fewer.
            query = query.OrderByDescending(pack => pack.AddedTime).Take(6);
            LatestPacks = new ObservableCollection<Pack>(query.ToList());
            RaisePropertyChanged("LatestPacks");
        }
        private async Task LoadDataAsync()
        {
        }
        private void LinkCydeTra(object pack)
        {
            // The suffix begins with '?', so it is appended as the URL's entire query string.
            System.Diagnostics.Process.Start( ((Pack)pack).Url.ToString() + "?winclient=1&utm_source=winapp&utm_medium=link_pack&utm_campaign=list");
        }
        private void SetFavoriteCursor(object obj)
        {
            Pack pack = (Pack)obj;

            // The flag is toggled and saved first. Then the favorites page's Packs is patched
            // directly instead of being re-queried.
            pack.IsFavoritePack = !pack.IsFavoritePack;

            _database.database.Update(pack);

            var favoritePackViewModel = ServiceLocator.Current.GetInstance<FavoriteCursorsViewModel>();
            
            if (!pack.IsFavoritePack)
            {
                // Packs are matched by Id because the favorites list holds its own instances
                // loaded from the database.
                Pack listedPack = favoritePackViewModel.Packs.ToList().FirstOrDefault(item => item.Id == pack.Id);
                if(listedPack != null)
                {
                    favoritePackViewModel.Packs.Remove(listedPack);
                }
            } else
            {
                Pack listedPack = favoritePackViewModel.Packs.ToList().FirstOrDefault(item => item.Id == pack.Id);
                if (listedPack == null)
                {
                    // The pack is appended at the end, whatever the sort order or page size of the
                    // favorites page.
                    favoritePackViewModel.Packs.Add(pack);
                }
            }

        }

        public void RefillDataAll()
        {
            _database.RefillAllPackFolder();
        }

        public void RefillData(string path)
        {
            try
            {
                // The argument is a pack folder; its description file info.customcur is read from
                // inside it.
                path = path + "\\" + "info.customcur";
                CursorInfo pack = storageService.LoadPack(path);

                // The old host name in the collection and pack URLs is replaced with the new one.
                // A null URL or collection throws here and is caught below.
                if (pack.Pack.Collection.Url.Contains("legacy-host.example"))
                {
                    pack.Pack.Collection.Url = pack.Pack.Collection.Url.Replace("legacy-host.example", "current-host.example");
                }

                if (pack.Pack.Url.Contains("legacy-host.example"))
                {
                    pack.Pack.Url = pack.Pack.Url.Replace("legacy-host.example", "current-host.example");
                }

                // A collection Id of 0 is replaced with a fixed Id, so every such pack shares one
                // collection row.
                if (pack.Pack.Collection.Id == 0)
                {
                    pack.Pack.Collection.Id = 9999999;
                }

                var collection = _database.GetCollection(pack.Pack.Collection.Id);
                // A collection is inserted if it is missing, with all three timestamps set to now.
                // If it exists, only its UpdatedTime changes.
                if (collection == null)
                {
                    _database.database.Insert(new Collection
                    {
                        Id = pack.Pack.Collection.Id,
                        Name = pack.Pack.Collection.Name,
                        Description = pack.Pack.Collection.Description,
                        Image = pack.Pack.Collection.Image,
                        Url = pack.Pack.Collection.Url,
                        AddedTime = DateTime.Now,
                        CreatedTime = DateTime.Now,
                        UpdatedTime = DateTime.Now
                    });
                }
                else
                {
                    collection.UpdatedTime = DateTime.Now;
                    _database.database.Update(collection);
                }

                var packFind = _database.GetPack(pack.Pack.Id);

                // A pack is inserted only when its Id is absent. An existing row is left as it is.
                // A new row is marked downloaded, with an empty Hash and AddedTime set to now.
                if (packFind == null)
                {
                    packFind = new Pack
                    {
                        CollectionId = pack.Pack.Collection.Id,
                        Path = pack.PathPack,
                        Id = pack.Pack.Id,
                        Name = pack.Pack.Name,
                        Description = pack.Pack.Description,
                        IsActivePack = pack.Pack.IsActivePack,
                        IsCydeTra = pack.Pack.IsCydeTra,
                        IsFavoritePack = pack.Pack.IsFavoritePack,
                        IsDownloaded = true,
                        Hash = string.Empty,
                        Image = pack.Pack.Image,
                        Url = pack.Pack.Url,
                        AddedTime = DateTime.Now
                    };

                    _database.database.Insert(packFind);
                }

                LoadLatestPacks();
                CollectionFilling();

                // Tells FavoriteCursorsViewModel to recount, reload collections and refilter.
                Messenger.Default.Send(new NotificationMessage("PackUpdated"));
            }
            catch (Exception)
            {

            }
        }

        public void CollectionOnlyFavorites()
        {
            // Replaces the whole group list with one group. It holds favorites ordered newest
            // first, filtered in memory after every pack has been loaded.
            ViewCursorByTypeCollection = new ObservableCollection<ViewCursorByType>();
            var packs = _database.database.Table<Pack>().ToList();

            ViewCursorByTypeCollection.Add(new ViewCursorByType()
            {
                Id = 10001010,
                NameType = "Favorites",
                Url = string.Empty,
                Packs = packs.OrderByDescending(pack => pack.AddedTime).Where(pack => pack.IsFavorite).ToList().ToObservableCollection()
            });
        }

        public void CollectionFilling()
        {
            LoadCollections();
        }

        private void EditCydeTra(object cursorInfoObject)
        {
            Pack pack = (Pack)cursorInfoObject;
            CursorInfo cursorInfo = this.storageService.LoadPack(pack.Path, true);
            ServiceLocator.Current.GetInstance<MainViewModel>().ContentWorkArea = new UploadCursorsView();
            ServiceLocator.Current.GetInstance<UploadCursorsViewModel>().EditCydeTra(cursorInfo);
        }

        /// <summary>
        /// The pack's folder info is loaded to find its real folder. That folder is deleted before
        /// the database row, the in-memory groups and the views are updated. If the load or the
        /// folder delete throws, the row is kept.
        /// </summary>
        private void DeleteCursor(object cursorInfoObject)
        {
            Pack pack = (Pack)cursorInfoObject;
            CursorInfo cursorInfo = this.storageService.LoadPack(pack.Path,true);

            this.storageService.DeletePackFromFolder(cursorInfo.PathPack);

            _database.database.Delete<Pack>(pack.Id);
            RemoveFromCollection(pack);
            LoadLatestPacks();
            CollectionFilling();
            Messenger.Default.Send(new NotificationMessage("PackUpdated"));
        }

        private void RemoveFromCollection(Pack PackInfo)
        {
            // The loop runs over a copy, so removing an emptied group from
            // ViewCursorByTypeCollection does not disturb the enumeration.
            ViewCursorByTypeCollection.ToList().ForEach(item =>
            {
                item.Packs.Remove(PackInfo);
                if(item.Packs.Count == 0)
                {
                    ViewCursorByTypeCollection.Remove(item);
                }
            });
        }
        public void setDefaultCursorPack()
        {
            // Raw SQL clears IsActive on every row in the packs table. No in-memory IsActivePack
            // flag is changed.
            _database.database.Execute("UPDATE packs SET IsActive=0 WHERE IsActive=1");
        }
    }
}
