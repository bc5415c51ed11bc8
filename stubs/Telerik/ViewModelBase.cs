// Stands in for Telerik.Windows.Controls.ViewModelBase (Telerik UI for WPF): property-change notification, UI-thread helpers, dispose; serializable (its event left out), as records derived from it are written with BinaryFormatter.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;

namespace Telerik.Windows.Controls
{
    [Serializable]
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var body = propertyExpression.Body as MemberExpression;
            if (body == null && propertyExpression.Body is UnaryExpression unary)
            {
                body = unary.Operand as MemberExpression;
            }
            if (body == null)
            {
                throw new ArgumentException("The expression does not name a property.", nameof(propertyExpression));
            }
            OnPropertyChanged(body.Member.Name);
        }

        private static Dispatcher UIDispatcher
        {
            get { return Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher; }
        }

        public static void InvokeOnUIThread(Action action)
        {
            var dispatcher = UIDispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke((Delegate)action);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
