using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace CanalDeNoticiasMSDNv4.ViewModels
{
    /// <summary>
    /// An ObservableCollection that raises no change notices while suspended, so a whole list can be
    /// refilled at once; Resume raises one Reset.
    /// </summary>
    public class SuspendableObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suspended;

        public void Suspend()
        {
            _suspended = true;
        }

        public void Resume()
        {
            _suspended = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suspended)
                base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!_suspended)
                base.OnPropertyChanged(e);
        }
    }
}
