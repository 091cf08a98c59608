/*
 * Implements IPOSOrderService by keeping the constructor-supplied AppDbContext in a read-only
 * field.
 */
using Database.Model;

namespace Database.Repo.POS
{
    public class POSOrderService : IPOSOrderService
    {
        private readonly AppDbContext _ctx; 
        public POSOrderService(AppDbContext ctx)
        { 
            _ctx = ctx; 
        }
    }
}
