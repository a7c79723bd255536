/*
 * One address of a business partner, linked back to its owner through CardCode. Every field is a
 * string, including AdresType and GSTRegnNo.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_BPMaster_AddressRows
    {
        public string Address { get; set; }
        public string AdresType { get; set; }
        public string CardCode { get; set; }
        public string GSTRegnNo { get; set; }
        public string State { get; set; }
        public string Street { get; set; }
        public string Block { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
    }
}
