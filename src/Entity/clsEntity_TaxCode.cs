/*
 * Tax code row whose Rate is text, so callers must parse it before doing arithmetic.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_TaxCode
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Rate { get; set; }
    }
}
