/*
 * An ObservableCollection whose UpdateCollection raises a Reset event, telling listeners to
 * re-read the whole list though no item was added or removed.
 */
using System.Collections.ObjectModel;

namespace BarModelMaker.ViewModels
{
    public class ItemCollection<T> : ObservableCollection<T>
    {
        // Methods
        public ItemCollection() { }
        public void UpdateCollection() 
        {
            this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
    }
}
