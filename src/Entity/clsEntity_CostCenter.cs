/*
 * Cost-center code and name, plus the integer dimension it belongs to.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_CostCenter
    {
        public string CenterCode { get; set; }
        public string CenterName { get; set; }
        public int InWhichDimension { get; set; }
    }
}
