// Stand-in for Silverlight: the element tree, inherited DataContext, names, focus and routed events.
// It draws nothing; it keeps the state and raises the events that the page's code relies on.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows
{
    public class DependencyObject
    {
        public Dispatcher Dispatcher { get { return Dispatcher.UI; } }
    }

    public enum Visibility { Visible, Collapsed }

    public struct Size
    {
        public Size(double width, double height) : this()
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public Size RenderSize { get; internal set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class FrameworkElement : UIElement
    {
        private object _dataContext;
        private bool _hasDataContext;
        private readonly Dictionary<string, BindingExpression> _bindings = new Dictionary<string, BindingExpression>();
        // The names that the XAML loaded onto this element registered; null for elements not loaded as a XAML root.
        internal Dictionary<string, object> NameScope;

        public FrameworkElement()
        {
            Resources = new ResourceDictionary();
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public ResourceDictionary Resources { get; private set; }
        internal FrameworkElement ParentElement { get; private set; }
        public DependencyObject Parent { get { return ParentElement; } }

        public event KeyEventHandler KeyDown;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event SizeChangedEventHandler SizeChanged;
        public event EventHandler<ValidationErrorEventArgs> BindingValidationError;

        /// <summary>
        /// Set locally, or else inherited from the parent.
        /// </summary>
        public object DataContext
        {
            get { return _hasDataContext ? _dataContext : (ParentElement != null ? ParentElement.DataContext : null); }
            set
            {
                _dataContext = value;
                _hasDataContext = true;
                DataContextChanged();
            }
        }

        internal virtual IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Enumerable.Empty<FrameworkElement>(); }
        }

        /// <summary>
        /// Looks in the names of the nearest XAML root, then for an element of that Name below it.
        /// </summary>
        public object FindName(string name)
        {
            FrameworkElement root = this;
            while (root.NameScope == null && root.ParentElement != null)
            {
                root = root.ParentElement;
            }
            object found;
            if (root.NameScope != null && root.NameScope.TryGetValue(name, out found))
            {
                return found;
            }
            return Find(root, name);
        }

        private static FrameworkElement Find(FrameworkElement parent, string name)
        {
            foreach (FrameworkElement child in parent.LogicalChildren)
            {
                if (child.Name == name)
                {
                    return child;
                }
                FrameworkElement found = child.NameScope == null ? Find(child, name) : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal void AddChild(object child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element != null)
            {
                element.ParentElement = this;
                element.DataContextChanged();
            }
        }

        internal void RemoveChild(object child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element != null && element.ParentElement == this)
            {
                element.ParentElement = null;
            }
        }

        internal void DataContextChanged()
        {
            foreach (BindingExpression binding in _bindings.Values)
            {
                binding.UpdateTarget();
            }
            foreach (FrameworkElement child in LogicalChildren)
            {
                if (!child._hasDataContext)
                {
                    child.DataContextChanged();
                }
            }
        }

        internal void SetBinding(string property, Binding binding)
        {
            BindingExpression expression = new BindingExpression(this, GetType().GetProperty(property), binding);
            _bindings[property] = expression;
            expression.UpdateTarget();
        }

        /// <summary>
        /// Called by a property setter whose value changed, so that a TwoWay binding knows it has something to write.
        /// </summary>
        internal void TargetChanged(string property)
        {
            BindingExpression binding;
            if (_bindings.TryGetValue(property, out binding))
            {
                binding.TargetChanged();
            }
        }

        /// <summary>
        /// Writes the TwoWay bindings of this element and those below it.
        /// </summary>
        internal void UpdateSources()
        {
            foreach (BindingExpression binding in _bindings.Values)
            {
                binding.UpdateSource();
            }
            foreach (FrameworkElement child in LogicalChildren)
            {
                child.UpdateSources();
            }
        }

        internal void RaiseValidationError(ValidationErrorEventArgs e)
        {
            for (FrameworkElement element = this; element != null; element = element.ParentElement)
            {
                if (element.BindingValidationError != null)
                {
                    element.BindingValidationError(element, e);
                }
            }
        }

        internal void RaiseGotFocus()
        {
            RoutedEventArgs e = new RoutedEventArgs();
            for (FrameworkElement element = this; element != null; element = element.ParentElement)
            {
                if (element.GotFocus != null)
                {
                    element.GotFocus(element, e);
                }
            }
        }

        internal void RaiseLostFocus()
        {
            // Writes every TwoWay binding of this element and of those below it. Silverlight
            // writes a TextBox's Text binding on LostFocus but most other TwoWay bindings as soon
            // as the target changes. Unlike GotFocus, LostFocus is raised here on this element
            // only, whereas in Silverlight it bubbles to the ancestors.
            UpdateSources();
            if (LostFocus != null)
            {
                LostFocus(this, new RoutedEventArgs());
            }
        }

        internal void RaiseKeyDown(KeyEventArgs e)
        {
            for (FrameworkElement element = this; element != null && !e.Handled; element = element.ParentElement)
            {
                if (element.KeyDown != null)
                {
                    element.KeyDown(element, e);
                }
                // Here an element's KeyDown handlers run before its OnKeyDown. Silverlight calls
                // OnKeyDown first, so a control that handles a key there keeps the KeyDown
                // handlers from seeing it.
                if (!e.Handled)
                {
                    element.OnKeyDown(e);
                }
            }
        }

        internal virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        internal void RaiseClick()
        {
            MouseButtonEventArgs e = new MouseButtonEventArgs();
            if (MouseLeftButtonDown != null)
            {
                MouseLeftButtonDown(this, e);
            }
            if (MouseLeftButtonUp != null)
            {
                MouseLeftButtonUp(this, e);
            }
        }

        internal void Resize(Size size)
        {
            RenderSize = size;
            if (SizeChanged != null)
            {
                SizeChanged(this, new SizeChangedEventArgs());
            }
        }
    }

    /// <summary>
    /// A collection that makes its owner the parent of what it holds.
    /// </summary>
    public class ChildCollection<T> : Collection<T>
    {
        private readonly FrameworkElement _owner;

        internal ChildCollection(FrameworkElement owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            // An item that already has a parent is moved here without complaint. Silverlight
            // throws InvalidOperationException when an element that is already the child of
            // another element is added.
            base.InsertItem(index, item);
            _owner.AddChild(item);
        }

        protected override void RemoveItem(int index)
        {
            _owner.RemoveChild(this[index]);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            _owner.RemoveChild(this[index]);
            base.SetItem(index, item);
            _owner.AddChild(item);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                _owner.RemoveChild(item);
            }
            base.ClearItems();
        }
    }
}

namespace System.Windows.Input
{
    public enum Key { None, Enter, Escape, Delete, F2, C, V, X }

    [Flags]
    public enum ModifierKeys { None = 0, Alt = 1, Control = 2, Shift = 4 }

    public static class Keyboard
    {
        public static ModifierKeys Modifiers { get; internal set; }
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public static class FocusManager
    {
        internal static Control Focused;

        public static object GetFocusedElement()
        {
            return Focused;
        }

        /// <summary>
        /// LostFocus on the element that had focus, then GotFocus on the new one and its ancestors.
        /// </summary>
        internal static void MoveTo(Control control)
        {
            if (Focused == control)
            {
                return;
            }
            Control old = Focused;
            Focused = control;
            if (old != null)
            {
                old.RaiseLostFocus();
            }
            control.RaiseGotFocus();
        }
    }
}
