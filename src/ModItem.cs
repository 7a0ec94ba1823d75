/*
 * Two bindable list-item models. Only IsEnabled raises PropertyChanged, and only when its value
 * actually changes, so later changes to the other properties are not pushed to bound views.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BrasaRio
{
    public class ModItem : INotifyPropertyChanged
    {
        public string IconPath { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        private bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // The equality check avoids a notification loop when a two-way binding writes back
                // the same value.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public string FilePath { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add or enumerate without a null check.
        /// </summary>
        public List<string> RequiredComponents { get; set; } = new List<string>();
    }

    public class BuildItem : INotifyPropertyChanged
   {
        public string Name { get; set; }
        public string Description { get; set; }
        public string IconPath { get; set; }
        private bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            set { if (_isEnabled != value) { _isEnabled = value; OnPropertyChanged(nameof(IsEnabled)); } }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name; it is a no-op when nothing is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
