/*
 * Base for bindable objects. It exposes the PropertyChanged event and lets derived classes raise
 * it in two ways: by property name, which builds new event args on each call, or with args built
 * in advance, which are passed on as given.
 */
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System.Linq.Expressions;

namespace ZENRATOR
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        [Conditional("DEBUG"), DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            var myPropInfo = TypeDescriptor.GetProperties(this)[propertyName];
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            if(null != PropertyChanged)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            if (null != PropertyChanged)
                this.PropertyChanged(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
