/*
 * Drives the favourites page view model from the locator over stored favourite packs. Pages hold
 * eighteen packs, newest first, and paging commands stay inside the page range. Search text, a
 * collection filter and the sort order each re-query the list, and ClearFilters puts all three
 * back to their defaults.
 */
using System.Linq;
using Xunit;

namespace CydeTra.Tests
{
    public class FavoritesPageTests : ProgramTest
    {
        [Fact]
        public void PagesOfEighteenWithNextPreviousAndGoTo()
        {
            // Twenty favourites over pages of eighteen give two pages: 18 on page 1 and 2 on page
            // 2.
            InsertPacks(20, isFavorite: i => true);
            var page = Locator.FavoriteCursors;

            Assert.Equal(2, page.TotalPages);
            Assert.True(page.IsShowPagination);
            Assert.Equal(18, page.Packs.Count);
            // InsertPacks adds each pack a minute after the one before, so p19 is the newest and
            // comes first.
            Assert.Equal("p19", page.Packs[0].Id);

            page.GoToNextPageCommand.Execute(null);
            // The two left over after the first eighteen, still newest first.
            Assert.Equal(new[] { "p01", "p00" }, page.Packs.Select(pack => pack.Id));
            Assert.True(page.IsLastPage);
            // Next on the last page keeps the page at 2.
            page.GoToNextPageCommand.Execute(null);
            Assert.Equal(2, page.CurrentPage);

            page.GoToPreviousPageCommand.Execute(null);
            Assert.True(page.IsFirstPage);
            // Previous on the first page keeps the page at 1.
            page.GoToPreviousPageCommand.Execute(null);
            Assert.Equal(1, page.CurrentPage);

            // A page number past TotalPages is ignored.
            page.GoToPageCommand.Execute(3);
            Assert.Equal(1, page.CurrentPage);
            page.GoToPageCommand.Execute(2);
            Assert.Equal(2, page.Packs.Count);
        }

        [Fact]
        public void SearchCollectionFilterSortAndClear()
        {
            // Even-numbered packs go to collection 1 and odd-numbered packs to collection 2.
            InsertPacks(20, collectionOf: i => i % 2 == 0 ? 1 : 2, isFavorite: i => true);
            Database.database.Insert(new Models.Collection { Id = 1, Name = "Even" });
            Database.database.Insert(new Models.Collection { Id = 2, Name = "Odd" });
            var page = Locator.FavoriteCursors;
            page.GoToPageCommand.Execute(2);

            // "PACK 1" matches the names "Pack 10" to "Pack 19" despite the case, giving ten
            // packs. The search also sends the page back to 1.
            page.SearchText = "PACK 1";
            Assert.Equal(1, page.CurrentPage);
            Assert.True(page.IsSearch);
            Assert.Equal(10, page.Packs.Count);
            Assert.False(page.IsShowPagination);

            page.SelectedCollection = page.Collections.Single(collection => collection.Name == "Odd");
            // The filter narrows the search result to its odd packs, still newest first.
            Assert.Equal(new[] { "p19", "p17", "p15", "p13", "p11" }, page.Packs.Select(pack => pack.Id));

            page.SortOrder = "Asc";
            Assert.Equal("p11", page.Packs[0].Id);

            // Clearing drops the search and filter and sets Desc again, so the first eighteen of
            // all twenty come back.
            page.ClearFiltersCommand.Execute(null);
            Assert.Null(page.SelectedCollection);
            Assert.Equal("Desc", page.SortOrder);
            Assert.False(page.IsSearch);
            Assert.Equal(18, page.Packs.Count);
            Assert.Equal("p19", page.Packs[0].Id);
        }
    }
}
