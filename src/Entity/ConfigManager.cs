/*
 * Reads appsettings.json from the process's current directory once and serves single settings from
 * it through static getters. These cover the database connection, the service-layer login, mail
 * sending and the website address. The file is loaded by the static initializer on first use of
 * the class, so a missing file or bad JSON fails at that point. Later edits to the file are not
 * picked up.
 */
using Microsoft.Extensions.Configuration;
using System.IO;

namespace PDFScannerCore.Entity
{
    public static class ConfigManager
    {
        /// <summary>
        /// AddJsonFile without the optional flag requires the file to exist. The base path is the
        /// working directory, not the assembly folder.
        /// </summary>
        static IConfigurationRoot dbconfig = new ConfigurationBuilder()
                                                .SetBasePath(Directory.GetCurrentDirectory())
                                                .AddJsonFile("appsettings.json").Build();

        public static string GetConnectionString()
        {
            // Every getter expects its key to exist: the indexer yields null for a missing key,
            // and ToString then throws.
            return dbconfig["ConnectionStrings:DefaultConnection"].ToString();
        }

        public static string GetLicenseServer()
        {
            return dbconfig["SAP:LicenseServer"].ToString();
        }

        public static string GetServiceLayerURL()
        {
            return dbconfig["SAP:ServiceLayerURL"].ToString();
        }

        public static string GetSAPDatabase()
        {
            return dbconfig["SAP:SAPDatabase"].ToString();
        }

        public static string GetSAPUserCode()
        {
            return dbconfig["SAP:SAPUserCode"].ToString();
        }

        public static string GetSAPPassword()
        {
            return dbconfig["SAP:SAPPassword"].ToString();
        }

        public static string GetSMTP_Host()
        {
            return dbconfig["SMTP:SMTP_Host"].ToString();
        }

        public static string GetSMTP_Username()
        {
            return dbconfig["SMTP:SMTP_Username"].ToString();
        }

        public static string GetSMTP_Password()
        {
            return dbconfig["SMTP:SMTP_Password"].ToString();
        }

        public static int GetSMTP_Port()
        {
            // int.Parse throws FormatException unless the value is plain integer text such as 25.
            return int.Parse(dbconfig["SMTP:SMTP_Port"].ToString());
        }

        public static string GetFromMail()
        {
            return dbconfig["SAP:FromMail"].ToString();
        }

        public static string GetWebSiteURL()
        {
            return dbconfig["URL:WebsiteURL"].ToString();
        }
    }
}
