/*
 * Caches whether the code runs inside a designer and marshals actions onto the application's
 * dispatcher thread. Both invoke helpers default to Send priority. They drop the action when no
 * application or dispatcher exists, and run it inline when the caller is already on the dispatcher
 * thread.
 */
namespace zalnomex.DbTransfer.UserInterface.Mvvm
{
    using System;
    using System.Threading;
    using System.Windows.Threading;
    using System.ComponentModel;
    using System.Windows;
    
    public static class UITools
    {
        static UITools()
        {
            // Evaluated once per process from a fresh DependencyObject, so IsInDesignMode is a
            // plain field read.
            UITools.isInDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }

        public static bool IsInDesignMode()
        {
            return UITools.isInDesignMode;
        }

        public static void BeginInvokeOnUiThread(Action action)
        {
            UITools.BeginInvokeOnUiThread(action, DispatcherPriority.Send);
        }

        public static void InvokeOnUiThread(Action action)
        {
            UITools.InvokeOnUiThread(action, DispatcherPriority.Send);
        }

        /// <summary>
        /// A call made from the UI thread runs the action immediately and synchronously, so the
        /// priority is ignored and the action is never queued.
        /// </summary>
        public static void BeginInvokeOnUiThread(Action action, DispatcherPriority dispatcherPriority)
        {
            // Without an application or dispatcher the action is silently dropped and never runs.
            if (Application.Current == null || Application.Current.Dispatcher == null)
            {
                return;
            }
            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
            {
                action();
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(action, dispatcherPriority, new object[0]);
        }

        public static void InvokeOnUiThread(Action action, DispatcherPriority dispatcherPriority)
        {
            if (Application.Current == null || Application.Current.Dispatcher == null)
            {
                return;
            }
            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
            {
                action();
                return;
            }
            // Blocks the calling thread until the UI thread has run the action.
            Application.Current.Dispatcher.Invoke(action, dispatcherPriority, new object[0]);
        }

        private static readonly bool isInDesignMode;
    }
}
