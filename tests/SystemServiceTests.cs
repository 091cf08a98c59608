/*
 * xUnit tests of SystemService's menu lookups and error logging. The constructor seeds modules,
 * screens and role grants for each test database. Their OrderNo values differ from key order, and
 * they include a system 2 module granted to role 5, so answers must both sort and filter by
 * SystemType.
 */
using System.Linq;
using System.Threading.Tasks;
using Database.Model;
using Database.Model.System;
using Database.Repo.System;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Database.Repo.Tests
{
    /// <summary>
    /// Role 5 has the modules Sales and Stock of system 1 and a module of system 2; role 6 has
    /// Admin. Their screens follow the same split.
    /// </summary>
    public class SystemServiceTests : DbTest
    {
        public SystemServiceTests()
        {
            using var ctx = NewContext();
            ctx.AddRange(
                new SystemModule { ModuleId = 1, SystemType = 1, ModuleName = "Stock", OrderNo = 2 },
                new SystemModule { ModuleId = 2, SystemType = 1, ModuleName = "Sales", OrderNo = 1 },
                new SystemModule { ModuleId = 3, SystemType = 1, ModuleName = "Admin", OrderNo = 0 },
                new SystemModule { ModuleId = 1, SystemType = 2, ModuleName = "Other system", OrderNo = 0 },
                new SystemModuleToRole { ModuleId = 1, SystemType = 1, RoleId = 5 },
                new SystemModuleToRole { ModuleId = 2, SystemType = 1, RoleId = 5 },
                new SystemModuleToRole { ModuleId = 1, SystemType = 2, RoleId = 5 },
                new SystemModuleToRole { ModuleId = 3, SystemType = 1, RoleId = 6 });
            // All screens are in system 1: 10, 11 and 14 are top entries, 12 and 13 sit under 10,
            // and 15 sits under 14.
            AddScreen(ctx, 10, 1, 0, "Stock menu", "/stock", 2, 5);
            AddScreen(ctx, 11, 2, 0, "Sales menu", "/sales", 1, 5);
            AddScreen(ctx, 12, 1, 10, "Adjustment", "/stock/aj", 2, 5);
            AddScreen(ctx, 13, 1, 10, "Receipt", "/stock/rc", 1, 5);
            AddScreen(ctx, 14, 3, 0, "Admin menu", "/admin", 0, 6);
            AddScreen(ctx, 15, 3, 14, "Users", "/admin/users", 0, 6);
            ctx.SaveChanges();
        }

        /// <summary>
        /// Adds a screen together with its one role grant, so each seeded screen has exactly one
        /// role.
        /// </summary>
        private static void AddScreen(AppDbContext ctx, int screenId, int moduleId, int parentScreenId, string name, string url, int orderNo, int roleId)
        {
            ctx.Add(new SystemScreen { ScreenId = screenId, SystemType = 1, ModuleId = moduleId, ParentScreenId = parentScreenId, ScreenName = name, RequestUrl = url, OrderNo = orderNo });
            ctx.Add(new SystemScreenToRole { ScreenId = screenId, SystemType = 1, RoleId = roleId });
        }

        [Fact]
        public async Task GetModuleByRoleIdAnswersTheRolesModulesOfOneSystemInOrder()
        {
            using var ctx = NewContext();
            var modules = await new SystemService(ctx).GetModuleByRoleId(5, 1);
            // Admin belongs to role 6 and Other system to system 2, which leaves Sales then Stock
            // by OrderNo 1 and 2.
            Assert.Equal(new[] { "Sales", "Stock" }, modules.Select(x => x.ModuleName));
        }

        [Fact]
        public async Task GetModuleIdAnswersTheModuleOfAUrlOrZero()
        {
            using var ctx = NewContext();
            var service = new SystemService(ctx);
            // /stock/aj is seeded only as the RequestUrl of screen 12, whose module is 1; an
            // unknown URL answers 0 rather than an error.
            Assert.Equal(1, await service.GetModuleId("/stock/aj", 1));
            Assert.Equal(0, await service.GetModuleId("/unknown", 1));
        }

        [Fact]
        public async Task UserMenusAnswerTheRolesTopAndChildScreensInOrder()
        {
            using var ctx = NewContext();
            var service = new SystemService(ctx);
            // Role 5's top screens come by OrderNo, Sales 1 before Stock 2. Its submenu holds the
            // child screens Receipt 1 before Adjustment 2 and leaves out role 6's Users.
            Assert.Equal(new[] { "Sales menu", "Stock menu" }, (await service.GetUserMenu(5, 1)).Select(x => x.ScreenName));
            Assert.Equal(new[] { "Receipt", "Adjustment" }, (await service.GetUserSubMenu(5, 1)).Select(x => x.ScreenName));
        }

        [Fact]
        public void ReportErrorLogWritesOneRow()
        {
            using var ctx = NewContext();
            // The call is synchronous and must have saved by the time it returns, as another
            // context then finds the row.
            new SystemService(ctx).ReportErrorLog(new SystemErrorLog { ErrorMessage = "disk full" });

            using var check = NewContext();
            var saved = Assert.Single(check.SystemErrorLogs);
            Assert.Equal("disk full", saved.ErrorMessage);

            // Reusing the saved Id clashes on the key, and the DbUpdateException must reach the
            // caller.
            var failing = new SystemErrorLog { Id = saved.Id, ErrorMessage = "again" };
            using var again = NewContext();
            Assert.ThrowsAny<DbUpdateException>(() => new SystemService(again).ReportErrorLog(failing));
        }
    }
}
