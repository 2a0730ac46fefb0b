/*
 * The program's SQLite database: the packs and the collections that hold them.
 */
using CommonServiceLocator;
using CydeTra.Models;
using CydeTra.ViewModel;
using SQLite;
using System.IO;

namespace CydeTra.Services
{
    public class CCDataBase
    {
        public readonly SQLiteConnection database;

        /// <param name="path">The database file; null for the program's own file under the user's application data.</param>
        public CCDataBase(string path)
        {
            if (path == null)
            {
                Directory.CreateDirectory(StorageService.AppDataPath);
                path = Path.Combine(StorageService.AppDataPath, "cydetra.db");
            }
            database = new SQLiteConnection(path);
            database.CreateTable<Pack>();
            database.CreateTable<Collection>();
        }

        /// <summary>
        /// The collection with that id, or null.
        /// </summary>
        public Collection GetCollection(int id)
        {
            return database.Find<Collection>(id);
        }

        /// <summary>
        /// The pack with that id, or null.
        /// </summary>
        public Pack GetPack(string id)
        {
            return database.Find<Pack>(id);
        }

        /// <summary>
        /// Imports every pack folder under the packs folder, each as HomeViewModel.RefillData does.
        /// </summary>
        public void RefillAllPackFolder()
        {
            var homeViewModel = ServiceLocator.Current.GetInstance<HomeViewModel>();
            foreach (var folder in Directory.GetDirectories(new StorageService().DirectoryPath))
            {
                homeViewModel.RefillData(folder);
            }
        }
    }
}
