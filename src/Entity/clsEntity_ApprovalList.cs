/*
 * Holds a creator and three approver values, all strings, matching the invoice's approver slots.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_ApprovalList
    {
        public string U_Creator { get; set; }
        public string U_Appr1 { get; set; }
        public string U_Appr2 { get; set; }
        public string U_Appr3 { get; set; }
    }
}
