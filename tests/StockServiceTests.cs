/*
 * xUnit tests of StockAdjustmentService and StockReceivedService, written once in a generic base
 * that sets and reads headers and lines through dynamic. Every service call runs on a context of
 * its own and every check opens another, so assertions see only saved rows. The cases cover
 * numbering per counter and subscriber, rollback of a failed add, line updates with soft deletes,
 * print counting and cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Database.Model;
using Database.Model.Inventory;
using Database.Model.System;
using Database.Repo.Stock;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Database.Repo.Tests
{
    /// <summary>
    /// Runs the shared cases against adjustments, whose numbers carry the AJ prefix.
    /// </summary>
    public class StockAdjustmentServiceTests : StockServiceTests<StockAdjustment, StockAdjustmentDtl>
    {
        protected override string DocType => "AJ";
        protected override dynamic NewService(AppDbContext ctx) => new StockAdjustmentService(ctx);
    }

    public class StockReceivedServiceTests : StockServiceTests<StockReceived, StockReceivedDtl>
    {
        protected override string DocType => "RC";
        protected override dynamic NewService(AppDbContext ctx) => new StockReceivedService(ctx);
    }

    /// <summary>
    /// The same jobs for both stock services, whose code is separate but whose documents have the
    /// same members; each service call runs on a context of its own, as one request of a caller.
    /// </summary>
    public abstract class StockServiceTests<THeader, TDtl> : DbTest where THeader : class, new() where TDtl : class, new()
    {
        protected abstract string DocType { get; }
        /// <summary>
        /// The service is typed dynamic so the shared cases can call either service's methods
        /// without a common interface; a misspelt member fails only at run time.
        /// </summary>
        protected abstract dynamic NewService(AppDbContext ctx);

        private async Task<dynamic> Run(Func<dynamic, dynamic> call)
        {
            using var ctx = NewContext();
            return await call(NewService(ctx));
        }

        private Task<dynamic> Add(THeader header, params TDtl[] lines) => Run(s => s.AddRecord(header, lines.ToList()));
        private Task<dynamic> Update(THeader header, params TDtl[] lines) => Run(s => s.UpdateRecord(header, lines.ToList()));

        /// <summary>
        /// A docKey of 0 leaves the key for the database to assign on add, while a nonzero one
        /// names a saved document for an update or forces a key clash. PostedDate is left unset.
        /// </summary>
        private static THeader Header(int subscribeId, string user, int docKey = 0)
        {
            dynamic header = new THeader();
            header.DocKey = docKey;
            header.SubscribeId = subscribeId;
            header.DocDate = new DateTime(2026, 1, 5);
            header.CreatedBy = user;
            header.ModifiedBy = user;
            return header;
        }

        private static TDtl Line(int seq, string itemCode, decimal qty)
        {
            dynamic line = new TDtl();
            line.Seq = seq;
            line.ItemCode = itemCode;
            line.QTY = qty;
            return line;
        }

        /// <summary>
        /// Single throws unless exactly one counter row has this DocType, and it ignores
        /// SubscribeId.
        /// </summary>
        private DocumentNumber Counter(AppDbContext ctx) => ctx.DocumentNumbers.Single(x => x.DocType == DocType);
        private static dynamic Find(AppDbContext ctx, int docKey) => ctx.Set<THeader>().Find(docKey);
        /// <summary>
        /// Filters in memory because dynamic member access can't go into an expression tree.
        /// AsNoTracking returns objects that no context follows, so a line edited here reaches
        /// UpdateRecord only through the object passed in.
        /// </summary>
        private static List<dynamic> Lines(AppDbContext ctx, int docKey) =>
            ctx.Set<TDtl>().AsNoTracking().AsEnumerable().Cast<dynamic>().Where(x => x.DocKey == docKey).OrderBy(x => x.Seq).ToList();

        [Fact]
        public async Task AddRecordNumbersDocumentsAndStampsTheirLines()
        {
            dynamic first = Header(7, "ann");
            // An empty string means success; the header goes in with DocKey 0 and must come back
            // with its key and DocNo set.
            Assert.Equal("", await Add(first, Line(1, "A", 2), Line(2, "B", 3)));
            Assert.Equal(DocType + "-00001", first.DocNo);
            using (var ctx = NewContext())
            {
                Assert.Equal(1, Counter(ctx).DocNo);
                dynamic saved = Find(ctx, first.DocKey);
                Assert.Equal(1, saved.UpdateCount);
                Assert.Equal(saved.DocDate, saved.PostedDate);
                List<dynamic> lines = Lines(ctx, first.DocKey);
                Assert.Equal(2, lines.Count);
                Assert.All(lines, x => Assert.Equal((7, "ann"), ((int)x.SubscribeId, (string)x.CreatedBy)));
            }

            dynamic second = Header(7, "ann");
            await Add(second);
            Assert.Equal(DocType + "-00002", second.DocNo);

            using (var ctx = NewContext())
            {
                // Moving the counter to 41 with padding 3 shows that the next number is the last
                // plus one, 42, written with three digits as 042.
                var counter = Counter(ctx);
                counter.DocNo = 41;
                counter.DocPadding = 3;
                ctx.SaveChanges();
            }
            dynamic third = Header(7, "ann");
            await Add(third);
            Assert.Equal(DocType + "-042", third.DocNo);

            // A request that read the counter before another one saved it may not reuse the number.
            using (var early = NewContext())
            {
                // This context now tracks the counter at 42, and the add below, on another
                // context, saves 43; this context's own add must still succeed with a number that
                // no other header has.
                Counter(early);
                await Add(Header(7, "ann"));
                Assert.Equal("", await NewService(early).AddRecord(Header(7, "ann"), new List<TDtl>()));
            }
            using (var ctx = NewContext())
            {
                var numbers = ctx.Set<THeader>().AsEnumerable().Select(x => (string)((dynamic)x).DocNo).ToList();
                Assert.Equal(numbers.Count, numbers.Distinct().Count());
            }

            dynamic otherSubscriber = Header(8, "eve");
            await Add(otherSubscriber);
            // Subscriber 8 starts again at 1, so numbering is kept per SubscribeId.
            Assert.Equal(DocType + "-00001", otherSubscriber.DocNo);
        }

        [Fact]
        public async Task FailedAddRecordIsRolledBackWhole()
        {
            dynamic first = Header(7, "ann");
            await Add(first, Line(1, "A", 2));

            // Reusing the first document's DocKey makes the header insert clash on the key, so an
            // error answer is expected.
            Assert.NotEqual("", await Add(Header(7, "ann", first.DocKey), Line(1, "X", 5)));

            using var ctx = NewContext();
            // Nothing of the failed add may persist: the counter stays at 1 and line A remains the
            // only line.
            Assert.Equal(1, Counter(ctx).DocNo);
            Assert.Single(ctx.Set<TDtl>());
        }

        [Fact]
        public async Task UpdateRecordUpdatesDeletesAndAddsLinesOfItsSubscriberOnly()
        {
            dynamic doc = Header(7, "ann");
            await Add(doc, Line(1, "A", 2), Line(2, "B", 3));
            int docKey = doc.DocKey;
            List<dynamic> saved;
            using (var ctx = NewContext())
            {
                saved = Lines(ctx, docKey);
            }
            saved[0].QTY = 9m;

            // Line A comes back with QTY 9, line B is left out and line C has DtlKey 0, so one
            // call must update, soft-delete and add.
            Assert.Equal("", await Update(Header(7, "bob", docKey), (TDtl)saved[0], Line(3, "C", 4)));

            using (var ctx = NewContext())
            {
                List<dynamic> lines = Lines(ctx, docKey);
                // B is still stored but flagged as deleted by the updating user, C follows it by
                // Seq, and UpdateCount rises from 1 to 2.
                Assert.Equal(new[] { "A", "B", "C" }, lines.Select(x => (string)x.ItemCode));
                Assert.Equal(9m, lines[0].QTY);
                Assert.False(lines[0].DeletedFlag);
                Assert.True(lines[1].DeletedFlag);
                Assert.Equal("bob", lines[1].DeletedBy);
                Assert.Equal(2, Find(ctx, docKey).UpdateCount);
            }

            Assert.Equal("NotFound", await Update(Header(8, "eve", docKey), Line(4, "D", 1)));
            using (var ctx = NewContext())
            {
                Assert.Equal(2, Find(ctx, docKey).UpdateCount);
                Assert.Equal(3, Lines(ctx, docKey).Count);
            }
        }

        [Fact]
        public async Task UpdatePrintCountAddsOneAndAnswersErrorForAMissingDocument()
        {
            dynamic doc = Header(7, "ann");
            await Add(doc);
            int docKey = doc.DocKey;

            // One call raises PrintCount from 0 to 1 and answers an empty string.
            Assert.Equal("", await Run(s => s.UpdatePrintCount(docKey, 7)));
            using (var ctx = NewContext())
            {
                Assert.Equal(1, Find(ctx, docKey).PrintCount);
            }
            Assert.StartsWith("Error:", await Run(s => s.UpdatePrintCount(docKey + 1, 7)));
        }

        [Fact]
        public async Task CancelRecordFlagsTheDocumentAndKeepsItsAuditor()
        {
            dynamic doc = Header(7, "ann");
            await Add(doc);
            int docKey = doc.DocKey;

            Assert.Equal("", await Run(s => s.CancelRecord(docKey, "typo", "carol", 7)));
            using (var ctx = NewContext())
            {
                Assert.True(Find(ctx, docKey).Cancelled);
            }
            // GetCancelledBy answers the user given to CancelRecord, or an empty string when no
            // document matches; cancelling a missing document answers NotFound.
            Assert.Equal("carol", await Run(s => s.GetCancelledBy(docKey, 7)));
            Assert.Equal("", await Run(s => s.GetCancelledBy(docKey + 1, 7)));
            Assert.Equal("NotFound", await Run(s => s.CancelRecord(docKey + 1, "typo", "carol", 7)));
        }
    }
}
