/*
 * Six named regions; their integer values follow declaration order from zero.
 */
namespace BradeLix.PInvokeRestAPI.Models.RDocs
{
    public enum Regions
    {
        Europe,
        Africa,
        NorthAmerica,
        SouthAmerica,
        NorthAsia,
        SouthAsia
    }
}
