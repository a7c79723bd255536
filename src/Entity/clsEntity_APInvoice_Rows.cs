/*
 * One invoice line with account, description and tax group. Both amounts default to zero when
 * unset.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_APInvoice_Rows
    {
        public string AccountCode { get; set; }
        public string ItemDescription { get; set; }
        public string VatGroup { get; set; }
        public double NetTaxAmount { get; set; }
        public double LineTotal { get; set; }
    }
}
