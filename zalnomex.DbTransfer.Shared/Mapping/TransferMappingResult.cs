namespace zalnomex.DbTransfer.Shared.Mapping
{
    /// <summary>A proposed mapping; IsRecommended with a Hint when the user should review it.</summary>
    public class TransferMappingResult
    {
        public TransferMappingResult(TransferMapping mapping, bool isRecommended, string hint)
        {
            Mapping = mapping;
            IsRecommended = isRecommended;
            Hint = hint;
        }

        public TransferMapping Mapping { get; }

        public bool IsRecommended { get; }

        public string Hint { get; }
    }
}
