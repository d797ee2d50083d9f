/*
 * Six regions with default ordinals, from Europe at 0 to SouthAsia at 5.
 */
namespace ObteTia.Models.RDocs
{
    public enum Region
    {
        Europe, Africa, NorthAmerica, SouthAmerica, NorthAsia, SouthAsia
    }
}
