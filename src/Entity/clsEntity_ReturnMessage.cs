/*
 * Outcome record: a success flag plus document entry, code and description strings for the
 * message.
 */
using System;

namespace PDFScannerCore.Entity
{
    public class clsEntity_ReturnMessage
    {
        public Boolean ReturnType { get; set; }
        public string ReturnMessage_DocEntry { get; set; }
        public string ReturnMessage_Code { get; set; }
        public string ReturnMessage_Description { get; set; }
    }
}
