/*
 * Declares IPOSOrderService, an interface with no members to implement.
 */
namespace Database.Repo.POS
{
    public interface IPOSOrderService
    {
    }
}
