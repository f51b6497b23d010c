/*
 * Holds two bindable view states, a busy flag and the current path. Each raises PropertyChanged
 * only when a set actually changes the stored value, so setting the same value again sends no
 * notice.
 */
using FileBrowser.ViewModels;
using ni.auth.client;
using FileBrowser.Models;
using NationalInstruments.Web;
using System.Windows;
using FileBrowser.Arguments;
using System.Windows.Browser;
using System.ComponentModel;
using System.Net.Browser;
using Path;


namespace FileBrowser.ViewModels
{
    public class RootViewModel : INotifyPropertyChanged
    {
        private bool _updating;
        private string _currentPath;

        public RootViewModel()
        {
            // _updating already defaults to false, so this set raises no event.
            Updating = false;
        }

        public bool Updating
        {
            get { return _updating; }
            set 
            {
                // Comparing first stops listeners from hearing repeated sets of the same flag.
                if (value != _updating)
                {
                    _updating = value;
                    OnPropertyChanged("Updating");
                }
            }

        }

   public string CurrentPath
        {
            get { return _currentPath; }

            set
            {
                // String == compares by value, so a new but equal path string raises nothing,
                // while null to "" counts as a change.
                if (value != _currentPath)
                {
                    _currentPath = value;
                    OnPropertyChanged("CurrentPath");
                }
            }
        }  
        
       public event PropertyChangedEventHandler PropertyChanged;
       public void OnPropertyChanged(string prop)
       {
          // The null check covers the case where nothing has subscribed.
          if (PropertyChanged != null)
             PropertyChanged(this, new PropertyChangedEventArgs(prop));
       }
    }
}
