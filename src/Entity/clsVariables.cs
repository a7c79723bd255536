/*
 * Process-wide static holder for a web root path. It stays null until assigned, and every caller
 * in the process sees the last value set.
 */
namespace PDFScannerCore.Entity
{
    public class clsVariables
    {
        private static string sWebRootPath;
        public static string WebRootPath
        {
            get
            {
                return sWebRootPath;
            }
            set
            {
                sWebRootPath = value;
            }
        }
    }
}
