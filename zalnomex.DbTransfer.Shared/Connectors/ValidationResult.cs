/*
 * Collects validation errors: Add appends one error per call, tagged with a property name, and
 * ContainsErrors is true once any error has been added. Duplicates are kept, so a message added
 * twice appears twice.
 */
using System.Collections.Generic;
using System.Linq;

namespace zalnomex.DbTransfer.Shared.Connectors
{
    /// <summary>What a connector's Validate(usage) or ValidateMapping found wrong.</summary>
    public class ValidationResult
    {
        public ValidationResult()
        {
            Errors = new List<ValidationError>();
        }

        public List<ValidationError> Errors { get; }

        public bool ContainsErrors
        {
            get { return Errors.Any(); }
        }

        public void Add(string propertyName, string message)
        {
            Errors.Add(new ValidationError(propertyName, message));
        }
    }

    public class ValidationError
    {
        /// <param name="propertyName">For a parameter: the connector property's name.</param>
        public ValidationError(string propertyName, string message)
        {
            PropertyName = propertyName;
            Message = message;
        }

        public string PropertyName { get; }

        public string Message { get; }

        /// <summary>
        /// Returns only the message, so a list bound to the errors shows the text without the
        /// property name.
        /// </summary>
        public override string ToString()
        {
            return Message;
        }
    }
}
