/*
 * Currency code and name pair served by Currency_DropDownValues.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_Currency
    {
        public string CurrCode { get; set; }
        public string CurrName { get; set; }
    }
}
