/*
 * One logged error message, keyed by Id through EF Core convention.
 */
namespace Database.Model.System
{
    public class SystemErrorLog
    {
        public int Id { get; set; }
        public string ErrorMessage { get; set; }
    }
}
