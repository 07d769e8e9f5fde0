using System;
using System.Collections.Generic;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Tools;
using zalnomex.DbTransfer.Transfer;
using zalnomex.DbTransfer.UserInterface.Mvvm;
using zalnomex.DbTransfer.UserInterface.Views;

namespace zalnomex.DbTransfer.UserInterface
{
    /// <summary>
    /// Opens the error window that matches a failure of the transfer window, on the UI thread
    /// (the caller may be the transfer's worker thread, which then waits until it is closed).
    /// </summary>
    public static class ExceptionHandler
    {
        public static void Show(TransferValidationResult validationResult)
        {
            UITools.InvokeOnUiThread(() => TransferValidationErrorsWindow.ShowDialog(validationResult));
        }

        public static void Show(DataConversionException exception, TransferSettings settings)
        {
            UITools.InvokeOnUiThread(() => DataConversionErrorWindow.ShowDialog(exception, settings));
        }

        /// <summary>
        /// The general error window shows the rows of the batch that failed.
        /// </summary>
        public static void Show(DataWriteException exception, TransferSettings settings)
        {
            UITools.InvokeOnUiThread(() => GeneralErrorWindow.ShowDialog(exception, settings));
        }

        public static void Show(IEnumerable<ConstraintConflict> conflicts, TransferSettings settings)
        {
            UITools.InvokeOnUiThread(() => ConstraintConflictWindow.ShowDialog(conflicts, settings));
        }

        public static void Show(Exception exception, TransferSettings settings)
        {
            UITools.InvokeOnUiThread(() => GeneralErrorWindow.ShowDialog(exception, settings));
        }

        /// <summary>
        /// A validation failure opens its error list; any other exception goes to
        /// ExceptionHelper, which shows it in the ExceptionDialog.
        /// </summary>
        public static void Show(Exception exception)
        {
            var validationException = exception as TransferValidationException;
            if (validationException != null)
                Show(validationException.ValidationResult);
            else
                ExceptionHelper.HandleException(exception);
        }
    }
}
