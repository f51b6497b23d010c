// Stand-in for Silverlight: the controls the page and its dialogs use, message boxes and file dialogs.
// It draws nothing; it keeps the state and raises the events that the page's code relies on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Control()
        {
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Moves focus and returns true even when IsEnabled is false or the control is not in a
        /// tree. Silverlight's Focus returns false and leaves focus where it was when the control
        /// cannot take it.
        /// </summary>
        public bool Focus()
        {
            FocusManager.MoveTo(this);
            return true;
        }
    }

    public class ContentControl : Control
    {
        private object _content;

        public object Content
        {
            get { return _content; }
            set
            {
                RemoveChild(_content);
                _content = value;
                AddChild(value);
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Enumerable.OfType<FrameworkElement>(new object[] { _content }); }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class Page : UserControl
    {
        protected virtual void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new ChildCollection<UIElement>(this);
        }

        public ChildCollection<UIElement> Children { get; private set; }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Children.OfType<FrameworkElement>(); }
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        private string _text = string.Empty;

        public bool IsReadOnly { get; set; }
        public event TextChangedEventHandler TextChanged;

        public string Text
        {
            get { return _text; }
            set
            {
                value = value ?? string.Empty;
                if (value != _text)
                {
                    _text = value;
                    TargetChanged("Text");
                    if (TextChanged != null)
                    {
                        TextChanged(this, new TextChangedEventArgs());
                    }
                }
            }
        }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal virtual void OnClick()
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs());
            }
        }
    }

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ButtonBase
    {
        private bool? _isChecked = false;

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value != _isChecked)
                {
                    _isChecked = value;
                    // Setting IsChecked to null raises Unchecked in this stub, whereas Silverlight
                    // raises Indeterminate for null.
                    RoutedEventHandler handler = value == true ? Checked : Unchecked;
                    if (handler != null)
                    {
                        handler(this, new RoutedEventArgs());
                    }
                }
            }
        }

        internal override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class ItemsControl : Control
    {
        public ItemsControl()
        {
            Items = new ChildCollection<object>(this);
        }

        public ChildCollection<object> Items { get; private set; }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Items.OfType<FrameworkElement>(); }
        }
    }

    /// <summary>
    /// A modal window. Setting DialogResult closes it; closing raises Closed.
    /// </summary>
    public class ChildWindow : ContentControl
    {
        internal static readonly List<ChildWindow> Open = new List<ChildWindow>();
        private bool? _dialogResult;

        public object Title { get; set; }
        public event EventHandler Closed;

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                Close();
            }
        }

        public void Show()
        {
            Open.Add(this);
        }

        public void Close()
        {
            if (Open.Remove(this) && Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public enum ValidationErrorEventAction { Added, Removed }

    public class ValidationError
    {
        internal ValidationError(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
        public object ErrorContent { get { return Exception.Message; } }
    }

    public class ValidationErrorEventArgs : RoutedEventArgs
    {
        internal ValidationErrorEventArgs(ValidationErrorEventAction action, ValidationError error)
        {
            Action = action;
            Error = error;
        }

        public ValidationErrorEventAction Action { get; private set; }
        public ValidationError Error { get; private set; }
    }

    /// <summary>
    /// Answers with the files the user gives for the next open-file dialog; with none given it is cancelled.
    /// </summary>
    public class OpenFileDialog
    {
        internal static string[] Next;

        /// <summary>
        /// Ignored here: ShowDialog returns every path given. Silverlight's dialog lets the user
        /// pick only one file unless Multiselect is true.
        /// </summary>
        public bool Multiselect { get; set; }
        public IEnumerable<FileInfo> Files { get; private set; }

        public bool? ShowDialog()
        {
            string[] paths = Next;
            Next = null;
            Files = paths == null ? Enumerable.Empty<FileInfo>() : paths.Select(path => new FileInfo(path)).ToList();
            return paths != null;
        }
    }

    /// <summary>
    /// Answers with the local file the user gives for the next save-file dialog; with none given it is cancelled.
    /// </summary>
    public class SaveFileDialog
    {
        internal static string Next;
        private string _path;

        /// <summary>
        /// Ignored here: OpenFile creates the given path as it stands, whereas Silverlight adds
        /// DefaultExt to a name typed without an extension.
        /// </summary>
        public string DefaultExt { get; set; }

        public bool? ShowDialog()
        {
            _path = Next;
            Next = null;
            return _path != null;
        }

        public Stream OpenFile()
        {
            return File.Create(_path);
        }
    }
}

namespace System.Windows
{
    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    /// <summary>
    /// Records each text shown and answers with the user's next answer, OK when none is given.
    /// </summary>
    public static class MessageBox
    {
        internal static readonly List<string> Shown = new List<string>();
        internal static readonly Queue<MessageBoxResult> Answers = new Queue<MessageBoxResult>();

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Shown.Add(messageBoxText);
            MessageBoxResult answer = Answers.Count > 0 ? Answers.Dequeue() : MessageBoxResult.OK;
            return button == MessageBoxButton.OK ? MessageBoxResult.OK : answer;
        }
    }
}

namespace System.Windows.Media
{
    public class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; private set; }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }
}
