/*
 * Declares the single operation that carries out a transfer described by TransferSettings.
 */
using System;

namespace zalnomex.DbTransfer.Executors
{
    using Transfer;

    public interface ITransferExecutor
    {
        Boolean Execute(TransferSettings settings);
    }
}
