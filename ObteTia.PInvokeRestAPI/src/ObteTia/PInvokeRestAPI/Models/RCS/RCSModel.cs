/*
 * Data shapes for sign-in, user profile and plan, file limits, and remaining usage for RMail and
 * RDocs. The three user-info replies share one envelope of Status, StatusCode, StatusText and
 * Message and differ only in the type of ResultContent. The classes carry no behaviour; the
 * Display attributes only give labels to code that reads them.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ObteTia.PInvokeRestAPI.Models.RCS
{
    public class FileSizeRestrictionData
    {
        /// <summary>
        /// Size limits are doubles, so an integer byte count is widened before being compared with
        /// them.
        /// </summary>
        public double MaxFileSizeInBytes { get; set; }
        public int MaxFileCount { get; set; }
        public int MaxPageCount { get; set; }
        public bool IsActive { get; set; }
        public string CompanyId { get; set; }
        public bool IsCustomerConfigured { get; set; }
        public double ExistingTemplateFileSize { get; set; }
    }

    public class UserLoginToken
    {
        public string EmailId { get; set; }
        public string Password { get; set; }
        public string IPAddress { get; set; }
        public string Source { get; set; }
    }
    /// <summary>
    /// Reply of a sign-in: the token fields of the password grant, and the message the signing
    /// service gives with a refusal.
    /// </summary>
    public class LoginResponse
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string AuthMessage { get; set; }
    }
    public class UserInfoResponse
    {
        public string Status { get; set; }
        public int StatusCode { get; set; }
        public string StatusText { get; set; }
        /// <summary>
        /// Message is untyped, List&lt;object&gt;, so its elements keep whatever shape the reply
        /// gave them.
        /// </summary>
        public List<object> Message { get; set; }
        public ResultContent ResultContent { get; set; }
    }
    public class ResultContent
    {
        /// <summary>
        /// Display names are labels for code that reads the attribute; they do not rename the
        /// properties.
        /// </summary>
        [Display(Name = "First Name")]
        public string FirstName { get; set; }

        [Display(Name = "Last Name")]
        public string LastName { get; set; }

        [Display(Name = "Email Address")]
        public string Email { get; set; }

        [Display(Name = "Phone No.")]
        public string Phone { get; set; }

        [Display(Name = "Time Zone")]
        public string TimeZone { get; set; }

        [Display(Name = "Language")]
        public string Language { get; set; }
        public string Status { get; set; }
        public Customer Customer { get; set; }
        public Plan Plan { get; set; }
    }
    public class Customer
    {
        [Display(Name = "Company")]
        public string Name { get; set; }
        public string ReferenceKey { get; set; }
        public string Language { get; set; }
        public string Status { get; set; }
    }

    public class Plan
    {
        public string Code { get; set; }

        [Display(Name = "Plan Name")]
        public string Name { get; set; }
        public string Description { get; set; }

        [Display(Name = "Allowed Units")]
        public int AllowedUnits { get; set; }

        [Display(Name = "Units Sent")]
        public int UnitsSent { get; set; }
    }

    #region RMail
    public class RMailUserInfoResponse
    {
        public string Status { get; set; }
        public int StatusCode { get; set; }
        public string StatusText { get; set; }
        public List<object> Message { get; set; }
        public RMailResultContent ResultContent { get; set; }
    }
    public class RMailResultContent
    {
        public string PlanName { get; set; }
        public bool OnTrialPlan { get; set; }
        public string PlanType { get; set; }
        public string PlanRange { get; set; }
        /// <summary>
        /// Nullable counts tell an unset value, null, apart from a real zero.
        /// </summary>
        public int? UnitsRemaining { get; set; }
        public int? AllowedUnits { get; set; }
        public int? UnitsSent { get; set; }
    }
    #endregion

    #region RDocs
    public class RDocsUserInfoResponse
    {
        public string Status { get; set; }
        public int StatusCode { get; set; }
        public string StatusText { get; set; }
        public List<object> Message { get; set; }
        /// <summary>
        /// RDocs wraps its usage one level deeper than RMail: the counts sit in
        /// ResultContent.RDocsUsage, not directly in ResultContent.
        /// </summary>
        public RDocsResultContent ResultContent { get; set; }
    }

    public class RDocsResultContent
    {
        public RDocsUsage RDocsUsage { get; set; }
    }

    public class RDocsUsage
    {
        public string PlanName { get; set; }
        public bool OnTrialPlan { get; set; }
        public string PlanType { get; set; }
        public string PlanRange { get; set; }
        public int? UnitsRemaining { get; set; }
        public int? AllowedUnits { get; set; }
        public int? UnitsSent { get; set; }
    }
    #endregion

}
