namespace zalnomex.DbTransfer.Shared.Model
{
    /// <summary>One row: one value per column of its table, in column order (null for NULL).</summary>
    public class TransferRow
    {
        public TransferRow(object[] itemArray)
        {
            ItemArray = itemArray;
        }

        public object[] ItemArray { get; set; }
    }
}
