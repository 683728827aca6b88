/*
 * Where a data object came from: source type, availability flag, root and relative parts, and a
 * Source that has no setter.
 */
using System.ComponentModel;
namespace DM
{
    public interface IDataSourceInfo 
        : INotifyPropertyChanged
    {
        string Source { get; }
        string SourceType { get; set; }
        bool SourceAvailable { get; set; }
        string RootSource { get; set; }
        string RelativeSource { get; set; }
    }
}
