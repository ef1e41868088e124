/*
 * Navigation by page name for menu and event pages, plus going back.
 */
using System.Threading.Tasks;

namespace ZenlaDor.Interfaces
{
    public interface INavigationService
    {
        Task NavigationMenu(string NamePage);

        Task NavigationEvent(string NamePage);

        Task NavigationBack();
    }
}
