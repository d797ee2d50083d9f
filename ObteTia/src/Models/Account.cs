/*
 * Holds one account's identifiers, base URL, email and template permissions, plus a display string
 * built from the GUID and the name.
 */
namespace ObteTia.Models
{
    public class Account
    {
        public string AccountName { get; set; }
        public string AccountIdGuid { get; set; }
        public string BaseUrl { get; set; }
        public string Email { get; set; }
        public int AccountId {get; set;}

        public string TemplatePermissions { get; set; }

        /// <summary>
        /// For GUID "abc" and name "Sales" this yields "abc - Sales".
        /// </summary>
        public string AccountIdAndName
        {
            get
            {
                return this.AccountIdGuid + " - " + this.AccountName;
            }

        }
    }
}
