/*
 * Asks the user how to settle a name clash during a copy or move, and exposes the answer through
 * read-only properties once the window closes. The constructor's wording depends on the edit type.
 * The SourceFile and TargetFile setters give the two choice buttons their bound data. Each button
 * handler records a choice and then sets DialogResult, which closes the window. Callers read
 * ConflictResolution, RepeatAction and CancelAll after the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FileBrowser.Models;
using static FileBrowser.Models.EditOperation;

namespace FileBrowser.Dialogs {
    public partial class ConflictResoutionDialog : ChildWindow {

        /// <summary>
        /// Set by the checkbox handlers; stays false when the checkbox is hidden for a single
        /// conflict.
        /// </summary>
        public bool RepeatAction {
            get;
            private set;
        }

        /// <summary>
        /// Only the Cancel button sets this. Skip leaves it false, which is how a caller can tell
        /// skipping one file from stopping everything.
        /// </summary>
        public bool CancelAll {
            get;
            private set;
        }

        public ConflictResolutionType ConflictResolution {
            get;
            private set;
        }

        /// <summary>
        /// Overwrite is the first member, so it is the default value. It remains the result when
        /// the Overwrite button is chosen, because that handler sets only DialogResult.
        /// </summary>
        public enum ConflictResolutionType {
            Overwrite,
            Skip,
            NewFile
        }

        private FileNodeInfo _SourceFile;
        public FileNodeInfo SourceFile {
            get {
                return this._SourceFile;
            }
            set {
                this._SourceFile = value;
                // The overwrite choice is bound to the incoming file, so its details can be shown
                // on that button.
                this.OverwriteButton.DataContext = this._SourceFile;
            }
        }

        private FileNodeInfo _TargetFile;
        public FileNodeInfo TargetFile {
            get {
                return this._TargetFile;
            }
            set {
                this._TargetFile = value;
                this.DontOverwriteButton.DataContext = this._TargetFile;
            }
        }

        public ConflictResoutionDialog(EditType type, int numConflicts) {
            this.InitializeComponent();
            CancelAll = false;
            RepeatAction = false;

            // Only Copy and Cut rewrite the button labels with the copy or move verb; any other
            // edit type keeps the texts from the markup.
            if (type == EditType.Copy) {
                ReplaceButtonText.Text = string.Format(StringLibrary.ReplaceButtonFormatText, StringLibrary.CopyText);
                ReplaceButtonDescription.Text = string.Format(StringLibrary.ReplaceButtonDescriptionFormatText, StringLibrary.CopyText);
                DontReplaceButtonText.Text = string.Format(StringLibrary.DontReplaceButtonFormatText, StringLibrary.CopyText);
            } else if (type == EditType.Cut) {
                ReplaceButtonText.Text = string.Format(StringLibrary.ReplaceButtonFormatText, StringLibrary.MoveText);
                ReplaceButtonDescription.Text = string.Format(StringLibrary.ReplaceButtonDescriptionFormatText, StringLibrary.MoveText);
                DontReplaceButtonText.Text = string.Format(StringLibrary.DontReplaceButtonFormatText, StringLibrary.MoveText);
            }

            // If there is only one conflict, user will only choose whether to overwrite or not.
            // Only need to show the RepeatAction checkbox if there are were more than 1 conflicts at start.
            if (numConflicts == 1) {
                RepeatActionCheckbox.Visibility = Visibility.Collapsed;
            }
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e) {
            CancelAll = true;
            ConflictResolution = ConflictResolutionType.Skip;
            DialogResult = false;
        }

        private void RepeatActionCheckboxChecked(object sender, RoutedEventArgs e) {
            RepeatAction = true;
        }

        private void RepeatActionCheckboxUnchecked(object sender, RoutedEventArgs e) {
            RepeatAction = false;
        }

        private void SkipButtonClick(object sender, RoutedEventArgs e) {
            ConflictResolution = ConflictResolutionType.Skip;
            DialogResult = false;
        }

        private void OverwriteButtonClick(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }
    }
}
