// Stand-in for Silverlight: the user side. What a person does at the screen (and what the plug-in does to
// start the application), in one place, each member named for the act.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows
{
    public static class User
    {
        /// <summary>
        /// Starts the application as the plug-in does, from the given package address, on a fresh screen.
        /// </summary>
        public static void Start(Application application, Uri source)
        {
            Dispatcher.UI.Queue.Clear();
            Dispatcher.UI.Timers.Clear();
            ChildWindow.Open.Clear();
            MessageBox.Shown.Clear();
            MessageBox.Answers.Clear();
            FocusManager.Focused = null;
            application.Start(source);
        }

        public static void RunUntilIdle()
        {
            Dispatcher.UI.RunUntilIdle();
        }

        /// <summary>
        /// Nothing happens when the button is disabled or hidden; else it takes focus and is clicked if still enabled.
        /// </summary>
        public static void Click(ButtonBase button)
        {
            if (button.IsEnabled && button.Visibility == Visibility.Visible)
            {
                button.Focus();
                if (button.IsEnabled)
                {
                    button.OnClick();
                }
            }
        }

        public static void Type(TextBox box, string text)
        {
            box.Focus();
            if (!box.IsReadOnly)
            {
                box.Text = text;
            }
        }

        /// <summary>
        /// Focuses the element and presses the key on it with the modifiers held.
        /// </summary>
        public static void Press(Control element, Key key, ModifierKeys modifiers = ModifierKeys.None)
        {
            element.Focus();
            Keyboard.Modifiers = modifiers;
            try
            {
                element.RaiseKeyDown(new KeyEventArgs(key));
            }
            finally
            {
                Keyboard.Modifiers = ModifierKeys.None;
            }
        }

        public static void Select(TreeViewItem node)
        {
            node.IsSelected = true;
            node.Focus();
        }

        public static void Expand(TreeViewItem node)
        {
            node.IsExpanded = true;
        }

        /// <summary>
        /// Selects the row (none for the grid's empty area), focuses the grid and raises the mouse events a click raises.
        /// </summary>
        public static void ClickRow(DataGrid grid, object item)
        {
            if (item != null && (grid.SelectedItems.Count != 1 || grid.SelectedItem != item))
            {
                grid.Select(new[] { item });
            }
            grid.Focus();
            grid.RaiseClick();
        }

        public static void SelectRows(DataGrid grid, params object[] items)
        {
            grid.Select(items);
            grid.Focus();
        }

        public static void Resize(FrameworkElement element, double width, double height)
        {
            element.Resize(new Size(width, height));
        }

        /// <summary>
        /// The answers for the next message boxes, in order; a box with no answer given is answered OK.
        /// </summary>
        public static void Answer(params MessageBoxResult[] answers)
        {
            foreach (MessageBoxResult answer in answers)
            {
                MessageBox.Answers.Enqueue(answer);
            }
        }

        public static IList<string> MessagesShown
        {
            get { return MessageBox.Shown; }
        }

        public static void GiveFilesToOpen(params string[] paths)
        {
            OpenFileDialog.Next = paths;
        }

        public static void GiveFileToSave(string path)
        {
            SaveFileDialog.Next = path;
        }

        public static IList<ChildWindow> OpenWindows
        {
            get { return ChildWindow.Open.ToList(); }
        }

        /// <summary>
        /// The text an element shows: a text's own, a content's, or a panel's texts joined by spaces.
        /// </summary>
        public static string TextOf(object element)
        {
            if (element is TextBlock)
            {
                return ((TextBlock)element).Text ?? string.Empty;
            }
            if (element is TextBox)
            {
                return ((TextBox)element).Text;
            }
            if (element is ContentControl)
            {
                return TextOf(((ContentControl)element).Content);
            }
            if (element is Panel)
            {
                return string.Join(" ", ((Panel)element).Children.Select(TextOf).Where(text => text.Length > 0));
            }
            return element is FrameworkElement || element == null ? string.Empty : element.ToString();
        }
    }
}
