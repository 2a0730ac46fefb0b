/*
 * Registers the program's database and view models with SimpleIoc, once each, as ServiceLocator's
 * provider. App.xaml creates it as the resource Locator, from which the views take their DataContext.
 */
using CommonServiceLocator;
using CydeTra.Services;
using GalaSoft.MvvmLight.Ioc;

namespace CydeTra.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register(() => new CCDataBase(null));
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<HomeViewModel>();
            SimpleIoc.Default.Register<FavoriteCursorsViewModel>();
            SimpleIoc.Default.Register<UploadCursorsViewModel>();
        }

        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

        public HomeViewModel Home => ServiceLocator.Current.GetInstance<HomeViewModel>();

        public FavoriteCursorsViewModel FavoriteCursors => ServiceLocator.Current.GetInstance<FavoriteCursorsViewModel>();

        public UploadCursorsViewModel UploadCursors => ServiceLocator.Current.GetInstance<UploadCursorsViewModel>();
    }
}
