using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace zalnomex.DbTransfer.Shared.Tools.Tasks
{
    /// <summary>
    /// The hub between a running transfer and the view that shows it. Owners register with a
    /// weight (RegisterProgress); each task passed to StartTask raises TaskStarted, and once its
    /// Status leaves Running it raises TaskCompleted. A task that ends with Success adds
    /// Step × its owner's weight to Progress (an unregistered owner weighs 1).
    /// </summary>
    public class TransferEvents
    {
        private static readonly TransferEvents _instance = new TransferEvents();
        private readonly Dictionary<object, double> _weights = new Dictionary<object, double>();
        private readonly object _lock = new object();
        private double _progress;

        public static TransferEvents Instance
        {
            get { return _instance; }
        }

        public event EventHandler<TaskProgressEventArgs> TaskStarted;

        public event EventHandler<TaskProgressEventArgs> TaskCompleted;

        public double Progress
        {
            get { lock (_lock) return _progress; }
        }

        public void RegisterProgress(object owner, double weight)
        {
            lock (_lock)
                _weights[owner] = weight;
        }

        public void StartTask(TaskProgress progress)
        {
            progress.PropertyChanged += OnTaskPropertyChanged;
            var handler = TaskStarted;
            if (handler != null)
                handler(this, new TaskProgressEventArgs(progress));
            if (progress.Status != TaskStatus.Running)
                Complete(progress);
        }

        private void OnTaskPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var progress = (TaskProgress)sender;
            if (e.PropertyName == "Status" && progress.Status != TaskStatus.Running)
                Complete(progress);
        }

        private void Complete(TaskProgress progress)
        {
            progress.PropertyChanged -= OnTaskPropertyChanged;
            if (progress.Status == TaskStatus.Success)
            {
                lock (_lock)
                {
                    double weight;
                    if (progress.Owner == null || !_weights.TryGetValue(progress.Owner, out weight))
                        weight = 1;
                    _progress += progress.Step * weight;
                }
            }
            var handler = TaskCompleted;
            if (handler != null)
                handler(this, new TaskProgressEventArgs(progress));
        }
    }
}
