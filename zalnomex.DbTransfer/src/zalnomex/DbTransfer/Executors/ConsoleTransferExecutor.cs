/*
 * Runs one data transfer from the console and reports how it went. It prints a yellow separator,
 * builds a TransferManager from the settings, then validates, loads and writes under a stopwatch.
 * Four known exception types are each turned into their own detailed report, and any other
 * exception gets a generic one. Every report goes to standard error in red through
 * ConsoleErrorOutput, which also copies it to the current terminal server session if there is one.
 * Afterwards the manager is disposed, the elapsed time is printed, and the method returns false if
 * any exception was caught.
 */
namespace zalnomex.DbTransfer.Executors
{
    using System;
    using System.Diagnostics;
    using System.Text;
    using System.Linq;

    using zalnomex.DbTransfer.Shared.Exceptions;
    using zalnomex.DbTransfer.Shared.Model.Database;
    using zalnomex.DbTransfer.Tools;
    using zalnomex.DbTransfer.Transfer;

    /// <summary>
    /// Transfer executor that uses the standard console streams.
    /// </summary>
    public class ConsoleTransferExecutor : ITransferExecutor
    {
        /// <summary>
        /// Executes the transfer.
        /// </summary>
        /// <param name="settings">The transfer settings.</param>
        /// <returns>True if the execution is successful, otherwise false.</returns>
        public bool Execute(TransferSettings settings)
        {
            // Stays true unless one of the catch blocks below runs.
            var result = true;
            // The foreground colour is saved so the banner's yellow can be undone and later output
            // keeps the caller's colour.
            var color = Console.ForegroundColor;

            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.Out.WriteLine();
            // All 80 array entries are null, which Join treats as empty, so this prints only the
            // 79 separators: a line of 79 '=' characters.
            Console.Out.WriteLine(string.Join("=", new string[80]));
            Console.Out.WriteLine();
            Console.Out.WriteLine();
            Console.ForegroundColor = color;

            var transfer = new TransferManager(settings);

            // The timing starts before validation, and the stopwatch is stopped only after the
            // error reports and Dispose, so the printed total includes all of them.
            var sw = new Stopwatch();
            sw.Start();

            // Each step depends on the one before: the transfer is validated, then the source data
            // is loaded, then it is written.
            try
            {
                transfer.ValidateTransfer();
                transfer.LoadData();
                transfer.WriteData();
            }
            catch (DataWriteException wex)
            {
                result = false;

                var err = new StringBuilder();
                err.AppendLine();
                err.AppendFormat("Data write error: {0}", wex.Table.ToString());
                err.AppendLine();
                var dumper = new TransferTableDumper();
                err.AppendLine(dumper.DumpTransferTable(wex.FailingData));
                err.AppendLine("Message:");
                err.AppendLine(wex.Message);
                err.AppendLine();
                err.AppendLine("Exception info >>>");
                err.AppendLine(wex.ToString());
                ConsoleErrorOutput(err.ToString());
            }
            catch (TransferValidationException vex)
            {
                result = false;

                var err = new StringBuilder();
                err.AppendLine();
                err.AppendLine("Data transfer validation errors:");
                foreach (var error in vex.ValidationResult.Errors)
                {
                    // The ErrorType value is printed under the "Step path" label.
                    err.AppendLine(" Step path: " + error.ErrorType);
                    err.AppendLine(" Error: " + error.ErrorMessage);
                    err.AppendLine();
                }

                err.AppendLine();
                ConsoleErrorOutput(err.ToString());
            }
            catch (DataConversionException dex)
            {
                result = false;

                var err = new StringBuilder();
                err.AppendLine();
                err.AppendFormat("Data conversion error: {0}", dex.RowsInError.ToString());
                err.AppendLine();
                var dumper = new TransferTableDumper();
                err.AppendLine(dumper.DumpTransferTable(dex.RowsInError));
                err.AppendLine("Message:");
                err.AppendLine(dex.Message);
                err.AppendLine();
                err.AppendLine("Exception info >>>");
                err.AppendLine(dex.ToString());
                ConsoleErrorOutput(err.ToString());
            }
            catch (ConstraintConflictException cex)
            {
                result = false;

                var err = new StringBuilder();
                err.AppendLine();
                err.AppendLine(string.Format("Constraint conflict errors:"));
                // Conflicts are numbered from 1 in the order the exception lists them.
                var i = 1;
                foreach (var conflict in cex.Conflicts)
                {
                    err.AppendLine(string.Format("Conflict #{0}", i));
                    err.AppendLine(string.Format("Constraint: {0}", conflict.Constraint.Name));
                    err.AppendLine(string.Format("Message: {0}", conflict.Message));

                    // Only foreign key and check constraints get table and column details; any
                    // other constraint type prints just its name and message.
                    if (conflict.Constraint.ConstraintType == ConstraintType.ForeignKey)
                    {
                        // The cast is chosen by ConstraintType, so the constraint object is
                        // expected to be of the matching class.
                        var fkConstraint = conflict.Constraint as ForeignKeyConstraintInfo;
                        err.AppendLine("table: " + fkConstraint.Table.Name);
                        err.AppendLine(
                            "columns: " + string.Join(",", fkConstraint.Columns.Select(c => c.Name).ToArray()));
                        err.AppendLine("reference table: " + fkConstraint.ReferenceTable.Name);
                        err.AppendLine(
                            "reference columns: " + string.Join(",", fkConstraint.ReferenceColumns.Select(c => c.Name).ToArray()));
                    }
                    else if (conflict.Constraint.ConstraintType == ConstraintType.Check)
                    {
                        var checkConstraint = conflict.Constraint as CheckConstraintInfo;
                        err.AppendLine("table: " + checkConstraint.Table.Name);
                        err.AppendLine("definition: " + checkConstraint.Expression);
                    }

                    err.AppendLine();
                    err.AppendLine();

                    err.AppendLine(" Failing SQL query:");

                    var dumper = new TransferTableDumper();
                    // The failing query is passed to the same dumper used for rows in the other
                    // reports.
                    err.AppendLine(dumper.DumpTransferTable(conflict.FailingSqlQuery));
                    i++;
                }

                ConsoleErrorOutput(err.ToString());
            }
            catch (Exception ex)
            {
                // Any exception not caught by the blocks above ends up here, so no exception from
                // the three transfer steps leaves this method.
                result = false;

                DumpExceptionDetailsToConsoleError(ex);
            }

            // This point is reached after both success and any handled failure, because the final
            // catch block takes every remaining exception type.
            transfer.Dispose();
            sw.Stop();

            Console.WriteLine(string.Format("Total elapse: {0}", sw.Elapsed));
            Console.WriteLine();

            return result;
        }

        /// <summary>
        /// Dumps the details of the exception.
        /// </summary>
        /// <param name="e">The exception which is to be dump.</param>
        private static void DumpExceptionDetailsToConsoleError(Exception e)
        {
            // Contains the message first for a quick read, then the full ToString output, which
            // includes the stack trace and any inner exceptions.
            var sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine("Generic exception happened.");
            sb.AppendLine(e.Message);
            sb.AppendLine();
            sb.AppendLine("Exception info >>>");
            sb.AppendLine(e.ToString());
            ConsoleErrorOutput(sb.ToString());
        }

        /// <summary>
        /// The output method, used to print all console error messages.
        /// </summary>
        /// <param name="message">The message.</param>
        private static void ConsoleErrorOutput(string message)
        {
            // The colour is saved and restored around the red write, so only this error text is
            // shown in red.
            var color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Error.WriteLine(message);
            Console.ForegroundColor = color;

            // Current may be null, and then the message goes only to standard error.
            if (TerminalServerSession.Current != null)
            {
                TerminalServerSession.Current.WriteError(message);
            }
        }
    }
}
