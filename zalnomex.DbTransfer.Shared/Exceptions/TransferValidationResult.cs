using System;
using System.Collections.Generic;
using System.Linq;

namespace zalnomex.DbTransfer.Shared.Exceptions
{
    public enum TransferValidationErrorType
    {
        /// <summary>The mapping selects a table the source does not have.</summary>
        SourceTableMissing,
        /// <summary>The mapping selects a column the source table does not have.</summary>
        SourceColumnMissing,
        /// <summary>Tables are not created, and a target table does not exist in the destination.</summary>
        TargetTableMissing,
        /// <summary>Two selected tables, or two columns of one table, have the same target name.</summary>
        DuplicateTargetName
    }

    public class TransferValidationError
    {
        public TransferValidationError(TransferValidationErrorType errorType, string errorMessage)
        {
            ErrorType = errorType;
            ErrorMessage = errorMessage;
        }

        public TransferValidationErrorType ErrorType { get; }

        public string ErrorMessage { get; }

        public override string ToString()
        {
            return ErrorMessage;
        }
    }

    /// <summary>What DataConnector.Validate(source, mapping) found wrong with a planned transfer.</summary>
    public class TransferValidationResult
    {
        public TransferValidationResult()
        {
            Errors = new List<TransferValidationError>();
        }

        public List<TransferValidationError> Errors { get; }

        public bool HasErrors
        {
            get { return Errors.Any(); }
        }

        public void Add(TransferValidationErrorType errorType, string errorMessage)
        {
            Errors.Add(new TransferValidationError(errorType, errorMessage));
        }
    }

    /// <summary>Thrown when a transfer fails its validation; ValidationResult holds the errors.</summary>
    public class TransferValidationException : Exception
    {
        public TransferValidationException(TransferValidationResult validationResult)
            : base(string.Join(Environment.NewLine, validationResult.Errors.Select(e => e.ErrorMessage)))
        {
            ValidationResult = validationResult;
        }

        public TransferValidationResult ValidationResult { get; }
    }
}
