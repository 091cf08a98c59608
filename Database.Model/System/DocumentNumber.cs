/*
 * Counter for one subscriber's document type, holding the last number issued and its padded width.
 */
namespace Database.Model.System
{
    public class DocumentNumber
    {
        public int Id { get; set; }
        public int SubscribeId { get; set; }
        public string DocType { get; set; }
        public int DocNo { get; set; }
        public int DocPadding { get; set; }
    }
}
