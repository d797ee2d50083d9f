// Stand-in for FontAwesome.WPF.ImageAwesome (FontAwesome.WPF package): a blank placeholder image.
using System.Windows.Controls;

namespace FontAwesome.WPF
{
    /// <summary>
    /// A blank image standing where the icon package draws its icon (the spinner on the login page).
    /// </summary>
    public class ImageAwesome : Image
    {
    }
}
