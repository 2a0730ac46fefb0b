using CommonServiceLocator;
using CydeTra.Models;
using CydeTra.Services;
using CydeTra.ViewModel;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;

namespace CydeTra.Tests
{
    /// <summary>
    /// Each test begins as a first start of the program does: no application data yet, and a new
    /// view model locator from which the view models and the database come.
    /// </summary>
    public abstract class ProgramTest
    {
        protected readonly ViewModelLocator Locator;
        protected readonly StorageService Storage;

        protected ProgramTest()
        {
            if (Directory.Exists(StorageService.AppDataPath))
            {
                Directory.Delete(StorageService.AppDataPath, true);
            }
            SimpleIoc.Default.Reset();
            Messenger.Reset();
            Locator = new ViewModelLocator();
            Storage = new StorageService();
        }

        protected CCDataBase Database => ServiceLocator.Current.GetInstance<CCDataBase>();

        /// <summary>
        /// Writes a pack folder as the socket server's "add" does, and returns the folder.
        /// </summary>
        protected string WritePack(string id, int collectionId = 1, string url = "https://current-host.example/pack", bool isFavorite = false)
        {
            string folder = Storage.DirectoryPath + "\\" + id;
            Storage.CreateCustomPackToDirectory(new CursorInfo
            {
                PathPack = folder,
                Pack = new Pack
                {
                    Id = id,
                    Name = "Pack " + id,
                    Url = url,
                    Path = folder,
                    Image = folder + "\\cursors-logo.png",
                    IsFavorite = isFavorite,
                    Collection = new Collection { Id = collectionId, Name = "Collection " + collectionId, Url = url },
                    Cursors = new Cursors { Normal = new CursorType { Arrow = folder + "\\Normal\\arrow.cur" } }
                }
            });
            return folder;
        }

        /// <summary>
        /// Stores the rows of packs p00, p01, ... named "Pack 00", ..., each added a minute after the one before.
        /// </summary>
        protected void InsertPacks(int count, Func<int, int> collectionOf = null, Func<int, bool> isFavorite = null)
        {
            for (int i = 0; i < count; i++)
            {
                Database.database.Insert(new Pack
                {
                    Id = $"p{i:00}",
                    Name = $"Pack {i:00}",
                    CollectionId = collectionOf?.Invoke(i) ?? 1,
                    IsFavorite = isFavorite?.Invoke(i) ?? false,
                    AddedTime = new DateTime(2026, 1, 1).AddMinutes(i)
                });
            }
        }
    }
}
