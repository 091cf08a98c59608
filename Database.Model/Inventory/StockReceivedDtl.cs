/*
 * One line of a stock receipt, tied to its header by DocKey and ordered on it by Seq. ItemKey and
 * ItemCode, and LocId and LocCode, are stored side by side with no navigation properties.
 * DeletedFlag marks a line that UpdateRecord dropped while keeping the row.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Database.Model.Inventory
{
    public class StockReceivedDtl
    {
        [Key]
        public int DtlKey { get; set; }
        public int DocKey { get; set; }
        public int SubscribeId { get; set; }
        public int Seq { get; set; }
        public int ItemKey { get; set; }
        public string ItemCode { get; set; }
        public string ItemDesc { get; set; }
        public decimal QTY { get; set; }
        public string UOM { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Amount { get; set; }
        public int LocId { get; set; }
        public string LocCode { get; set; }
        public bool DeletedFlag { get; set; }
        public string DeletedBy { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime MDate { get; set; }
    }
}
