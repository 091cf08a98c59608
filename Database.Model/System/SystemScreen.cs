using Microsoft.EntityFrameworkCore;

namespace Database.Model.System
{
    /// <summary>
    /// A menu entry: ParentScreenId 0 puts it on the top menu, above 0 under that parent screen.
    /// </summary>
    [PrimaryKey(nameof(ScreenId), nameof(SystemType))]
    public class SystemScreen
    {
        public int ScreenId { get; set; }
        public int SystemType { get; set; }
        public int ModuleId { get; set; }
        public int ParentScreenId { get; set; }
        public string ScreenName { get; set; }
        public string IconClass { get; set; }
        public string RequestUrl { get; set; }
        public bool ChildNode { get; set; }
        public int OrderNo { get; set; }
    }
}
