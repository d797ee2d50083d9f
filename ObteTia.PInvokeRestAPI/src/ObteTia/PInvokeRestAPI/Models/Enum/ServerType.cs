/*
 * Server kinds; APICommonHelper treats every value but Production as stage.
 */
namespace ObteTia.PInvokeRestAPI.Models.Enum
{
    public enum ServerType
    {
        Production,
        Staging,
        Demo
    }
}
