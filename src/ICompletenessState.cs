/*
 * Holds an object's completeness state and raises property-change notification for it.
 */
using System.ComponentModel;

namespace DM
{
    public interface ICompletenessState : INotifyPropertyChanged
    {
        CompletenessStateType CompletenessState { get; set; }

    }
}
