/*
 * Runs one database transfer for the main window and exposes its state to WPF bindings. Start
 * queues Transfer on a thread-pool thread with the caller's culture. Transfer builds a
 * TransferManager from Settings and runs validation, loading and writing in that order. It then
 * maps the outcome, or the exception caught, onto Status, CurrentAction, Error and the
 * TaskProgress entry that was still running. Trace output is gathered into Logs through a
 * listener, while TransferEvents handlers fill TaskProgresses and Progress. Settings must be
 * assigned before Initialize or Start.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using zalnomex.Wpf.Components.Mvvm;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Model.Database;
using zalnomex.DbTransfer.Shared.Tools;
using zalnomex.DbTransfer.Shared.Tools.Tasks;
using zalnomex.DbTransfer.Transfer;
using zalnomex.DbTransfer.Tools;
using zalnomex.DbTransfer.UserInterface.Mvvm;


namespace zalnomex.DbTransfer.UserInterface.ViewModels
{
    /// <summary>
    /// Initialize and Transfer both read Settings without a null check, so Settings has to be
    /// assigned before either runs; AutoClose is read only at the end of Transfer.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private readonly RedirectTraceListener _redirectTraceListener;
        /// <summary>
        /// Created once and never replaced, so a binding to TaskProgresses keeps the same list for
        /// the view model's lifetime; items are added only through AddTaskProgress.
        /// </summary>
        private readonly ObservableCollection<TaskProgress> _taskProgresses;

        private string _currentAction;
        private Exception _error;
        private bool _hasError;
        /// <summary>
        /// Set by the validation, write and unexpected-error handlers in Transfer; when true, the
        /// end of Transfer shows _error again. Conversion and constraint failures leave it false
        /// and rely on the action registered on their progress entry.
        /// </summary>
        private bool _showError;
        private string _inConnectorDisplayName;
        private string _logs;
        private string _outConnectorDisplayName;
        private double _progress;
        private TaskStatus _status;
        /// <summary>
        /// Created by each Transfer call and disposed near its end; Cancel only reaches it after
        /// Transfer has created it.
        /// </summary>
        private TransferManager _transferManager;
        private bool _autoClose;
        private TransferSettings _settings;
        private Executors.GUITransferExecutor _executor;

        public MainWindowViewModel()
        {
            _taskProgresses = new ObservableCollection<TaskProgress>();

            _redirectTraceListener = new RedirectTraceListener();
            _redirectTraceListener.TraceWritten += _redirectTraceListener_TraceWritten;
            // Debug.Listeners and Trace.Listeners are the same collection, so every
            // Trace.WriteLine in Transfer reaches _redirectTraceListener_TraceWritten and ends up in
            // Logs.
            Debug.Listeners.Add(_redirectTraceListener);
            // These handlers keep TaskProgresses and Progress in step with the tasks reported
            // through the shared TransferEvents instance.
            TransferEvents.Instance.TaskStarted += TransferEvents_TaskStarted;
            TransferEvents.Instance.TaskCompleted += TransferEvents_TaskCompleted;
        }

        /// <summary>
        /// Read at the end of Transfer: a run without error sends Close instead of playing the
        /// completion sound. Unlike most properties here, setting it raises no PropertyChanged.
        /// </summary>
        public bool AutoClose
        {
            get
            {
                
                return _autoClose;
                
            }
            set
            {
                
                _autoClose = value;
                
            }
        }

        /// <summary>
        /// The executor that shows this view model.
        /// </summary>
        public Executors.GUITransferExecutor Executor
        {
            get
            {
                return _executor;
            }
            set
            {
                _executor = value;
            }
        }

        public string CurrentAction
        {
            get
            {
                
                return _currentAction;
                
            }
            set
            {
                
                // Strings compare by value, so assigning equal text raises no PropertyChanged; the
                // other notifying setters follow the same pattern.
                if (value != _currentAction)
                {
                    _currentAction = value;
                    OnPropertyChanged("CurrentAction");
                }
                
            }
        }

        public Exception Error
        {
            get
            {
                
                return _error;
                
            }
            set
            {
                
                // Compares references, so assigning the same exception object again raises
                // nothing, while a different exception object always notifies.
                if (!ReferenceEquals(value, _error))
                {
                    _error = value;
                    OnPropertyChanged("Error");
                }
                
            }
        }

        public bool HasError
        {
            get
            {
                
                return _hasError;
                
            }
            set
            {
                
                if (value != _hasError)
                {
                    _hasError = value;
                    OnPropertyChanged("HasError");
                }
                
            }
        }

        public string InConnectorDisplayName
        {
            get
            {
                
                return _inConnectorDisplayName;
                
            }
            set
            {
                
                if (value != _inConnectorDisplayName)
                {
                    _inConnectorDisplayName = value;
                    OnPropertyChanged("InConnectorDisplayName");
                }
                
            }
        }

        public string Logs
        {
            get
            {
                
                return _logs;
                
            }
            set
            {
                
                // Grows with every trace chunk; each append replaces the whole string and raises
                // one notification.
                if (value != _logs)
                {
                    _logs = value;
                    OnPropertyChanged("Logs");
                }
                
            }
        }

        public string OutConnectorDisplayName
        {
            get
            {
                
                return _outConnectorDisplayName;
                
            }
            set
            {
                
                if (value != _outConnectorDisplayName)
                {
                    _outConnectorDisplayName = value;
                    OnPropertyChanged("OutConnectorDisplayName");
                }
                
            }
        }

        public double Progress
        {
            get
            {
                
                return _progress;
                
            }
            set
            {
                
                if (value != _progress)
                {
                    _progress = value;
                    OnPropertyChanged("Progress");
                }
                
            }
        }

        /// <summary>
        /// No PropertyChanged is raised, so the value must be in place before Initialize and Start
        /// read it.
        /// </summary>
        public TransferSettings Settings
        {
            get
            {
                
                return _settings;

            }
            set
            {

                _settings = value;

            }
        }

        public TaskStatus Status
        {
            get
            {
                
                return _status;
                
            }
            set
            {
                
                if (value != _status)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                }
                
            }
        }

        public ObservableCollection<TaskProgress> TaskProgresses
        {
            get
            {
                
                return _taskProgresses;

            }
        }

        /// <summary>
        /// The InvalidateRequerySuggested calls in Cancel and Transfer make WPF ask this again
        /// after Status changes on the worker thread.
        /// </summary>
        public bool CanCancel()
        {
            
            return Status == TaskStatus.Running;
            
        }

        /// <summary>
        /// Flags the manager, which cancels the running step's task: its connector stops before the
        /// next row, and the status stays Running until that step returns.
        /// </summary>
        public void Cancel()
        {
            
            if (Status == TaskStatus.Running)
            {
                // _transferManager stays null until Transfer creates it, and Status becomes
                // Running only after that, so this guards the window before the first run.
                if (_transferManager != null)
                {
                    Trace.WriteLine("Task is cancelling...");
                    CurrentAction = "Task is cancelling...";
                    // Makes WPF re-evaluate command states so controls reflect the cancelling
                    // state right away.
                    UITools.InvokeOnUiThread(CommandManager.InvalidateRequerySuggested);
                    _transferManager.Cancel();
                }
            }
            
        }

        public override void Initialize()
        {
            
            // Gives a label from the connector details before the run; Transfer later replaces
            // both names with the connector name plus its connection name.
            InConnectorDisplayName = Settings.InConnectorDetails.DisplayName;
            OutConnectorDisplayName = Settings.OutConnectorDetails.DisplayName;
            
        }

        public void Start()
        {
            
            // A thread-pool thread does not take the caller's culture on its own, so both cultures
            // are captured here and applied on the worker. Formatting and localized text in
            // Transfer then match the calling thread.
            var culture = Thread.CurrentThread.CurrentCulture;
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            ThreadPool.QueueUserWorkItem(s =>
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                Transfer();
            });
            
        }

        /// <summary>
        /// Runs the whole transfer synchronously on the current thread. Start is the entry that
        /// moves it off the caller. Every handled outcome leaves Status at Success, Cancelled or
        /// Failed.
        /// </summary>
        public void Transfer()
        {
            var sw = new Stopwatch();
            TaskProgress lastTaskProgress;
            // Status keeps its earlier value during this half-second wait, so CanCancel is still
            // false.
            Thread.Sleep(500);
            // These lines run before the try block, so a failure building the manager or reading
            // the connectors is not handled by the catch clauses below.
            _transferManager = new TransferManager(Settings);
            // Produces labels such as "Source (Main)" from a display name "Source" and a
            // connection name "Main".
            InConnectorDisplayName = string.Format("{0} ({1})", Settings.InConnector.DisplayName, Settings.InConnector.ConnectionName);
            OutConnectorDisplayName = string.Format("{0} ({1})", Settings.OutConnector.DisplayName, Settings.OutConnector.ConnectionName);
            Status = TaskStatus.Running;
            // Status just became Running, so CanCancel now returns true; this asks WPF to query
            // command states again.
            UITools.InvokeOnUiThread(CommandManager.InvalidateRequerySuggested);
            sw.Start();
            try
            {
                // A Cancel during a step stops it before its next row, and the steps after it are
                // skipped.
                if (!_transferManager.IsCancelled)
                {
                    CurrentAction = "Mapping data schema...";
                    _transferManager.ValidateTransfer();
                }
                if (!_transferManager.IsCancelled)
                {
                    CurrentAction = string.Format("Converting data from {0}...", Settings.InConnector.DisplayName);
                    _transferManager.LoadData();
                }
                if (!_transferManager.IsCancelled)
                {
                    CurrentAction = string.Format("Writing data to {0}...", Settings.OutConnector.DisplayName);
                    _transferManager.WriteData();
                }
                // A cancelled step that returns without throwing ends up here, where the
                // cancellation becomes the Cancelled status instead of Success.
                if (_transferManager.IsCancelled)
                {
                    Trace.WriteLine("Task has been cancelled.");
                    Status = TaskStatus.Cancelled;
                    CurrentAction = "Task has been cancelled.";
                    // Entries are added as tasks start, so the last one still Running is the
                    // interrupted step; when none is running, no entry changes.
                    lastTaskProgress = TaskProgresses.LastOrDefault(t => t.Status == TaskStatus.Running);
                    if (lastTaskProgress != null)
                    {
                        lastTaskProgress.Status = TaskStatus.Cancelled;
                    }
                }
                else
                {
                    Status = TaskStatus.Success;
                    CurrentAction = "Task completed successfully.";
                }
            }
            catch (TransferValidationException ex)
            {
                HasError = true;
                _showError = true;
                Status = TaskStatus.Failed;
                CurrentAction = "Task failed the validation checks.";

                lastTaskProgress = TaskProgresses.LastOrDefault(t => t.Status == TaskStatus.Running);
                if (lastTaskProgress != null)
                {
                    lastTaskProgress.Status = TaskStatus.Failed;
                    lastTaskProgress.StatusMessage = "Task failed the validation checks.";
                    // Registers the entry's click action; here it shows the validation result
                    // rather than the exception itself.
                    lastTaskProgress.Click(delegate
                    {
                        ExceptionHandler.Show(ex.ValidationResult);
                    });
                }
                this.Error = ex;
                Trace.WriteLine("Task failed the validation checks before executing any action. No data has been modified in the destination.");
                // Each validation error is logged as type, message and a blank line, so two errors
                // give six lines, followed by one more blank line.
                foreach (TransferValidationError item in ex.ValidationResult.Errors.ToList())
                {
                    Trace.WriteLine($"Error Type: {item.ErrorType}");
                    Trace.WriteLine($"Error Message: {item.ErrorMessage}");
                    Trace.WriteLine(string.Empty);
                }
                Trace.WriteLine(string.Empty);
            }
            catch (DataConversionException conversionException)
            {
                // Does not set _showError, so the details reach the user through the progress
                // entry's click action and the log.
                HasError = true;
                Status = TaskStatus.Failed;
                CurrentAction = "Task failed to convert data from input format to output format.";

                lastTaskProgress = TaskProgresses.LastOrDefault(t => t.Status == TaskStatus.Running);
                if (lastTaskProgress != null)
                {
                    lastTaskProgress.Status = TaskStatus.Failed;
                    lastTaskProgress.StatusMessage = "Task failed to convert data from input format to output format.";
                    lastTaskProgress.Click(delegate
                    {
                        ExceptionHandler.Show(conversionException, Settings);
                    });
                }
                this.Error = conversionException;
                Trace.WriteLine(string.Empty);
                // Logs RowsInError after the "Error:" label, then the message and the full
                // exception text.
                Trace.WriteLine(string.Format("Error: {0}", conversionException.RowsInError));
                Trace.WriteLine(string.Empty);
                Trace.WriteLine("Message:");
                Trace.WriteLine(conversionException.Message);
                Trace.WriteLine(string.Empty);
                Trace.WriteLine("Details:");
                Trace.WriteLine(conversionException.ToString());
            }
            catch (DataWriteException writeException)
            {
                HasError = true;
                _showError = true;
                Status = TaskStatus.Failed;
                CurrentAction = "Task failed.";

                lastTaskProgress = TaskProgresses.LastOrDefault(t => t.Status == TaskStatus.Running);
                if (lastTaskProgress != null)
                {
                    lastTaskProgress.Status = TaskStatus.Failed;
                    lastTaskProgress.StatusMessage = "Task failed.";
                    lastTaskProgress.Click(delegate
                    {
                        ExceptionHandler.Show(writeException, Settings);
                    });
                }
                this.Error = writeException;
                Trace.WriteLine(string.Empty);
                // Logs the failing Table in the same layout as the conversion handler above.
                Trace.WriteLine(string.Format("Error: {0}", writeException.Table));
                Trace.WriteLine(string.Empty);
                Trace.WriteLine("Message:");
                Trace.WriteLine(writeException.Message);
                Trace.WriteLine(string.Empty);
                Trace.WriteLine("Details:");
                Trace.WriteLine(writeException.ToString());
            }
            catch (ConstraintConflictException conflictException)
            {
                HasError = true;
                this.Status = TaskStatus.Failed;
                CurrentAction = "Task failed.";
                Trace.WriteLine(string.Empty);
                Trace.WriteLine("Task failed to because destination constraint was violated. Starting data synchronization.");
                // Numbers conflicts from 1 in log order, so three conflicts appear as #1, #2 and
                // #3.
                int conflictNumber = 1;

                foreach (var conflict in conflictException.Conflicts)
                {
                    Trace.WriteLine(string.Format("Conflict #{0}...", conflictNumber));
                    Trace.WriteLine(string.Format("Error Constraint: {0}", conflict.Constraint.Name));
                    Trace.WriteLine(string.Format("Error Message: {0}", conflict.Message));
                    // Only foreign-key and check constraints get extra lines; any other constraint
                    // type logs just its name and message.
                    if (conflict.Constraint.ConstraintType == ConstraintType.ForeignKey)
                    {
                        ForeignKeyConstraintInfo foreignKeyConstraint = conflict.Constraint as ForeignKeyConstraintInfo;
                        Trace.WriteLine(string.Format("Affected On Table: {0}", foreignKeyConstraint.Table.Name));
                        Trace.WriteLine(string.Format("Affected Columns: {0}", string.Join(", ", foreignKeyConstraint.Columns.Select(c => c.Name).ToArray())));
                        Trace.WriteLine(string.Format("Referenced Table: {0}", foreignKeyConstraint.ReferenceTable.Name));
                        Trace.WriteLine(string.Format("Referenced Columns: {0}", string.Join(", ", foreignKeyConstraint.ReferenceColumns.Select(c => c.Name).ToArray())));
                    }
                    else
                    {
                        if (conflict.Constraint.ConstraintType == ConstraintType.Check)
                        {
                            CheckConstraintInfo checkConstraint = conflict.Constraint as CheckConstraintInfo;
                            Trace.WriteLine(string.Format("Affected On Table: {0}", checkConstraint.Table.Name));
                            Trace.WriteLine(string.Format("Check Expression: {0}", checkConstraint.Expression));
                        }
                    }
                    Trace.WriteLine(string.Empty);
                    Trace.WriteLine(string.Empty);
                    conflictNumber++;
                }
                // The entry is marked only after all conflicts are logged, and its click action
                // shows the whole conflict list.
                lastTaskProgress = TaskProgresses.LastOrDefault(t => t.Status == TaskStatus.Running);
                if (lastTaskProgress != null)
                {
                    lastTaskProgress.Status = TaskStatus.Failed;
                    lastTaskProgress.StatusMessage = "Destination constraint was violated.";
                    lastTaskProgress.Click(delegate
                    {
                        ExceptionHandler.Show(conflictException.Conflicts, Settings);
                    });
                }
                Error = conflictException;
            }
            catch (Exception exception)
            {
                // Any exception type not matched above lands here; it sets _showError and logs the
                // full exception text.
                HasError = true;
                _showError = true;
                Status = TaskStatus.Failed;
                CurrentAction = "Task failed.";
                Trace.WriteLine(string.Empty);
                Trace.WriteLine("An unexpected error occurred:");
                Trace.WriteLine(exception.ToString());

                lastTaskProgress = TaskProgresses.LastOrDefault(t => t.Status == TaskStatus.Running);
                if (lastTaskProgress != null)
                {
                    lastTaskProgress.Status = TaskStatus.Failed;
                    lastTaskProgress.StatusMessage = "Task failed.";
                    lastTaskProgress.Click(delegate
                    {
                        ExceptionHandler.Show(exception, Settings);
                    });
                }
                this.Error = exception;
            }
            // Reached after success, cancellation and every caught failure, so the manager is
            // disposed once per handled run.
            _transferManager.Dispose();
            sw.Stop();
            // The stopwatch started just before the try, so the elapsed time covers all steps and
            // the error handling, printed as a TimeSpan such as 00:01:05.2500000.
            Trace.WriteLine(string.Format("Schema mapping completed in {0}", sw.Elapsed));
            UITools.InvokeOnUiThread(CommandManager.InvalidateRequerySuggested);
            // The view gets "TransferCompleted" once per run, before any Close.
            Notify("TransferCompleted");
            // Cancellation does not set HasError, so with AutoClose a cancelled run also sends
            // Close; any failure plays the sound instead.
            if (!this.HasError && this.AutoClose)
            {
                Notify("Close");
            }
            else
            {
                AppInterop.PlayTransferCompletedSound();
            }
            // Runs after the completion notification, so the view already knows the run has ended
            // when the error is shown again.
            if (_showError)
            {
                ExceptionHandler.Show(_error);
            }
        }

        private void AddTaskProgress(TaskProgress taskProgress)
        {

            // WPF expects a bound collection to change on its dispatcher thread, while Transfer
            // runs on a worker thread.
            UITools.InvokeOnUiThread(() =>
            {
                _taskProgresses.Add(taskProgress);
            }, DispatcherPriority.Normal);

        }

        private void TransferEvents_TaskCompleted(object sender, TaskProgressEventArgs e)
        {
            
            // Copies the overall value held by TransferEvents instead of reading the event
            // arguments, so Progress follows that shared value each time a task completes.
            Progress = TransferEvents.Instance.Progress;
            
        }

        private void TransferEvents_TaskStarted(object sender, TaskProgressEventArgs e)
        {
            
            AddTaskProgress(e.TaskProgress);
            
        }

        private void _redirectTraceListener_TraceWritten(object sender, TraceEventArgs e)
        {

            // Appends each chunk to the full text. On the first call Logs is null, and null +
            // "abc" yields "abc". Every append raises a Logs notification carrying the whole text.
            Logs = Logs + e.Content;

        }
    }
}
