/*
 * Data holder for a menu entry: a title, an icon file name and the navigation path used as command
 * parameter.
 */
namespace Dalmedor.ViewModels
{
    public class MenuPageItemViewModel
    {
        public string Title { get; set; }

        public string IconSource { get; set; }

        public string CommandParameter { get; set; }
    }
}
