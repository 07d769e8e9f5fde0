using System;
using System.Collections.Generic;
using System.Linq;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;

namespace zalnomex.DbTransfer.Shared.Exceptions
{
    /// <summary>
    /// Rows that a destination constraint rejected: Constraint is the violated constraint,
    /// Message what the destination said, FailingSqlQuery the table with the rejected rows and the
    /// statement (TargetInsertSql) that failed.
    /// </summary>
    public class ConstraintConflict
    {
        public ConstraintConflict(ConstraintInfo constraint, string message, TransferTable failingSqlQuery)
        {
            Constraint = constraint;
            Message = message;
            FailingSqlQuery = failingSqlQuery;
        }

        public ConstraintInfo Constraint { get; }

        public string Message { get; }

        public TransferTable FailingSqlQuery { get; }
    }

    public class ConstraintConflictException : Exception
    {
        public ConstraintConflictException(IEnumerable<ConstraintConflict> conflicts, Exception innerException = null)
            : base(string.Join(Environment.NewLine, conflicts.Select(c => c.Message)), innerException)
        {
            Conflicts = conflicts.ToList();
        }

        public IList<ConstraintConflict> Conflicts { get; }
    }
}
