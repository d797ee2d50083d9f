/*
 * Picks a base address for each remote service from the per-user registry value named Server,
 * choosing between the production and stage constants in APIConstants.APIUrls. Every method
 * repeats one test: a missing key or value counts as Production, and any other ServerType selects
 * the stage address. The registry is read afresh on each call, so a changed value applies on the
 * next call.
 */
using ObteTia.PInvokeRestAPI.Models.Enum;

namespace ObteTia.PInvokeRestAPI.Helpers
{
    public static class APICommonHelper
    {
        public static string GetRMailLink()
        {
            var serverType = RegistryHelper.ReadRegistry("Server");

            // The boxed registry value is unboxed straight to ServerType, so it has to be stored
            // as a DWORD; a string value makes this cast throw. Example: 0 gives production, while
            // 1 (Staging) and 2 (Demo) both give stage.
            if ((ServerType)(serverType ?? ServerType.Production) == ServerType.Production)
            {
                return APIConstants.APIUrls.RCS_Prod;
            }
            else
            {
                return APIConstants.APIUrls.RCS_Stage;
            }
        }
        public static string GetRCSLink()
        {
            var serverType = RegistryHelper.ReadRegistry("Server");

            if ((ServerType)(serverType ?? ServerType.Production) == ServerType.Production)
            {
                return APIConstants.APIUrls.RCS_Prod;
            }
            else
            {
                return APIConstants.APIUrls.RCS_Stage;
            }
        }
        public static string GetRSignLink()
        {
            var serverType = RegistryHelper.ReadRegistry("Server");

            if ((ServerType)(serverType ?? ServerType.Production) == ServerType.Production)
            {
                return APIConstants.APIUrls.RSign_Prod;
            }
            else
            {
                return APIConstants.APIUrls.RSign_Stage;
            }
        }
        public static string GetRSignNotifiedEventsLink()
        {
            var serverType = RegistryHelper.ReadRegistry("Server");

            if ((ServerType)(serverType ?? ServerType.Production) == ServerType.Production)
            {
                return APIConstants.APIUrls.RSign_Core_Api_Prod;
            }
            else
            {
                return APIConstants.APIUrls.RSign_Core_Api_Stage;
            }
        }
        public static string GetRDocLink()
        {
            var serverType = RegistryHelper.ReadRegistry("Server");

            if ((ServerType)(serverType ?? ServerType.Production) == ServerType.Production)
            {
                return APIConstants.APIUrls.RDocs_Prod;
            }
            else
            {
                return APIConstants.APIUrls.RDocs_Stage;
            }
        }

        /// <summary>
        /// Returns a label rather than an address, using the same test as the link methods.
        /// </summary>
        public static string GetEnvironmentValue()
        {
            var environment = RegistryHelper.ReadRegistry("Server");

            if ((ServerType)(environment ?? ServerType.Production) == ServerType.Production)
            {
                return "Production";
            }
            else
            {
                return "Staging";
            }
        }
    }
}
