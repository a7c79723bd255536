/*
 * Holds one approval entry: approver, remark and status, all as strings.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_APInvoice_Approver_Rows
    {
        public string U_Appr { get; set; }
        public string U_ApprRem { get; set; }
        public string U_ApprStat { get; set; }
    }
}
