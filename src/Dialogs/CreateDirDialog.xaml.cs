/*
 * Collects a directory name from the user, checks it in the NewDirectoryName setter, and closes
 * with a true or false DialogResult. The text box binds to the dialog itself, and binding
 * validation errors switch the OK button off and on. The Enter key goes through the same OK path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;
using FileBrowser.Exceptions;


namespace FileBrowser.Dialogs {
    public partial class CreateDirDialog : ChildWindow {

        private string _newDirectoryName;
        public string NewDirectoryName {
            get {
                return this._newDirectoryName;
            }
            set {
                // An unchanged value skips the checks. A rejected value throws before the field is
                // written, so the previous name is kept.
                if (value != _newDirectoryName) {
                    // Make sure the directory name does not contain any invalid characters
                    if (Regex.Match(value, "[^\\u0000-\\u007F]").Success) {
                        throw new FileNameNotPermittedException(StringLibrary.FileNameContainsNonAsciiCharactersErrorMessageText);
                    }
                    if (Regex.Match(value, "[" + Regex.Escape("\\/:*?<>|") + "]+").Success) {
                        throw new FileNameNotPermittedException(StringLibrary.FileNameContainsBadCharsErrorMessageText);
                    }
                    this._newDirectoryName = value;
                }
            }
        }

        public string Path {
            get;
            set;
        }

        public CreateDirDialog() {
            InitializeComponent();
            Title = StringLibrary.CreateDirectoryDialogTitle;
            // Written to the field directly, so the initial name does not pass through the
            // setter's checks.
            _newDirectoryName = "NewDir";
            NewDirectoryNameTextBox.DataContext = this;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e) {
            CloseDialogWithTrue();
        }

        private void CloseDialogWithTrue() {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            CloseDialogWithFalse();
        }

        private void CloseDialogWithFalse() {
            this.DialogResult = false;
        }

        private void NewDirectoryNameTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == Key.Enter) {
                Control focusedCtrl = FocusManager.GetFocusedElement() as Control;
                // Moving focus off the text box first lets a binding that updates on lost focus
                // push the typed name into NewDirectoryName. The deferred call then reads
                // OKButton.IsEnabled after any validation error has toggled it, and afterwards
                // puts focus back.
                OKButton.Focus();
                // call later
                Dispatcher.BeginInvoke(() =>
                {
                    if (OKButton.IsEnabled) {
                        OKButton_Click(sender, new RoutedEventArgs());
                        focusedCtrl.Focus(); 
                    }
                });
            } else if (e.Key == Key.Escape) {
                CloseDialogWithFalse();
            }
        }

        private void NewDirectoryNameBindingValidationError(object sender, ValidationErrorEventArgs e) {
            if (e.Action == ValidationErrorEventAction.Added) {
                OKButton.IsEnabled = false;
            } else if (e.Action == ValidationErrorEventAction.Removed) {
                OKButton.IsEnabled = true;
            }
        }
    }
}
