/*
 * Kinds of data or table transfer step, plus Custom, numbered 0 to 5.
 */
namespace zalnomex.DbTransfer.UserInterface
{
    public enum TransferAction
    {
        LoadingData,
        WritingData,
        ConvertingData,
        LoadingTable,
        WritingTable,
        Custom
    }
}
