/*
 * xUnit tests of the generic Repository over DocumentNumber rows, each test on a fresh in-memory
 * SQLite database from DbTest. The long test opens a new context for every step, so each read goes
 * to the database rather than to entities an earlier context tracked, and each write is checked
 * only after SaveChangesAsync. The other tests cover a null insert and paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Database.Model.System;
using Xunit;

namespace Database.Repo.Tests
{
    public class RepositoryTests : DbTest
    {
        /// <summary>
        /// Builds an unsaved counter; Id stays 0 for the database to assign, and docNo is the value
        /// the reads sort and filter by.
        /// </summary>
        private static DocumentNumber Counter(string docType, int docNo)
        {
            return new DocumentNumber { DocType = docType, DocNo = docNo, DocPadding = 5, SubscribeId = 1 };
        }

        [Fact]
        public async Task InsertsReadsUpdatesAndDeletes()
        {
            using (var ctx = NewContext())
            {
                var repository = new Repository<DocumentNumber>(ctx);
                repository.InsertEntities(Counter("AJ", 1));
                repository.InsertRangeEntities(new List<DocumentNumber> { Counter("RC", 2), Counter("PO", 3), Counter("SO", 4) });
                await repository.SaveChangesAsync();
            }

            // ajId carries AJ's database-assigned key across contexts, for GetByIdAsync, for
            // DeleteEntities by key and for the final null check.
            int ajId;
            using (var ctx = NewContext())
            {
                var repository = new Repository<DocumentNumber>(ctx);
                // The order of GetAllAsync isn't relied on; sorting by DocNo 1 to 4 gives AJ, RC,
                // PO, SO.
                Assert.Equal(new[] { "AJ", "RC", "PO", "SO" }, (await repository.GetAllAsync()).OrderBy(x => x.DocNo).Select(x => x.DocType));
                var rc = await repository.QueryFirstOrDefault(repository.LoadEntities().Where(x => x.DocType == "RC"));
                Assert.Equal(2, rc.DocNo);
                Assert.Equal(new[] { 3, 4 }, (await repository.Query(repository.LoadEntities().Where(x => x.DocNo > 2))).Select(x => x.DocNo).OrderBy(x => x));
                ajId = (await repository.QueryFirstOrDefault(repository.LoadEntities().Where(x => x.DocType == "AJ"))).Id;
                Assert.Equal("AJ", (await repository.GetByIdAsync(ajId)).DocType);

                // rc is tracked by this context, and the new DocNo 20 must be saved and then read
                // back by the next context.
                rc.DocNo = 20;
                repository.UpdateEntities(rc);
                await repository.SaveChangesAsync();
            }

            using (var ctx = NewContext())
            {
                var repository = new Repository<DocumentNumber>(ctx);
                Assert.Equal(20, (await repository.QueryFirstOrDefault(repository.LoadEntities().Where(x => x.DocType == "RC"))).DocNo);
                repository.DeleteEntities(ajId);
                await repository.SaveChangesAsync();
            }

            using (var ctx = NewContext())
            {
                var repository = new Repository<DocumentNumber>(ctx);
                Assert.Null(await repository.GetByIdAsync(ajId));
                // DeleteItem takes a tracked entity, unlike DeleteEntities above, which takes a
                // key.
                repository.DeleteItem(ctx.DocumentNumbers.Single(x => x.DocType == "RC"));
                await repository.SaveChangesAsync();
            }

            using (var ctx = NewContext())
            {
                var repository = new Repository<DocumentNumber>(ctx);
                Assert.Equal(new[] { "PO", "SO" }, (await repository.GetAllAsync()).Select(x => x.DocType).OrderBy(x => x));
                repository.DeleteRangeEntities(ctx.DocumentNumbers.ToList());
                await repository.SaveChangesAsync();
            }

            using (var ctx = NewContext())
            {
                Assert.Empty(await new Repository<DocumentNumber>(ctx).GetAllAsync());
            }
        }

        [Fact]
        public void InsertOfNullThrows()
        {
            using var ctx = NewContext();
            // InsertEntities itself must throw for null, with no save involved.
            Assert.Throws<ArgumentNullException>(() => new Repository<DocumentNumber>(ctx).InsertEntities(null));
        }

        [Fact]
        public async Task GetDataByPageAnswersOnePageAndTheWholeTotal()
        {
            using var ctx = NewContext();
            var repository = new Repository<DocumentNumber>(ctx);
            repository.InsertRangeEntities(Enumerable.Range(1, 45).Select(i => Counter("T", i)).ToList());
            await repository.SaveChangesAsync();

            // Pages count from 1, so page 3 of size 20 skips 40 ordered rows and leaves DocNo 41
            // to 45, while Total counts all 45 rows the query matches.
            var page = await repository.GetDataByPage(repository.LoadEntities().OrderBy(x => x.DocNo), 3, 20);

            Assert.Equal(new[] { 41, 42, 43, 44, 45 }, page.Data.Select(x => x.DocNo));
            Assert.Equal(45, page.Total);
        }
    }
}
