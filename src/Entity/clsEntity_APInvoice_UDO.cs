/*
 * Carries an invoice in U_-prefixed fields: header values, amounts, three approver slots and four
 * row lists, all as settable properties without logic. Unlike clsEntity_APInvoice, its amounts are
 * non-nullable doubles that default to zero, and its approval-open flags are nullable. It also
 * adds a PDF file path, two cost-center fields and a department.
 */
using System;
using System.Collections.Generic;

namespace PDFScannerCore.Entity
{
    public class clsEntity_APInvoice_UDO
    {
        public string DBName { get; set; }
        public string DocEntry { get; set; }
        public string DocNum { get; set; }
        public string UserType { get; set; }
        public string U_CardCode { get; set; }
        public string U_CardName { get; set; }
        public DateTime U_DocDate { get; set; }
        public DateTime U_DueDate { get; set; }
        public DateTime U_TaxDate { get; set; }
        public string U_CntctCode { get; set; }
        public string U_NumAtCard { get; set; }
        public string U_GroupNum { get; set; }
        public string U_CostCenter { get; set; }
        public string U_CostCenter2 { get; set; }
        public string U_Department { get; set; }
        public string U_Comments { get; set; }
        /// <summary>
        /// A missing amount here becomes 0, which cannot be told apart from a real zero total.
        /// </summary>
        public double U_TotBefDi { get; set; }
        public double U_DiscSum { get; set; }
        public double U_Freight { get; set; }
        public double U_VatSum { get; set; }
        public double U_DocTotal { get; set; }
        public string PDFFilePath { get; set; }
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
        /// Nullable, so null (not supplied) is distinct from false.
        /// </summary>
        public bool? formOpenByApproval1 { get; set; }
        public bool? formOpenByApproval2 { get; set; }
        public bool? formOpenByApproval3 { get; set; }

        public string UpdatedBy { get; set; }

        /// <summary>
        /// APINVOICE1Collection and ServiceRows hold the same row type, as do APINVOICE2Collection
        /// and ApproverRows. Each list is null until assigned.
        /// </summary>
        public List<clsEntity_APInvoice_UDO_Rows> APINVOICE1Collection { get; set; }
        public List<clsEntity_APInvoice_UDO_Approver_Rows> APINVOICE2Collection { get; set; }
        public List<clsEntity_APInvoice_UDO_Rows> ServiceRows { get; set; }
        public List<clsEntity_APInvoice_UDO_Approver_Rows> ApproverRows { get; set; }
    }
}
