/*
 * Pairs an account code with its name for the account drop-down.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_AccountMaster
    {
        public string AcctCode { get; set; }
        public string AcctName { get; set; }
    }
}
