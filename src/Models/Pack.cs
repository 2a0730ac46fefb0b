/*
 * SQLite row for one cursor pack, also used as a JSON and binding model. The ignored members
 * Cursors, Images and Link_pack are never stored, so they exist only on objects built from JSON.
 * Collection is linked many-to-one through CollectionId.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace CydeTra.Models
{
    [SQLite.Table("packs")]
    public class Pack : ObservableObject
    {
        [SQLite.PrimaryKey, SQLite.Unique]
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string Image { get; set; }
        public string Path { get; set; }
        public string Hash { get; set; }
        public bool IsDownloaded { get; set; }
        public bool IsFavorite { get; set; }
        [SQLite.Ignore]
        public bool IsFavoritePack { 
            // This wrapper is not stored, but it raises PropertyChanged. Setting IsFavorite
            // directly changes the stored column without notifying bindings.
            get { return IsFavorite; }
            set { IsFavorite = value; RaisePropertyChanged(() => IsFavoritePack); } 
        }
        public bool IsActive { get; set; }
        [SQLite.Ignore]
        public bool IsActivePack { 
            // Same pattern as IsFavoritePack: bindings should go through this wrapper so the UI
            // sees changes to IsActive.
            get { return IsActive; }
            set { IsActive = value; RaisePropertyChanged(() => IsActivePack); } 
        }
        public bool IsCydeTra { get; set; }
        public string arrow { get; set; }
        /// <summary>
        /// Each of arrow and pointer is paired with an X and Y offset that defaults to 0.
        /// </summary>
        [DefaultValue(0)]
        public int arrowOffsetX { get; set; }
        [DefaultValue(0)]
        public int arrowOffsetY { get; set; }
        public string pointer { get; set; }
        [DefaultValue(0)]
        public int pointerOffsetX { get; set; }
        [DefaultValue(0)]
        public int pointerOffsetY { get; set; }


        [SQLiteNetExtensions.Attributes.ManyToOne]
        public Collection Collection { get; set; }
        public DateTime AddedTime { get; set; }

        /// <summary>
        /// This foreign key fills Collection when relations are loaded through SQLiteNetExtensions.
        /// </summary>
        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(Collection))]
        public int CollectionId { get; set; }

        [SQLite.Ignore]
        public Cursors Cursors { get; set; }
        [SQLite.Ignore]
        public Images Images { get; set; }
        [SQLite.Ignore]
        public string Link_pack { get; set; }
    }
}
