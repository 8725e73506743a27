using System;
using System.Linq.Expressions;

namespace Virtual_Console.TinyMVVM
{
    /// <summary>
    /// Adds a notification that names the property by a lambda, e.g.
    /// OnPropertyChanged(() => this.IsSync), so a rename cannot leave a stale name behind.
    /// </summary>
    public class BaseNotifyPropertyChanged : ViewModelBase
    {
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            MemberExpression member = (MemberExpression)property.Body;
            OnPropertyChanged(member.Member.Name);
        }
    }
}
