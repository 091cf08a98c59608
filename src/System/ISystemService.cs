using System.Collections.Generic;
using System.Threading.Tasks;
using Database.Model.System;

namespace Database.Repo.System
{
    public interface ISystemService
    {
        Task<List<SystemModule>> GetModuleByRoleId(int RoleId, int SystemType);
        Task<int> GetModuleId(string ModuleUrl, int SystemType);
        Task<List<SystemScreen>> GetUserMenu(int RoleId, int SystemType);
        Task<List<SystemScreen>> GetUserSubMenu(int RoleId, int SystemType);
        /// <summary>
        /// Access is checked by user id and url, while the menu methods take a role id.
        /// </summary>
        Task<bool> IsAllowAccess(string UserId, string url, int SystemType);
        /// <summary>
        /// Returns once the log is written; a failed save throws to the caller.
        /// </summary>
        void ReportErrorLog(SystemErrorLog error);
    }
}
