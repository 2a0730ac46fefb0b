/*
 * Copies any sequence, in its order, into a new ObservableCollection, whose later changes bindings
 * can see.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CydeTra.Services
{
    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}
