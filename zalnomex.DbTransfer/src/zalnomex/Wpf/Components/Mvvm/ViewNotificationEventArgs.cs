/*
 * Event data that pairs a string key with an arbitrary parameter. Both are set once in the
 * constructor and have private setters, so they cannot change afterwards. Neither value is
 * checked, so a null key or a null parameter is stored as given.
 */
namespace zalnomex.Wpf.Components.Mvvm
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    
    public class ViewNotificationEventArgs : EventArgs
    {
        public ViewNotificationEventArgs(string key, object parameter)
        {
            this.Key = key;
            this.Parameter = parameter;
        }

        public string Key
        {
            get
            {
                return this.key;
            }
            private set
            {
                this.key = value;
            }
        }

        public object Parameter
        {
            get
            {
                return this.parameter;
            }
            private set
            {
                this.parameter = value;
            }
        }

        private string key;
        private object parameter;
    }
}
