using System;
using System.ComponentModel;

namespace zalnomex.DbTransfer.Shared.Tools.Tasks
{
    /// <summary>A new task is Running; it ends as Success, Failed or Cancelled.</summary>
    public enum TaskStatus
    {
        Running,
        Cancelled,
        Failed,
        Success
    }

    /// <summary>
    /// One step of a transfer as the progress view lists it. Owner is the object the step
    /// belongs to (registered with its weight in TransferEvents); Step is its share of that
    /// owner's progress.
    /// </summary>
    public class TaskProgress : INotifyPropertyChanged
    {
        private TaskStatus _status;
        private string _statusMessage;
        private string _title;
        private Action _clickHandler;

        public event PropertyChangedEventHandler PropertyChanged;

        public TaskStatus Status
        {
            get { return _status; }
            set
            {
                if (value != _status)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                _statusMessage = value;
                OnPropertyChanged("StatusMessage");
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public double Step { get; set; }

        public object Owner { get; set; }

        /// <summary>Shows an information text for the step (as its status message).</summary>
        public void Info(string message)
        {
            StatusMessage = message;
        }

        /// <summary>Ends a running task as Cancelled; its owner stops before the next row.</summary>
        public void Cancel()
        {
            if (Status == TaskStatus.Running)
                Status = TaskStatus.Cancelled;
        }

        /// <summary>Sets what clicking the step's entry does (e.g. open the error details).</summary>
        public void Click(Action handler)
        {
            _clickHandler = handler;
        }

        /// <summary>Runs the handler given to Click(Action), if any.</summary>
        public void Click()
        {
            if (_clickHandler != null)
                _clickHandler();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class TaskProgressEventArgs : EventArgs
    {
        public TaskProgressEventArgs(TaskProgress taskProgress)
        {
            TaskProgress = taskProgress;
        }

        public TaskProgress TaskProgress { get; }
    }
}
