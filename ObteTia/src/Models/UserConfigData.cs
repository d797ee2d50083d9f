/*
 * Stores the chosen server number, the user token and the user email address.
 */
using ObteTia.Models.Enum;
using ObteTia.ViewModels;

namespace ObteTia.Models
{
    public class UserConfigData
    {
        public int Server { get; set; }
        public string UserToken { get; set; }
        public string UserEmailAddress { get; set; }
    }
}
