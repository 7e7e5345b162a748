/*
 * Plain data carriers shared by the import and lookup code, with no behaviour beyond the UserRoles
 * constructor and the status constants. ErrorList rows describe problems found in an import file
 * by row and column. ImportStatus describes a branch's queued import, and its CurStatus is
 * compared with the ImportStatusEnum constants. The remaining classes hold lookup rows (branches,
 * countries, tax sections, banks, company branches) and the features assigned to a user.
 */
using System;
using System.Collections.Generic;
using Jalsano.Framework;

namespace Jalsano.TDS.BusinessObjects
{
    /// <summary>
    /// One error or warning found in an import file; the error reports are made of these.
    /// </summary>
    public class ErrorList
    {
        public int RowNo { get; set; }
        /// <summary>
        /// The column is held twice, as the integer ColumnID and as the text ColumnNo; nothing here
        /// keeps the two consistent.
        /// </summary>
        public int ColumnID { get; set; }
        public string ColumnNo { get; set; }
        public string ColName { get; set; }
        public string Detail { get; set; }
        public string BranchCode { get; set; }
        public string Description { get; set; }
        public int ErrorID { get; set; }
    }

    /// <summary>
    /// State of a branch's import request handed to the import queue.
    /// </summary>
    public class ImportStatus
    {
        public int BranchID { get; set; }
        public int MonthId { get; set; }
        public bool IsValid { get; set; }
        public bool IsRequestActive { get; set; }
        public string QueueId { get; set; }
        /// <summary>
        /// Compare this with the ImportStatusEnum constants.
        /// </summary>
        public int CurStatus { get; set; }
        public int RecCount { get; set; }
        public DateTime ImportedDate { get; set; }
    }

    /// <summary>
    /// Values of ImportStatus.CurStatus; 1 is a request waiting in the queue.
    /// </summary>
    public static class ImportStatusEnum
    {
        /// <summary>
        /// No constant exists for 1, so code that checks for a queued request has to use the
        /// literal number.
        /// </summary>
        public const int Started = 0;
        public const int Completed = 2;
        public const int Failed = 3;
    }

    public class ParkedAmount
    {
        public int BranchID { get; set; }
        public int MonthYear { get; set; }
        public string F1FormType { get; set; }
        public string F1AccountNumber { get; set; }
        public double F1Amount { get; set; }
    }

    public class UserBranch
    {
        public int BranchID { get; set; }
        public string BranchCode { get; set; }
    }

    public class CountryCode
    {
        public int CountryID { get; set; }
        public string BankCountryCode { get; set; }
    }

    public class TaxSections
    {
        public int SectionId { get; set; }
        public string SectionName { get; set; }
        /// <summary>
        /// Uses the FormType type of Jalsano.Framework.
        /// </summary>
        public FormType FormType { get; set; }
    }

    public class Bank
    {
        public int BankId { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string BankCode { get; set; }
    }

    public class CompanyBranch
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string PAN { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string City { get; set; }
    }

    public class Form16A
    {
        public int BranchID { get; set; }
        public int SectionID { get; set; }
        public DateTime CertificateDate { get; set; }
    }

    public enum Feature
    {
        /// <summary>
        /// The only member, so its underlying value is 0 and its name is the only text ToString can
        /// give for a defined value.
        /// </summary>
        Menu_Import_Export_Bulk_Import
    }

    public class UserFeature
    {
        public string FeatureName { get; set; }
        public bool IsAssigned { get; set; }
    }

    public class UserRoles
    {
        /// <summary>
        /// Features starts as an empty list, so code can add to or enumerate it without a null
        /// check unless a caller assigns null.
        /// </summary>
        public UserRoles()
        {
            Features = new List<UserFeature>();
        }

        public List<UserFeature> Features { get; set; }
    }
}
