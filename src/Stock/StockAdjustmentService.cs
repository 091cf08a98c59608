/*
 * Keeps stock adjustment documents (a header with detail lines) in the database, scoped per
 * subscriber through SubscribeId on every query. Adding a document takes the next "AJ" number from
 * a per-subscriber counter row, then saves the header and its lines. Updating a document
 * reconciles the stored lines against the supplied list, and cancelling it also writes a reason
 * row. Add, update and cancel each run in one transaction on the shared context, so a failure part
 * way rolls back every earlier save. Every method except GetCancelledBy reports its outcome as a
 * string: "" for success, "NotFound", or exception text.
 */
using System.Collections.Generic;
using Database.Model;
using Database.Model.Inventory;
using System.Linq;
using System.Threading.Tasks;
using Database.Model.System;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Database.Repo.Stock
{
    public class StockAdjustmentService : IStockAdjustmentService
    {
        /// <summary>
        /// One context serves every method, so each method's SaveChangesAsync calls and its
        /// transaction all go through the same change tracker and connection.
        /// </summary>
        private readonly AppDbContext _ctx;
        public StockAdjustmentService(AppDbContext ctx)
        {
            _ctx = ctx;
        }

        /// <summary>
        /// Returns "" on success; on failure it returns the raw exception text, without the
        /// "Error:" prefix that the other methods add.
        /// </summary>
        public async Task<string> AddRecord(StockAdjustment header, List<StockAdjustmentDtl> details)
        {
            string result = "";

            using (IDbContextTransaction transaction = await _ctx.Database.BeginTransactionAsync())
            {
                try
                {
                    // Each subscriber has its own "AJ" counter row. It is advanced in the database
                    // before it is read, which holds the row for this transaction, so two requests
                    // at once cannot take the same number.
                    var _counter = _ctx.DocumentNumbers.Where(x => x.DocType == "AJ" && x.SubscribeId == header.SubscribeId);
                    // ExecuteUpdateAsync runs straight against the database and skips the change
                    // tracker, so the increment takes effect before SaveChangesAsync is called.
                    await _counter.ExecuteUpdateAsync(s => s.SetProperty(x => x.DocNo, x => x.DocNo + 1));
                    // AsNoTracking reads the value as it stands after the increment; for example,
                    // a stored 41 becomes 42 and 42 is used.
                    var _docNoSetting = await _counter.AsNoTracking().FirstOrDefaultAsync();
                    int _docNo = 0;
                    int _docPadding = 0;
                    // With no counter row, the update above touched nothing, so numbering starts
                    // at 1 and a row holding 1 is created; the next call then increments it to 2.
                    if (_docNoSetting == null)
                    {
                        _docNo = 1;
                        _docPadding = 5; //set to default value;

                        var docNoSetting = new DocumentNumber()
                        {
                            DocNo = 1,
                            DocType = "AJ",
                            SubscribeId = header.SubscribeId,
                            DocPadding = 5 //set to default value;
                        };
                        _ctx.Add(docNoSetting);
                    }
                    else
                    {
                        _docNo = _docNoSetting.DocNo;
                        _docPadding = _docNoSetting.DocPadding;
                    }
                    // Persists the new counter row when one was added; otherwise the increment is
                    // already in the database.
                    await _ctx.SaveChangesAsync();
                    // The number is zero-padded to DocPadding digits: number 42 with padding 5
                    // gives "AJ-00042".
                    var newDocNo = "AJ-" + _docNo.ToString("D" + _docPadding);

                    // On creation the posted date always equals the document date, and UpdateCount
                    // starts at 1 so each later update or cancel can increment it.
                    header.PostedDate = header.DocDate;
                    header.DocNo = newDocNo;
                    header.UpdateCount = 1;
                    _ctx.Add(header);
                    // The header is saved before any lines so that its DocKey, as saved, can be
                    // copied into every detail row.
                    await _ctx.SaveChangesAsync();

                    // Each line takes its creator, modifier and subscriber from the header,
                    // whatever the caller set on it.
                    foreach (var item in details)
                    {
                        item.DocKey = header.DocKey;
                        item.CDate = global::System.DateTime.UtcNow;
                        item.CreatedBy = header.CreatedBy;
                        item.MDate = global::System.DateTime.UtcNow;
                        item.ModifiedBy = header.CreatedBy;
                        item.SubscribeId = header.SubscribeId;
                        _ctx.Add(item);
                    }
                    await _ctx.SaveChangesAsync();
                    await transaction.CommitAsync();
                    result = "";
                }
                catch (global::System.Exception ex)
                {
                    // Rolling back also undoes the counter increment, so a failed add does not use
                    // up a document number.
                    await transaction.RollbackAsync();
                    result = ex.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns "" on success, "NotFound" when no header matches the key within the subscriber,
        /// or "Error:" followed by the exception text.
        /// </summary>
        public async Task<string> UpdateRecord(StockAdjustment header, List<StockAdjustmentDtl> details)
        {
            string result = "";

            using (IDbContextTransaction transaction = await _ctx.Database.BeginTransactionAsync())
            {
                try
                {
                    // The subscriber filter means a DocKey that belongs to another subscriber is
                    // treated as not found.
                    var updateHeader = await _ctx.StockAdjustments.FirstOrDefaultAsync(x => x.DocKey == header.DocKey && x.SubscribeId == header.SubscribeId);
                    if (updateHeader == null)
                    {
                        await transaction.RollbackAsync();
                        result = "NotFound";
                    }
                    else
                    {
                        updateHeader.DocDate = header.DocDate;
                        updateHeader.PostedDate = header.PostedDate;
                        updateHeader.Description = header.Description;
                        updateHeader.Cancelled = header.Cancelled;
                        updateHeader.WriteOff = header.WriteOff;
                        updateHeader.Cancelled = header.Cancelled;
                        updateHeader.DocAmount = header.DocAmount;
                        updateHeader.AuthBy = header.AuthBy;
                        updateHeader.Reason = header.Reason;
                        updateHeader.Remark = header.Remark;
                        // UpdateCount is incremented on the stored value, so it counts saves since
                        // creation rather than taking any count the caller sent.
                        updateHeader.UpdateCount = updateHeader.UpdateCount + 1;
                        updateHeader.ModifiedBy = header.ModifiedBy;
                        updateHeader.MDate = global::System.DateTime.UtcNow;

                        await _ctx.SaveChangesAsync();

                        var savedItems = await _ctx.StockAdjustmentDtls.Where(x => x.DocKey == header.DocKey && x.SubscribeId == header.SubscribeId).ToListAsync();
                        foreach (var item in savedItems)
                        {
                            // A supplied line with a nonzero DtlKey that matches no stored line is
                            // neither updated nor inserted.
                            var updateItem = details.FirstOrDefault(x => x.DtlKey == item.DtlKey);
                            var dbItem = await _ctx.StockAdjustmentDtls.FirstOrDefaultAsync(x => x.DtlKey == item.DtlKey && x.DocKey == updateHeader.DocKey && x.SubscribeId == header.SubscribeId);

                            // Lines dropped from the list are soft-deleted by flag and stay in the
                            // table.
                            if (updateItem == null)
                            {
                                dbItem.DeletedFlag = true;
                                dbItem.DeletedBy = header.ModifiedBy;
                            }
                            else
                            {
                                dbItem.Seq = updateItem.Seq;
                                dbItem.ItemKey = updateItem.ItemKey;
                                dbItem.ItemCode = updateItem.ItemCode;
                                dbItem.ItemDesc = updateItem.ItemDesc;
                                dbItem.QTY = updateItem.QTY;
                                dbItem.UOM = updateItem.UOM;
                                dbItem.UnitPrice = updateItem.UnitPrice;
                                dbItem.Amount = updateItem.Amount;

                                dbItem.LocId = updateItem.LocId;
                                dbItem.LocCode = updateItem.LocCode;

                                dbItem.ModifiedBy = header.ModifiedBy;
                                dbItem.MDate = global::System.DateTime.UtcNow;
                            }
                            await _ctx.SaveChangesAsync();
                        }
                        // A DtlKey of 0 marks a line the caller has not saved yet; it is added
                        // with the same stamping as in AddRecord.
                        foreach (var item in details.Where(x => x.DtlKey == 0))
                        {
                            item.DocKey = updateHeader.DocKey;
                            item.CDate = global::System.DateTime.UtcNow;
                            item.CreatedBy = header.CreatedBy;
                            item.MDate = global::System.DateTime.UtcNow;
                            item.ModifiedBy = header.CreatedBy;
                            item.SubscribeId = header.SubscribeId;
                            _ctx.Add(item);
                        }
                        await _ctx.SaveChangesAsync();

                        await transaction.CommitAsync();
                        result = "";
                    }
                }
                catch (global::System.Exception ex)
                {
                    await transaction.RollbackAsync();
                    result = "Error:" + ex.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Increments the header's print counter with a single save and no explicit transaction.
        /// </summary>
        public async Task<string> UpdatePrintCount(int docKey, int subscribeId)
        {
            string result = "";
            try
            {
                var updateHeader = await _ctx.StockAdjustments.FirstOrDefaultAsync(x => x.DocKey == docKey && x.SubscribeId == subscribeId);
                updateHeader.PrintCount++;
                await _ctx.SaveChangesAsync();
                result = "";
            }
            catch (global::System.Exception ex)
            {
                result = "Error:" + ex.ToString();
            }
            return result;
        }
        /// <summary>
        /// Marks the document cancelled and records the reason, committing both together or
        /// neither. The return strings follow the same pattern as UpdateRecord.
        /// </summary>
        public async Task<string> CancelRecord(int docKey, string reason, string auditedBy, int subscribeId)
        {
            string result = "";

            using (IDbContextTransaction transaction = await _ctx.Database.BeginTransactionAsync())
            {
                try
                {
                    var updateHeader = await _ctx.StockAdjustments.FirstOrDefaultAsync(x => x.DocKey == docKey && x.SubscribeId == subscribeId);
                    if (updateHeader == null)
                    {
                        await transaction.RollbackAsync();
                        result = "NotFound";
                    }
                    else
                    {
                        updateHeader.Cancelled = true;
                        updateHeader.UpdateCount = updateHeader.UpdateCount + 1;
                        updateHeader.ModifiedBy = auditedBy;
                        updateHeader.MDate = global::System.DateTime.UtcNow;
                        await _ctx.SaveChangesAsync();

                        var newReason = new CancelDocumentReason();
                        // The reason row stores the document key in its DocNo field, not the "AJ-"
                        // number; GetCancelledBy looks it up by that key.
                        newReason.DocNo = docKey;
                        newReason.DocType = "AJ";
                        newReason.Reason = reason;
                        newReason.AuditedBy = auditedBy;
                        newReason.AuditedDate = global::System.DateTime.UtcNow;
                        newReason.SubscribeId = subscribeId;
                        _ctx.Add(newReason);
                        await _ctx.SaveChangesAsync();

                        await transaction.CommitAsync();
                        result = "";
                    }
                }
                catch (global::System.Exception ex)
                {
                    await transaction.RollbackAsync();
                    result = "Error:" + ex.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns who cancelled the document, or "" if no reason row exists.
        /// </summary>
        public async Task<string> GetCancelledBy(int docKey, int subscribeId)
        {
            // Matches on document key, the "AJ" type and subscriber, so reason rows for other
            // document types that share the same key are not picked up.
            var reason = await _ctx.CancelDocumentReasons.FirstOrDefaultAsync(x => x.DocNo == docKey && x.DocType == "AJ" && x.SubscribeId == subscribeId);
            return reason != null ? reason.AuditedBy : "";
        }
    }
}
