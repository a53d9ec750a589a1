/*
 * Defines a view model that adds nothing to BaseViewModel's notification and exit command.
 */
namespace PAS_901.ViewModels
{
    public class MenuViewModel : BaseViewModel
    {
        public MenuViewModel()
        {
        }
    }
}
