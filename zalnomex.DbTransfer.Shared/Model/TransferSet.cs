using System.Collections.Generic;
using zalnomex.DbTransfer.Shared.Mapping;

namespace zalnomex.DbTransfer.Shared.Model
{
    /// <summary>
    /// The tables one transfer moves, as the source connector loaded them. Mapping is the mapping
    /// they were loaded with; the destination reads its options and scripts from it.
    /// </summary>
    public class TransferSet
    {
        public TransferSet()
        {
            Tables = new List<TransferTable>();
        }

        public List<TransferTable> Tables { get; }

        public TransferMapping Mapping { get; set; }
    }
}
