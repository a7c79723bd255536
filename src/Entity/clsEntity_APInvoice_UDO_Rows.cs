/*
 * One invoice line whose tax rate, tax amount and line total are doubles. This differs from
 * clsEntity_TaxCode, which keeps Rate as a string.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_APInvoice_UDO_Rows
    {
        public string U_Dscription { get; set; }
        public string U_Account { get; set; }
        public string U_TaxCode { get; set; }
        public double U_TaxRate { get; set; }
        public double U_TaxAmount { get; set; }
        public double U_LineTotal { get; set; }
    }
}
