/*
 * Declares an async contract for stock adjustment documents: saving a header with its detail
 * lines, counting prints, and cancelling with a reason and auditor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Database.Model.Inventory;
namespace Database.Repo.Stock
{
    public interface IStockAdjustmentService
    {
        Task<string> AddRecord(StockAdjustment header, List<StockAdjustmentDtl> details);
        Task<string> UpdateRecord(StockAdjustment header, List<StockAdjustmentDtl> details);
        /// <summary>
        /// The print count, cancel and lookup calls take a docKey and a subscribeId.
        /// </summary>
        Task<string> UpdatePrintCount(int docKey, int subscribeId);
        Task<string> CancelRecord(int docKey, string reason, string auditedBy, int subscribeId);
        Task<string> GetCancelledBy(int docKey, int subscribeId);
    }
}
