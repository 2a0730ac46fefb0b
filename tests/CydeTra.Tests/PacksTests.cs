/*
 * Tests the home view model and the storage service against real pack folders and database rows.
 * The tests cover importing one folder or all of them, and the home lists of latest packs and
 * collections. They also cover favourites and deleting and applying packs. Several checks confirm
 * that a view model created earlier picks up later changes without being fetched again.
 */
using CydeTra.Models;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace CydeTra.Tests
{
    public class PacksTests : ProgramTest
    {
        [Fact]
        public void RefillDataImportsOnePackFolder()
        {
            var favorites = Locator.FavoriteCursors;
            var notifications = new List<string>();
            // Collects the notification names sent through the default messenger during the
            // import.
            Messenger.Default.Register<NotificationMessage>(this, message => notifications.Add(message.Notification));
            // The folder is written with collection 0 and an older host, so the import has both to
            // rewrite.
            string folder = WritePack("a1", collectionId: 0, url: "https://legacy-host.example/a1", isFavorite: true);

            Locator.Home.RefillData(folder);

            Pack pack = Database.GetPack("a1");
            // A pack stored with collection 0 comes back under collection 9999999, with its url
            // moved to the current host and its path set to the imported folder.
            Assert.Equal(9999999, pack.CollectionId);
            Assert.Equal("https://current-host.example/a1", pack.Url);
            Assert.Equal(folder, pack.Path);
            Assert.Equal("https://current-host.example/a1", Database.GetCollection(9999999).Url);
            Assert.Contains("PackUpdated", notifications);
            Assert.Equal("a1", Assert.Single(Locator.Home.LatestPacks).Id);
            Assert.Equal(9999999, Assert.Single(Locator.Home.Collections).Id);
            Assert.Equal("a1", Assert.Single(favorites.Packs).Id);
        }

        [Fact]
        public void RefillDataOfAKnownPackTouchesItsCollectionAndAddsNoRow()
        {
            // Importing the same folder twice must add no second row.
            string folder = WritePack("a1");
            Locator.Home.RefillData(folder);
            var firstUpdate = Database.GetCollection(1).UpdatedTime;

            Locator.Home.RefillData(folder);

            // Strictly later, so the second import has to stamp the collection again.
            Assert.True(Database.GetCollection(1).UpdatedTime > firstUpdate);
            Assert.Equal(1, Database.database.Table<Pack>().Count());
        }

        [Fact]
        public void RefillDataAllImportsEveryPackFolder()
        {
            WritePack("a1");
            WritePack("b2", collectionId: 2);
            // A folder without pack data is skipped.
            Directory.CreateDirectory(Path.Combine(Storage.DirectoryPath, "not-a-pack"));

            Locator.Home.RefillDataAll();

            // Sorted by id because the order of table rows is not asserted.
            Assert.Equal(new[] { "a1", "b2" }, Database.database.Table<Pack>().ToList().Select(pack => pack.Id).OrderBy(id => id));
            Assert.Equal(2, Locator.Home.Collections.Count);
        }

        [Fact]
        public void HomeShowsTheSixLatestPacksAndTheCollectionsThatHoldPacks()
        {
            // Seven packs, p00 oldest to p06 newest, all in collection 1.
            InsertPacks(7);
            Database.database.Insert(new Collection { Id = 1, Name = "Full" });
            Database.database.Insert(new Collection { Id = 2, Name = "Empty" });

            var home = Locator.Home;

            // Only six are shown, newest first, so p00 drops out.
            Assert.Equal(new[] { "p06", "p05", "p04", "p03", "p02", "p01" }, home.LatestPacks.Select(pack => pack.Id));
            // The empty collection 2 is left out; collection 1 carries all seven packs.
            Assert.Equal(7, Assert.Single(home.Collections).Packs.Count);
        }

        [Fact]
        public void FavouriteIsStoredAndTheFavoritesListFollows()
        {
            InsertPacks(2);
            var favorites = Locator.FavoriteCursors;
            var pack = Locator.Home.LatestPacks[0];
            Assert.Empty(favorites.Packs);

            // The same command toggles: on, off, then on again.
            Locator.Home.SetFavoriteCursorCommand.Execute(pack);
            Assert.True(Database.GetPack(pack.Id).IsFavorite);

            Locator.Home.SetFavoriteCursorCommand.Execute(pack);
            Assert.False(Database.GetPack(pack.Id).IsFavorite);
            Assert.DoesNotContain(favorites.Packs, item => item.Id == pack.Id);

            Locator.Home.SetFavoriteCursorCommand.Execute(pack);
            // After the third toggle the favourites list again holds the pack object that was
            // passed in.
            Assert.Contains(pack, favorites.Packs);
        }

        [Fact]
        public void FavouritesOnlyListHoldsTheFavouritesNewestFirst()
        {
            // Every pack except p02 is a favourite.
            InsertPacks(4, isFavorite: i => i != 2);

            Locator.Home.CollectionOnlyFavorites();

            var group = Assert.Single(Locator.Home.ViewCursorByTypeCollection);
            Assert.Equal("Favorites", group.NameType);
            // The favourites group lists p03, p01 and p00, newest first, without p02.
            Assert.Equal(new[] { "p03", "p01", "p00" }, group.Packs.Select(pack => pack.Id));
        }

        [Fact]
        public void DeletingAPackRemovesItsFolderRowAndListEntries()
        {
            var favorites = Locator.FavoriteCursors;
            string folder = WritePack("a1", isFavorite: true);
            Locator.Home.RefillData(folder);
            Locator.Home.CollectionOnlyFavorites();

            // The pack is deleted through the entry taken from the favourites group.
            Locator.Home.DeleteCursorCommand.Execute(Locator.Home.ViewCursorByTypeCollection[0].Packs[0]);

            // The delete removes the folder, the database row and every list entry that held the
            // pack.
            Assert.False(Directory.Exists(folder));
            Assert.Null(Database.GetPack("a1"));
            Assert.Empty(Locator.Home.ViewCursorByTypeCollection);
            Assert.Empty(favorites.Packs);
            Assert.Empty(Locator.Home.LatestPacks);
            Assert.Empty(Locator.Home.Collections);
        }

        [Fact]
        public void ApplyingAPackHandsItOnAndMakesItTheOnlyActiveOne()
        {
            InsertPacks(3);
            var home = Locator.Home;
            // LatestPacks is newest first, so index 2 is the oldest pack; it is made active first
            // so the test can see the apply clear it.
            home.LatestPacks[2].IsActivePack = true;
            Pack sent = null;
            // Keeps the pack carried by an "ApplyPackCommand" notification and ignores other
            // notifications.
            Messenger.Default.Register<NotificationMessage<Pack>>(this, message => sent = message.Notification == "ApplyPackCommand" ? message.Content : null);

            home.ApplyPackCommand.Execute(home.LatestPacks[1]);

            Assert.Same(home.LatestPacks[1], sent);
            Assert.Same(home.LatestPacks[1], home.CurrentPack);
            // Only the applied pack stays active.
            Assert.Equal(new[] { false, true, false }, home.LatestPacks.Select(pack => pack.IsActivePack));
        }

        [Fact]
        public void WritingAPackStoresItsInfoAndMakesItsLogoFromItsImages()
        {
            string folder = Storage.DirectoryPath + "\\own";
            Directory.CreateDirectory(folder + "\\Normal");
            SavePng(folder + "\\Normal\\arrow.png", 32, 32);
            SavePng(folder + "\\Normal\\hand.png", 24, 40);
            var info = new CursorInfo
            {
                PathPack = folder,
                // The .svg arrow was converted into the .png beside it.
                Pack = new Pack { Id = "own", Name = "Own", Image = folder + "\\cursors-logo.png", arrow = folder + "\\Normal\\arrow.svg", pointer = folder + "\\Normal\\hand.png" }
            };

            // The two images are saved before the write so that the logo can be built from them.
            Storage.CreateCustomPackToDirectory(info);

            Assert.Equal("Own", Storage.LoadPack(folder, true).Pack.Name);
            using (var stream = File.OpenRead(folder + "\\cursors-logo.png"))
            using (var logo = Image.FromStream(stream))
            {
                // The logo's 56 by 40 equals 32 + 24 in width and the taller height of 40. This
                // matches the two images side by side, with the arrow's .png found from its .svg
                // path.
                Assert.Equal(new Size(56, 40), logo.Size);
            }
        }

        /// <summary>
        /// Writes a blank PNG of the given size; only its dimensions matter to the logo check.
        /// </summary>
        private static void SavePng(string path, int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = File.Create(path))
            {
                bitmap.Save(stream, ImageFormat.Png);
            }
        }
    }
}
