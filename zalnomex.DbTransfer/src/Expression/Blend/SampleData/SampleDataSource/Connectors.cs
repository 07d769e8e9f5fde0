using System.Collections.ObjectModel;

namespace Expression.Blend.SampleData.SampleDataSource
{
    /// <summary>
    /// Collection of connector items.
    /// </summary>
    public class Connectors : ObservableCollection<ConnectorsItem>
    {
    }
}
