/*
 * Pairs an integer contact code with a name; clsEntity_BPMaster.ContactEmployees holds these.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_ContactPersonMaster
    {
        public int CntctCode { get; set; }
        public string Name { get; set; }
    }
}
