/*
 * The Upload page: one slot per cursor role, each showing the role's hint until an image of one's
 * own fills it. Save makes each filled role's cursor in the pack's Normal folder, writes the pack
 * and imports it. EditCydeTra fills the page from a pack, which then keeps its id and folder; with
 * null the page starts a new pack.
 */
using CommonServiceLocator;
using CydeTra.Models;
using CydeTra.Services;
using CydeTra.Services.CursorCreator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows;

namespace CydeTra.ViewModel
{
    public class UploadCursorsViewModel : ViewModelBase
    {
        /// <summary>
        /// Slot i of CursorList always stands for Roles[i]; EditCydeTra and Save both match slots
        /// to roles through this one array.
        /// </summary>
        private static readonly PropertyInfo[] Roles = typeof(CursorType).GetProperties();
        private readonly StorageService storageService = new StorageService();
        /// <summary>
        /// This is null until EditCydeTra passes a pack or Save creates one. After that, each Save
        /// writes to the same pack and folder.
        /// </summary>
        private CursorInfo _cursorInfo;
        private string _name;

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        /// <summary>
        /// One slot per role of CursorType, in the order of Roles.
        /// </summary>
        public ObservableCollection<ViewListCydeTra> CursorList { get; } = new ObservableCollection<ViewListCydeTra>();

        public RelayCommand<ViewListCydeTra> AddImageCommand { get; private set; }
        public RelayCommand<ViewListCydeTra> RemoveImageCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }

        public UploadCursorsViewModel()
        {
            new DefaultHintCursors();
            foreach (var role in Roles)
            {
                // The hint comes from the DefaultHintCursors static property that has the role's
                // name. A role without such a property makes GetProperty return null, and the call
                // that follows throws.
                CursorList.Add(new ViewListCydeTra
                {
                    ImageTooltip = role.Name,
                    ImageHintPath = (string)typeof(DefaultHintCursors).GetProperty(role.Name).GetValue(null)
                });
            }

            AddImageCommand = new RelayCommand<ViewListCydeTra>(AddImage);
            // Removing an image sets the slot back to its hint.
            RemoveImageCommand = new RelayCommand<ViewListCydeTra>(slot => SetImage(slot, null));
            SaveCommand = new RelayCommand(Save);
        }

        public void EditCydeTra(CursorInfo cursorInfo)
        {
            _cursorInfo = cursorInfo;
            // With null, the name is cleared and the next Save starts a new pack.
            Name = cursorInfo?.Pack.Name ?? string.Empty;
            for (int i = 0; i < Roles.Length; i++)
            {
                // A pack without Normal cursors leaves every role empty.
                var cursor = cursorInfo?.Pack.Cursors?.Normal == null ? null : (string)Roles[i].GetValue(cursorInfo.Pack.Cursors.Normal);
                // The image that a cursor was made from lies beside it as a .png.
                var image = string.IsNullOrEmpty(cursor) ? null : Path.ChangeExtension(cursor, ".png");
                // Every slot is rewritten, including those with no image, so nothing from a pack
                // opened earlier stays. For example, Normal\Arrow.cur points to Normal\Arrow.png,
                // and if that file is missing the slot shows its hint.
                SetImage(CursorList[i], File.Exists(image) ? image : null);
            }
        }

        private void AddImage(ViewListCydeTra slot)
        {
            // Only PNG files are offered.
            var dialog = new OpenFileDialog { Filter = "PNG|*.png" };
            if (dialog.ShowDialog() == true)
            {
                SetImage(slot, dialog.FileName);
            }
        }

        /// <summary>
        /// With null, the hint and the add icon show; with a path, only the trash icon shows.
        /// </summary>
        private static void SetImage(ViewListCydeTra slot, string path)
        {
            slot.ImagePath = path;
            slot.ImageHintVisible = path == null ? Visibility.Visible : Visibility.Hidden;
            slot.AddIconVisible = path == null ? Visibility.Visible : Visibility.Hidden;
            slot.TrashIconVisible = path == null ? Visibility.Hidden : Visibility.Visible;
        }

        private void Save()
        {
            if (_cursorInfo == null)
            {
                // The GUID is both the pack's id and its folder's name under the packs folder.
                string id = Guid.NewGuid().ToString();
                _cursorInfo = new CursorInfo
                {
                    PathPack = storageService.DirectoryPath + "\\" + id,
                    Pack = new Pack { Id = id, Url = string.Empty, Collection = new Collection { Name = "My cursors", Url = string.Empty } }
                };
            }

            Pack pack = _cursorInfo.Pack;
            pack.Name = Name;
            pack.Path = _cursorInfo.PathPack;
            pack.Image = _cursorInfo.PathPack + "\\cursors-logo.png";
            // The cursor set is rebuilt on each save, so a role whose image was removed drops out
            // of the pack.
            pack.Cursors = new Cursors { Normal = new CursorType() };
            // The arrow and pointer are cleared so that the logo uses only images from this save.
            pack.arrow = pack.pointer = null;
            string folder = _cursorInfo.PathPack + "\\Normal\\";
            Directory.CreateDirectory(folder);

            for (int i = 0; i < Roles.Length; i++)
            {
                string image = CursorList[i].ImagePath;
                if (string.IsNullOrEmpty(image))
                {
                    continue;
                }

                // Each role's image is kept as a PNG named after the role, for example
                // Normal\Arrow.png. EditCydeTra later finds it there.
                string png = folder + Roles[i].Name + ".png";
                // When the slot's image already is that file, which happens for a reopened pack,
                // the copy is skipped, since copying a file onto itself fails.
                if (!string.Equals(Path.GetFullPath(image), Path.GetFullPath(png), StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(image, png, true);
                }
                string cursor = folder + Roles[i].Name + ".cur";
                // The arrow and hand keep the pack's hotspots; the other roles click at 0,0.
                bool arrow = Roles[i].Name == nameof(CursorType.Arrow), hand = Roles[i].Name == nameof(CursorType.Hand);
                // For example, the arrow with an arrowOffsetX of 3 gets the hotspot x 3, and any
                // role other than the arrow and the hand gets 0.
                int offsetX = arrow ? pack.arrowOffsetX : hand ? pack.pointerOffsetX : 0;
                int offsetY = arrow ? pack.arrowOffsetY : hand ? pack.pointerOffsetY : 0;
                // CreateCursor refuses an image that is not a square PNG: that role stays the system's.
                if (!CreateCursor.Create(png, cursor, $"{offsetX},{offsetY}", offsetX, offsetY))
                {
                    continue;
                }
                // Only roles whose cursor was created are written into the pack, so a role that
                // failed stays empty.
                Roles[i].SetValue(pack.Cursors.Normal, cursor);

                // The arrow and hand PNGs become the sources of the pack's logo.
                if (arrow)
                {
                    pack.arrow = png;
                }
                else if (hand)
                {
                    pack.pointer = png;
                }
            }

            // This writes info.customcur and builds the logo from the arrow and pointer set above.
            storageService.CreateCustomPackToDirectory(_cursorInfo);

            var database = ServiceLocator.Current.GetInstance<CCDataBase>();
            // A pack that is already stored gets its new name here. A new pack is not stored yet
            // and arrives through the import below.
            Pack stored = database.GetPack(pack.Id);
            if (stored != null)
            {
                stored.Name = pack.Name;
                database.database.Update(stored);
            }
            // The pack's folder is imported again so the Home list shows the saved pack.
            ServiceLocator.Current.GetInstance<HomeViewModel>().RefillData(_cursorInfo.PathPack);
            ServiceLocator.Current.GetInstance<MainViewModel>().OpenHomePage();
        }
    }
}
