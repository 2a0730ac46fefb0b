/*
 * SQLite table of pack collections. Packs are linked one-to-many through Pack.CollectionId.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CydeTra.Models
{
    [SQLite.Table("collections")]
    public class Collection
    {
        /// <summary>
        /// Not auto-incremented, so the caller must supply a unique Id.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.Unique]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string Image { get; set; }
        public DateTime AddedTime { get; set; }
        public DateTime UpdatedTime { get; set; }
        public DateTime CreatedTime { get; set; }

        [SQLiteNetExtensions.Attributes.OneToMany]
        public List<Pack> Packs { get; set; }

    }
}
