/*
 * View models for showing validation errors: a list with a free-form description, and single
 * errors made of a category and a description. Every property setter raises a change notification
 * with the property's name, so bound views refresh when a value is replaced.
 */
using System;
using System.Collections.Generic;
using Valmebex.MVVM;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    ///  Validation Error Listing for this Control
    /// </summary>
    public class ValidationErrorListViewModel : ViewModelSlim
    {
        private List<ValidationErrorViewModel> _Errors = new List<ValidationErrorViewModel>();
        /// <summary>
        /// Typed as object, so it can hold any content the view is able to display, not just text.
        /// </summary>
        private object m_ErrorDescription;

        #region Properties
        public object ErrorDescription
        {
            get { return m_ErrorDescription; }
            set
            {
                m_ErrorDescription = value;
                OnPropertyChanged("ErrorDescription");
            }
        }

        /// <summary>
        /// Errors is a plain List, so adding or removing items raises no notification. Only
        /// assigning a new list raises the change for Errors.
        /// </summary>
        public List<ValidationErrorViewModel> Errors
        {
            get { return _Errors; }
            set { _Errors = value; OnPropertyChanged("Errors"); }
        }
        #endregion

        #region Constructors
        public ValidationErrorListViewModel()
        {
        }
        #endregion
    }

    /// <summary>
    /// Validation Error
    /// </summary>
    public class ValidationErrorViewModel : ViewModelSlim
    {
        private string _Category = string.Empty;
        private string _Description = string.Empty;

        #region Properties
        public string Description
        {
            get { return _Description; }
            set { _Description = value; OnPropertyChanged("Description"); }
        }

        public string Category
        {
            get { return _Category; }
            set { _Category = value; OnPropertyChanged("Category"); }
        }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Assigns through the properties, so notifications are raised during construction, before
        /// anything can have subscribed. A null argument replaces the empty-string default.
        /// </summary>
        public ValidationErrorViewModel(String category, String description)
        {
            Category = category;
            Description = description;
        }
        #endregion
    }
}
