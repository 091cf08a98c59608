/*
 * Console example run against an SQLite file. It saves a receipt through StockReceivedService,
 * then reads the lines back through the generic Repository, using the DocKey and DocNo that
 * AddRecord fills in on the header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Database.Model;
using Database.Model.Inventory;
using Database.Repo;
using Database.Repo.Stock;
using Microsoft.EntityFrameworkCore;

// Records one stock receipt of two lines in the SQLite file named by the first argument, then
// prints the first page of its lines.
string file = args.Length > 0 ? args[0] : "example.db";
var options = new DbContextOptionsBuilder<AppDbContext>().UseSqlite("Data Source=" + file).Options;
using var ctx = new AppDbContext(options);
// EnsureCreated builds the schema only for a new database; an existing file keeps its rows, so
// each run adds another receipt.
ctx.Database.EnsureCreated();

// DocAmount is supplied here as 35, the sum of the two lines' amounts 20 and 15.
var header = new StockReceived { SubscribeId = 1, DocDate = DateTime.Today, Description = "Opening stock", CreatedBy = "admin", DocAmount = 35m };
var lines = new List<StockReceivedDtl>
{
    new StockReceivedDtl { Seq = 1, ItemKey = 1, ItemCode = "A100", ItemDesc = "Paper", QTY = 10, UOM = "PCS", UnitPrice = 2m, Amount = 20m },
    new StockReceivedDtl { Seq = 2, ItemKey = 2, ItemCode = "B200", ItemDesc = "Ink", QTY = 3, UOM = "BOX", UnitPrice = 5m, Amount = 15m },
};
string answer = await new StockReceivedService(ctx).AddRecord(header, lines);
Console.WriteLine($"AddRecord answered \"{answer}\"; DocNo {header.DocNo}");

var repository = new Repository<StockReceivedDtl>(ctx);
var page = await repository.GetDataByPage(repository.LoadEntities().Where(x => x.DocKey == header.DocKey).OrderBy(x => x.Seq), 1, 10);
foreach (var line in page.Data)
{
    Console.WriteLine($"{line.Seq} {line.ItemCode} {line.ItemDesc} {line.QTY} {line.UOM} {line.Amount}");
}
Console.WriteLine($"Total {page.Total}");
