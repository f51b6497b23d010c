// Stand-in for the FloatableWindow control library: a window like ChildWindow that can also be shown as a dialog.
namespace System.Windows.Controls
{
    public class FloatableWindow : ChildWindow
    {
        public void ShowDialog()
        {
            Show();
        }
    }
}
