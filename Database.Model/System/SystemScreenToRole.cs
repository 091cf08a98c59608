/*
 * Grants a role one screen of one system, and the three-part key allows each grant only once.
 */
using Microsoft.EntityFrameworkCore;

namespace Database.Model.System
{
    [PrimaryKey(nameof(ScreenId), nameof(SystemType), nameof(RoleId))]
    public class SystemScreenToRole
    {
        public int ScreenId { get; set; }
        public int SystemType { get; set; }
        public int RoleId { get; set; }
    }
}
