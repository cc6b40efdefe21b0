using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Valmebex.MVVM
{
	/// <summary>
	/// Base of the small view models: a display name, property change notification and disposal.
	/// </summary>
	public abstract class ViewModelSlim : INotifyPropertyChanged, IDisposable
	{
		private string m_DisplayName;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>The name shown for this view model (tray titles, error list sources).</summary>
		public virtual string DisplayName
		{
			get { return m_DisplayName; }
			set { m_DisplayName = value; OnPropertyChanged("DisplayName"); }
		}

		/// <summary>Raises PropertyChanged for the named property.</summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>Raises PropertyChanged for the property the expression reads, e.g. () => Name.</summary>
		protected void OnPropertyChanged<T>(Expression<Func<T>> property)
		{
			OnPropertyChanged(GetPropertyNameFromExpression(property));
		}

		/// <summary>The name of the member an expression such as () => Name reads.</summary>
		public static string GetPropertyNameFromExpression<T>(Expression<Func<T>> property)
		{
			Expression body = property.Body;
			if (body is UnaryExpression)
				body = ((UnaryExpression)body).Operand;
			return ((MemberExpression)body).Member.Name;
		}

		/// <summary>Releases what the view model holds; subclasses free theirs in OnDispose.</summary>
		public void Dispose()
		{
			OnDispose();
			GC.SuppressFinalize(this);
		}

		/// <summary>Called once by Dispose.</summary>
		protected virtual void OnDispose()
		{
		}
	}

	/// <summary>
	/// Base of the view models that validate their input: errors are kept per property name and
	/// reported through IDataErrorInfo; a view model can ask its host to close it.
	/// </summary>
	public abstract class ViewModelBase : ViewModelSlim, IDataErrorInfo
	{
		private Dictionary<string, List<string>> m_Errors = new Dictionary<string, List<string>>();

		/// <summary>Raised by RequestClose: the host that shows this view model removes it.</summary>
		public event EventHandler RequestingClose;

		/// <summary>The validation errors, by property name.</summary>
		public Dictionary<string, List<string>> Errors
		{
			get { return m_Errors; }
		}

		/// <summary>Adds an error message to a property; with notify the property is re-read by its bindings.</summary>
		public void AddError(string propertyName, string error, bool notify)
		{
			List<string> errors;
			if (!m_Errors.TryGetValue(propertyName, out errors))
				m_Errors[propertyName] = errors = new List<string>();
			if (!errors.Contains(error))
				errors.Add(error);
			if (notify)
				OnPropertyChanged(propertyName);
		}

		/// <summary>Clears the errors of one property.</summary>
		public void RemovePropertyErrors(string propertyName)
		{
			m_Errors.Remove(propertyName);
		}

		/// <summary>Asks whoever shows this view model to close it.</summary>
		public void RequestClose()
		{
			EventHandler handler = RequestingClose;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>The first error of every property, one a line.</summary>
		public virtual string Error
		{
			get
			{
				List<string> first = new List<string>();
				foreach (List<string> errors in m_Errors.Values)
					if (errors.Count > 0)
						first.Add(errors[0]);
				return string.Join(Environment.NewLine, first.ToArray());
			}
		}

		/// <summary>The first error of the named property, or null.</summary>
		public virtual string this[string columnName]
		{
			get
			{
				List<string> errors;
				return m_Errors.TryGetValue(columnName, out errors) && errors.Count > 0 ? errors[0] : null;
			}
		}
	}
}
