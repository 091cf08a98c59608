/*
 * Menu module of one system. ModuleId is not unique by itself, because the key pairs it with
 * SystemType, and OrderNo sets the order in which GetModuleByRoleId answers.
 */
using Microsoft.EntityFrameworkCore;

namespace Database.Model.System
{
    [PrimaryKey(nameof(ModuleId), nameof(SystemType))]
    public class SystemModule
    {
        public int ModuleId { get; set; }
        public int SystemType { get; set; }
        public string ModuleName { get; set; }
        public string ModuleDesc { get; set; }
        public string ModuleIcon { get; set; }
        public string UrlFirstScreen { get; set; }
        public bool ModuleStatus { get; set; }
        public int OrderNo { get; set; }
    }
}
