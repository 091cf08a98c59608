/*
 * Declares an async contract for stock received documents: saving a header with its detail lines,
 * counting prints, cancelling, and finding who cancelled.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Database.Model.Inventory;
namespace Database.Repo.Stock
{
    public interface IStockReceivedService
    {
        Task<string> AddRecord(StockReceived header, List<StockReceivedDtl> details);
        Task<string> UpdateRecord(StockReceived header, List<StockReceivedDtl> details);
        Task<string> UpdatePrintCount(int docKey, int subscribeId);
        /// <summary>
        /// Cancel and the cancelled-by lookup take docNo, while UpdatePrintCount takes docKey.
        /// </summary>
        Task<string> CancelRecord(int docNo, string reason, string auditedBy, int subscribeId);
        Task<string> GetCancelledBy(int docNo, int subscribeId);
    }
}
