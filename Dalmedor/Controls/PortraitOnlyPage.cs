using Xamarin.Forms;

namespace Dalmedor.Controls
{
    /// <summary>
    /// A page the platform keeps in portrait orientation.
    /// </summary>
    public class PortraitOnlyPage : ContentPage
    {
    }
}
