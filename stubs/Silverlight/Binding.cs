// Stand-in for Silverlight: data bindings. A binding reads its path from the element's DataContext, follows
// INotifyPropertyChanged, and a TwoWay one writes back when its element loses focus or its edit is committed.
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay, TwoWay }

    public class Binding
    {
        public Binding()
        {
        }

        public Binding(string path)
        {
            Path = path;
        }

        public string Path { get; set; }
        public BindingMode Mode { get; set; }
        public bool ValidatesOnExceptions { get; set; }
        public bool NotifyOnValidationError { get; set; }
    }

    internal class BindingExpression
    {
        private readonly FrameworkElement _target;
        private readonly PropertyInfo _property;
        private readonly Binding _binding;
        private object _source;
        private bool _updatingTarget;
        private bool _dirty;
        private bool _hasError;

        internal BindingExpression(FrameworkElement target, PropertyInfo property, Binding binding)
        {
            _target = target;
            _property = property;
            _binding = binding;
        }

        private PropertyInfo SourceProperty
        {
            get { return string.IsNullOrEmpty(_binding.Path) ? null : _source.GetType().GetProperty(_binding.Path); }
        }

        internal void UpdateTarget()
        {
            object source = _target.DataContext;
            if (source != _source)
            {
                if (_source is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)_source).PropertyChanged -= SourceChanged;
                }
                _source = source;
                if (_source is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)_source).PropertyChanged += SourceChanged;
                }
            }
            object value = _source == null ? null : (SourceProperty == null ? _source : SourceProperty.GetValue(_source));
            _updatingTarget = true;
            _property.SetValue(_target, Convert(value, _property.PropertyType));
            _updatingTarget = false;
            _dirty = false;
        }

        private void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _binding.Path)
            {
                UpdateTarget();
            }
        }

        internal void TargetChanged()
        {
            if (!_updatingTarget)
            {
                _dirty = true;
            }
        }

        /// <summary>
        /// Writes a changed value of a TwoWay binding. A setter that throws keeps the source's value and raises
        /// BindingValidationError (Added) on the element and its ancestors; a later good value raises it with Removed.
        /// </summary>
        internal void UpdateSource()
        {
            if (_binding.Mode != BindingMode.TwoWay || !_dirty || _source == null)
            {
                return;
            }
            _dirty = false;
            PropertyInfo property = SourceProperty;
            try
            {
                property.SetValue(_source, Convert(_property.GetValue(_target), property.PropertyType));
            }
            catch (TargetInvocationException e)
            {
                _hasError = true;
                _target.RaiseValidationError(new ValidationErrorEventArgs(ValidationErrorEventAction.Added, new ValidationError(e.InnerException)));
                return;
            }
            if (_hasError)
            {
                _hasError = false;
                _target.RaiseValidationError(new ValidationErrorEventArgs(ValidationErrorEventAction.Removed, null));
            }
        }

        internal static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return value.ToString();
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsEnum ? Enum.Parse(type, value.ToString()) : System.Convert.ChangeType(value, type);
        }
    }
}
