/*
 * Department code and name pair served by Department_DropDownValues.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_Department
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
