/*
 * Audit row of one document cancellation, with its reason and auditor; Id is its key by EF Core
 * convention.
 */
using System;

namespace Database.Model.System
{
    public class CancelDocumentReason
    {
        public int Id { get; set; }
        public int SubscribeId { get; set; }
        public string DocType { get; set; }
        public int DocNo { get; set; }
        public string Reason { get; set; }
        public string AuditedBy { get; set; }
        public DateTime AuditedDate { get; set; }
    }
}
