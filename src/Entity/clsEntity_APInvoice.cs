/*
 * Carries one invoice document as plain settable properties with no behavior of its own: header
 * fields, totals, approver slots and three row lists. Totals are nullable doubles, so an unset
 * amount stays null rather than zero. The three DateTime fields fall back to DateTime.MinValue
 * when they are not filled.
 */
using System;
using System.Collections.Generic;

namespace PDFScannerCore.Entity
{
    public class clsEntity_APInvoice
    {
        public string DBName { get; set; }
        public string UserType { get; set; }
        public string DocType { get; set; }
        public string SAPDocEntry { get; set; }
        public string DocEntry { get; set; }
        public string DocNum { get; set; }
        public string DocStatus { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime DocDueDate { get; set; }
        public DateTime TaxDate { get; set; }
        public string CntctCode { get; set; }
        public string NumAtCard { get; set; }
        public string GroupNum { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Null here means no amount was supplied, so check HasValue before doing arithmetic.
        /// </summary>
        public double? TotalBefDisc { get; set; }
        public double? Header_DiscSum { get; set; }
        public double? Freight { get; set; }
        public double? Header_VatSum { get; set; }
        public double? DocTotal { get; set; }
        public string UpdatedBy { get; set; }

        public string U_DocumentID { get; set; }
        public string U_AOrigFName { get; set; }
        public string U_AFName { get; set; }
        public string U_Curr { get; set; }
        public string U_Country { get; set; }
        public string U_Creator { get; set; }
        public string U_Appr1 { get; set; }
        public string U_Appr2 { get; set; }
        public string U_Appr3 { get; set; }
        public string U_IsAppr1 { get; set; }
        public string U_IsAppr2 { get; set; }
        public string U_IsAppr3 { get; set; }
        public string U_ApprRem { get; set; }
        /// <summary>
        /// Plain bools default to false, so an unset flag reads the same as an explicit false.
        /// </summary>
        public bool formOpenByApproval1 { get; set; }
        public bool formOpenByApproval2 { get; set; }
        public bool formOpenByApproval3 { get; set; }

        /// <summary>
        /// ServiceRows and DocumentLines share one row type, and both are null rather than empty
        /// until assigned.
        /// </summary>
        public List<clsEntity_APInvoice_Rows> ServiceRows { get; set; }
        public List<clsEntity_APInvoice_Rows> DocumentLines { get; set; }
        public List<clsEntity_APInvoice_Approver_Rows> ApproverRows { get;set; }
    }
}
