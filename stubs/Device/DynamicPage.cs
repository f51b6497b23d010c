// Stand-in for the navigation shell's page base: a Silverlight Page that the shell navigates to.
using System.Windows.Controls;

namespace DynamicNavigation
{
    public class DynamicPage : Page
    {
    }
}
