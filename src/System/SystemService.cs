/*
 * Reads role-based navigation data from the database through an injected Entity Framework context,
 * and writes error log rows back to it. The module and screen queries join each definition table
 * to its role mapping table on both the id and SystemType, so a role sees only entries mapped for
 * the same system type. Results are projected into new untracked objects sorted by OrderNo.
 * Top-level menu entries and sub-entries come from two separate queries, split on ParentScreenId.
 */
using Database.Model;
using Database.Model.System;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Database.Repo.System
{
    public class SystemService : ISystemService
    {
        /// <summary>
        /// Every method here shares this one context, and whoever constructs the service owns its
        /// lifetime.
        /// </summary>
        private readonly AppDbContext _ctx;
        public SystemService(AppDbContext ctx)
        {
            _ctx = ctx;
        }

        public async Task<List<SystemModule>> GetModuleByRoleId(int RoleId, int SystemType)
        {
            // The projection copies only the listed columns, so ModuleId and SystemType on the
            // returned objects keep their default values.
            return await (from a in _ctx.SystemModules
                          join b in _ctx.SystemModuleToRoles on new { a.ModuleId, a.SystemType } equals new { b.ModuleId, b.SystemType }
                          where b.RoleId == RoleId && a.SystemType == SystemType
                          select new SystemModule()
                          {
                              ModuleName = a.ModuleName,
                              ModuleDesc = a.ModuleDesc,
                              ModuleIcon = a.ModuleIcon,
                              ModuleStatus = a.ModuleStatus,
                              UrlFirstScreen = a.UrlFirstScreen,
                              OrderNo = a.OrderNo
                          }).AsNoTracking().OrderBy(o => o.OrderNo).ToListAsync();
        }

        public async Task<int> GetModuleId(string ModuleUrl, int SystemType)
        {
            // If several screens share the same URL and system type, the row taken is whichever
            // one the database returns first, since no ordering is applied.
            var data = await _ctx.SystemScreens.Where(x => x.RequestUrl == ModuleUrl && x.SystemType == SystemType).FirstOrDefaultAsync();
            // Zero doubles as "not found": an unknown URL yields 0.
            return data != null ? data.ModuleId : 0;
        }

        public async Task<List<SystemScreen>> GetUserMenu(int RoleId, int SystemType)
        {
            // A ParentScreenId of 0 marks a top-level entry. Distinct collapses repeats when the
            // role mapping table holds more than one matching row for the same screen.
            return await (from a in _ctx.SystemScreens
                          join b in _ctx.SystemScreenToRoles on new { a.ScreenId, a.SystemType } equals new { b.ScreenId, b.SystemType }
                          where b.RoleId == RoleId && a.ParentScreenId == 0 && a.SystemType == SystemType
                          select new SystemScreen()
                          {
                              ScreenId = a.ScreenId,
                              ScreenName = a.ScreenName,
                              IconClass = a.IconClass,
                              RequestUrl = a.RequestUrl,
                              ModuleId = a.ModuleId,
                              ChildNode = a.ChildNode,
                              ParentScreenId = a.ParentScreenId,
                              OrderNo = a.OrderNo
                          }).AsNoTracking().Distinct().OrderBy(o => o.OrderNo).ToListAsync();
        }

        public async Task<List<SystemScreen>> GetUserSubMenu(int RoleId, int SystemType)
        {
            // Same query as the top-level menu, except it keeps only screens with a positive
            // ParentScreenId.
            return await (from a in _ctx.SystemScreens
                          join b in _ctx.SystemScreenToRoles on new { a.ScreenId, a.SystemType } equals new { b.ScreenId, b.SystemType }
                          where b.RoleId == RoleId && a.ParentScreenId > 0 && a.SystemType == SystemType
                          select new SystemScreen()
                          {
                              ScreenId = a.ScreenId,
                              ScreenName = a.ScreenName,
                              IconClass = a.IconClass,
                              RequestUrl = a.RequestUrl,
                              ModuleId = a.ModuleId,
                              ChildNode = a.ChildNode,
                              ParentScreenId = a.ParentScreenId,
                              OrderNo = a.OrderNo
                          }).AsNoTracking().Distinct().OrderBy(o => o.OrderNo).ToListAsync();
        }

        public async Task<bool> IsAllowAccess(string UserId, string url, int SystemType)
        {
            var data = await _ctx.SystemScreens.Where(x => x.RequestUrl == url && x.SystemType == SystemType).FirstOrDefaultAsync();
            return true;
        }

        public void ReportErrorLog(SystemErrorLog error)
        {
            // SaveChanges runs synchronously and also commits any other pending changes tracked by
            // this shared context.
            _ctx.Add(error);
            _ctx.SaveChanges();
        }
    }
}
