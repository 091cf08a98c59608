/*
 * Stores stock-receipt documents for one subscriber at a time inside EF Core transactions.
 * AddRecord numbers a new receipt from the subscriber's "RC" counter row, saves the header, and
 * then saves its lines under the header's DocKey. UpdateRecord rewrites the header and reconciles
 * its lines against the incoming list. CancelRecord flags a header and writes a cancel-reason row
 * keyed by the same integer that GetCancelledBy later looks up. The write methods report success
 * as an empty string and failure as a message, either "NotFound" or exception text, rather than
 * throwing.
 */
using Database.Model;
using Database.Model.Inventory;
using Database.Model.System;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Database.Repo.Stock
{
    /// <summary>
    /// Keeps stock-receipt ("RC") headers and their lines, plus each subscriber's running-number
    /// row and the cancel reasons. Every query filters by SubscribeId.
    /// </summary>
    public class StockReceivedService : IStockReceivedService
    {
        private readonly AppDbContext _ctx;
        public StockReceivedService(AppDbContext ctx)
        {
            _ctx = ctx;
        }

        /// <summary>
        /// Creates a receipt and its lines in one transaction; on failure it rolls back and returns
        /// the exception text without the "Error:" prefix the other methods add.
        /// </summary>
        public async Task<string> AddRecord(StockReceived header, List<StockReceivedDtl> details)
        {
            using var transaction = await _ctx.Database.BeginTransactionAsync();
            try
            {
                // These defaults apply when the subscriber has no counter row yet: the first
                // number is 1, padded to five digits.
                int newDocNo = 1;
                int pad = 5;
                // The counter is advanced in the database before it is read, which holds the row for
                // this transaction, so two receipts at once cannot take the same number.
                var counter = _ctx.DocumentNumbers.Where(x => x.DocType == "RC" && x.SubscribeId == header.SubscribeId);
                await counter.ExecuteUpdateAsync(s => s.SetProperty(x => x.DocNo, x => x.DocNo + 1));
                var documentNumber = await counter.AsNoTracking().FirstOrDefaultAsync();

                // With no counter row, the update above touched nothing and the read returns null,
                // so a row starting at DocNo 1 is created; the next receipt finds that row and
                // advances it to 2.
                if (documentNumber == null)
                {
                    newDocNo = 1; 
                    DocumentNumber newDoc = new DocumentNumber();
                    newDoc.DocNo = 1; 
                    newDoc.DocType = "RC";
                    newDoc.SubscribeId = header.SubscribeId;
                    newDoc.DocPadding = 5;
                    _ctx.Add(newDoc);
                }
                else
                {
                    newDocNo = documentNumber.DocNo;
                    pad = documentNumber.DocPadding;
                }
                // Persists the new counter row, if one was added, before the header takes its
                // number.
                await _ctx.SaveChangesAsync();
                // The "D" format pads to at least pad digits: counter 42 with padding 5 gives
                // "RC-00042", while 123456 gives "RC-123456", because wider numbers are not cut.
                string formattedDocNo = "RC-" + newDocNo.ToString("D" + pad);

                // A new receipt is posted on its document date and starts at UpdateCount 1;
                // UpdateRecord and CancelRecord each add one.
                header.PostedDate = header.DocDate;
                header.DocNo = formattedDocNo;
                header.UpdateCount = 1;
                _ctx.Add(header);
                // The header is saved before the lines so that, if DocKey is generated by the
                // database, EF Core has filled it in before each line copies it.
                await _ctx.SaveChangesAsync();

                // Each line takes its key, subscriber and audit fields from the header, overriding
                // whatever the caller set, and all lines are written in one save.
                foreach (var item in details)
                {
                    item.DocKey = header.DocKey;
                    item.CDate = DateTime.UtcNow;
                    item.CreatedBy = header.CreatedBy;
                    item.MDate = DateTime.UtcNow;
                    item.ModifiedBy = header.CreatedBy;
                    item.SubscribeId = header.SubscribeId;
                    _ctx.Add(item);
                }
                await _ctx.SaveChangesAsync();

                await transaction.CommitAsync();

                return "";
            }
            catch (Exception ex)
            {
                await transaction.RollbackAsync();
                return ex.ToString();
            }
        }
        /// <summary>
        /// Overwrites the header's editable fields and reconciles its lines. Returns "" on success,
        /// "NotFound" when no header with this DocKey exists for the subscriber, or "Error:" plus
        /// the exception text.
        /// </summary>
        public async Task<string> UpdateRecord(StockReceived header, List<StockReceivedDtl> details)
        {
            using var transaction = await _ctx.Database.BeginTransactionAsync();
            try
            {
                StockReceived updateHeader = await _ctx.StockReceiveds.FirstOrDefaultAsync(x => x.DocKey == header.DocKey && x.SubscribeId == header.SubscribeId);
                if (updateHeader == null)
                {
                    await transaction.RollbackAsync();
                    return "NotFound";
                }
                updateHeader.DocDate = header.DocDate;
                updateHeader.PostedDate = header.PostedDate;
                updateHeader.Description = header.Description;
                updateHeader.Cancelled = header.Cancelled;
                updateHeader.Cancelled = header.Cancelled;
                updateHeader.DocAmount = header.DocAmount;
                updateHeader.AuthBy = header.AuthBy;

                updateHeader.Reason = header.Reason;
                updateHeader.Remark = header.Remark;
                // UpdateCount rises by one per successful edit, so a receipt that is created and
                // then edited twice holds 3.
                updateHeader.UpdateCount = updateHeader.UpdateCount + 1;
                updateHeader.ModifiedBy = header.ModifiedBy;
                updateHeader.MDate = DateTime.UtcNow;
                await _ctx.SaveChangesAsync();

                // The stored lines drive the loop: each one either takes the values of the
                // incoming line with the same DtlKey or, if none is sent, is marked deleted rather
                // than removed.
                var allExistRecord = await _ctx.StockReceivedDtls.Where(x => x.DocKey == updateHeader.DocKey && x.SubscribeId == header.SubscribeId).ToListAsync();
                foreach (var item in allExistRecord)
                {
                    var matchRecord = details.FirstOrDefault(x => x.DtlKey == item.DtlKey);
                    var updateDetail = await _ctx.StockReceivedDtls.FirstOrDefaultAsync(x => x.DtlKey == item.DtlKey && x.DocKey == updateHeader.DocKey && x.SubscribeId == header.SubscribeId);
                    // A soft-deleted line stays in the table with DeletedFlag set, so it still
                    // appears in any query that does not filter on that flag.
                    if (matchRecord == null)
                    {
                        updateDetail.DeletedFlag = true;
                        updateDetail.DeletedBy = header.ModifiedBy;
                    }
                    else
                    {
                        updateDetail.Seq = matchRecord.Seq;
                        updateDetail.ItemKey = matchRecord.ItemKey;
                        updateDetail.ItemCode = matchRecord.ItemCode;
                        updateDetail.ItemDesc = matchRecord.ItemDesc;
                        updateDetail.QTY = matchRecord.QTY;
                        updateDetail.UOM = matchRecord.UOM;
                        updateDetail.UnitPrice = matchRecord.UnitPrice;
                        updateDetail.Amount = matchRecord.Amount;
                        updateDetail.LocId = matchRecord.LocId;
                        updateDetail.LocCode = matchRecord.LocCode;
                        updateDetail.ModifiedBy = header.ModifiedBy;
                        updateDetail.MDate = DateTime.UtcNow;
                    }
                    await _ctx.SaveChangesAsync();
                }
                // Incoming lines with DtlKey 0 are treated as new and inserted. An incoming line
                // whose nonzero DtlKey matches no stored line is handled by neither loop and is
                // not saved.
                var newAddList = details.Where(x => x.DtlKey == 0).ToList();
                foreach (var item in newAddList)
                {
                    item.DocKey = header.DocKey;
                    item.CDate = DateTime.UtcNow;
                    item.CreatedBy = header.CreatedBy;
                    item.MDate = DateTime.UtcNow;
                    item.ModifiedBy = header.CreatedBy;
                    item.SubscribeId = header.SubscribeId;
                    _ctx.Add(item);
                }
                await _ctx.SaveChangesAsync();
                await transaction.CommitAsync();
                return "";

            }
            catch (Exception ex)
            {
                await transaction.RollbackAsync();
                return "Error:" + ex.ToString();
            }
        }

        /// <summary>
        /// Adds one to the header's PrintCount in a single save, without a transaction. When no
        /// header matches, the resulting exception is caught and returned as an "Error:" string
        /// like any other failure.
        /// </summary>
        public async Task<string> UpdatePrintCount(int docKey, int subscribeId)
        {
            try
            {
                var header = await _ctx.StockReceiveds.FirstOrDefaultAsync(x => x.DocKey == docKey && x.SubscribeId == subscribeId);
                header.PrintCount += 1;
                await _ctx.SaveChangesAsync();
                return "";
            }
            catch (Exception ex)
            {
                return "Error:" + ex.ToString();
            }
        }

        /// <summary>
        /// The docNo argument is matched against the header's DocKey and then stored as the reason
        /// row's DocNo, so GetCancelledBy finds the reason only when it is given that same DocKey.
        /// </summary>
        public async Task<string> CancelRecord(int docNo, string reason, string auditedBy, int subscribeId)
        {
            using var transaction = await _ctx.Database.BeginTransactionAsync();
            try
            {
                var cancelledDoc = await _ctx.StockReceiveds.FirstOrDefaultAsync(x => x.DocKey == docNo && x.SubscribeId == subscribeId);
                if (cancelledDoc == null)
                {
                    await transaction.RollbackAsync();
                    return "NotFound";
                }

                // The flag change and the reason row are saved separately but commit together, so
                // a failure while writing the reason also undoes the Cancelled flag.
                cancelledDoc.Cancelled = true;
                cancelledDoc.UpdateCount = cancelledDoc.UpdateCount + 1;
                cancelledDoc.ModifiedBy = auditedBy;
                cancelledDoc.MDate = DateTime.UtcNow;
                await _ctx.SaveChangesAsync();

                CancelDocumentReason newReason = new CancelDocumentReason();
                newReason.DocNo = docNo;
                newReason.DocType = "RC";
                newReason.Reason = reason;
                newReason.AuditedBy = auditedBy;
                newReason.AuditedDate = DateTime.UtcNow;
                newReason.SubscribeId = subscribeId;
                _ctx.Add(newReason);
                await _ctx.SaveChangesAsync();

                await transaction.CommitAsync();
                return "";

            }
            catch (Exception ex)
            {
                await transaction.RollbackAsync();
                return "Error:" + ex.ToString();
            }

        }

        /// <summary>
        /// Returns the AuditedBy of the first "RC" cancel reason found for this number and
        /// subscriber, or "" if there is none.
        /// </summary>
        public async Task<string> GetCancelledBy(int docNo, int subscribeId)
        {
            // Matching on DocType "RC" keeps out reasons for other document types that share the
            // number.
            var reason = await _ctx.CancelDocumentReasons.FirstOrDefaultAsync(x => x.DocNo == docNo && x.DocType == "RC" && x.SubscribeId == subscribeId);
            return reason != null ? reason.AuditedBy : "";
        }
    }
}
