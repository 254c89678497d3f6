/*
 * Data holder for a list row: a title, a description and a string command parameter.
 */
namespace Dalmedor.ViewModels
{
    public class ListItemViewModel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string CommandParameter { get; set; }
    }
}
