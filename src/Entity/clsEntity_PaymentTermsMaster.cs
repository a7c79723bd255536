/*
 * Payment-terms group number and name, served by PaymentTerms_DropDownValues.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_PaymentTermsMaster
    {
        public string GroupNumber { get; set; }
        public string PaymentTermsGroupName { get; set; }
    }
}
