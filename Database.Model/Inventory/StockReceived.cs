/*
 * Header row of one stock receipt, shaped like StockAdjustment but without WriteOff, with DocKey
 * as its key and as the link its lines carry. The tests expect CancelRecord to set Cancelled and
 * each UpdatePrintCount call to add one to PrintCount.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Database.Model.Inventory
{
    public class StockReceived
    {
        [Key]
        public int DocKey { get; set; }
        public int SubscribeId { get; set; }
        public string DocNo { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime PostedDate { get; set; }
        public string Description { get; set; }
        public string AuthBy { get; set; }
        public string Reason { get; set; }
        public string Remark { get; set; }
        public bool Cancelled { get; set; }
        public decimal DocAmount { get; set; }
        public int UpdateCount { get; set; }
        public int PrintCount { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime MDate { get; set; }
    }
}
