/*
 * Base class for view models. Setters call OnPropertyChanged with a property name, which raises
 * PropertyChanged for bound views; if there are no subscribers, nothing happens.
 */
using System.ComponentModel;

namespace PelroLor {
    /// <summary>
    /// View Model 的基类.
    /// </summary>
    abstract public class ViewModelBase : INotifyPropertyChanged {

        //当属性变化时用此事件通知UI更新状态

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
