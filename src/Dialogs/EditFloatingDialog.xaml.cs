/*
 * Shows text in an editable or read-only box and closes with a true or false DialogResult. The
 * Text property normalizes line breaks when it is read, and TextEncoding is only stored here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Text;


namespace FileBrowser.Dialogs
{
    public partial class EditFloatingDialog : FloatableWindow
    {
        public EditFloatingDialog( bool readOnly )
        {
            InitializeComponent();

            if( readOnly ) {
                MainTextBox.IsReadOnly = true;
            }
        }

        private void OKButton_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = false;
        }

        public new string Text
        {
            get
            {
                string txt = MainTextBox.Text;
                // modifies strings like "a\rb" into "a\r\nb" for it to be valid in xhtml, since all line breaks should be \r\n
                for( int x = 0; x < txt.Length; x++ )
                    if( txt[x] == '\r' )
                        if( x == txt.Length - 1 || txt[x + 1] != '\n' )
                            txt = txt.Insert( x + 1, "\n" );
                return txt;
            }
            set
            {
                MainTextBox.Text = value;
            }
        }

        private void TextBox_TextChanged( object sender, TextChangedEventArgs e )
        {
            OKButton.IsEnabled = true;
        }

        public Encoding TextEncoding
        {
            get;
            set;
        }
    }
}
