using System;
using Database.Model;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace Database.Repo.Tests
{
    /// <summary>
    /// Each test gets its own SQLite database in memory, kept alive by one open connection that all
    /// of that test's contexts share.
    /// </summary>
    public abstract class DbTest : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("Data Source=:memory:");

        protected DbTest()
        {
            _connection.Open();
            using var ctx = NewContext();
            ctx.Database.EnsureCreated();
        }

        protected AppDbContext NewContext()
        {
            return new AppDbContext(new DbContextOptionsBuilder<AppDbContext>().UseSqlite(_connection).Options);
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }
}
