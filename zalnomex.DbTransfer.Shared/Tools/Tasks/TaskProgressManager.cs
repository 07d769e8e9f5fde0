using System.ComponentModel;

namespace zalnomex.DbTransfer.Shared.Tools.Tasks
{
    /// <summary>Holds the task whose progress the settings wizard shows (TaskProgress.Value).</summary>
    public static class TaskProgressManager
    {
        public static ObservableValue<TaskProgress> TaskProgress { get; } = new ObservableValue<TaskProgress>();
    }

    /// <summary>A value that tells listeners when it changes.</summary>
    public class ObservableValue<T> : INotifyPropertyChanged
    {
        private T _value;

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("Value"));
            }
        }
    }
}
