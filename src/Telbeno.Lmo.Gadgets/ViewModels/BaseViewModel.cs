using System.ComponentModel;

namespace Telbeno.Lmo.Gadgets.ViewModels
{
    /// <summary>
    /// A view model that tells the screens bound to it which of its properties changed
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Whether the code runs in a designer rather than in the add-in
        /// </summary>
        protected static bool IsInDesignMode()
        {
            // True while a designer is hosting the code.
            return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }

        /// <summary>
        /// The handler is copied first, so an unsubscribe between the check and the call cannot
        /// leave a null delegate.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
