/*
 * Grants a role one module of one system, and the three-part key allows each grant only once.
 */
using Microsoft.EntityFrameworkCore;

namespace Database.Model.System
{
    [PrimaryKey(nameof(ModuleId), nameof(SystemType), nameof(RoleId))]
    public class SystemModuleToRole
    {
        public int ModuleId { get; set; }
        public int SystemType { get; set; }
        public int RoleId { get; set; }
    }
}
