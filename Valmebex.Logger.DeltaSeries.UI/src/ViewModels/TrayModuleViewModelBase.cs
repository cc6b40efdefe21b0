using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Valmebex.MVVM.Threading;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// Base for the configuration modules; subclasses wire their own events, and those events are
    /// unhooked again when the module is disposed.
    /// </summary>
    public abstract class TrayModuleViewModelBase : Valmebex.MVVM.ViewModelBase, IConfigModule
    {
        /// <summary>
        /// Hooks the events.
        /// </summary>
        public abstract void HookEvents();
        /// <summary>
        /// Unhooks the events.
        /// </summary>
        public abstract void UnhookEvents();
        /// <summary>
        /// Populates this instance.
        /// </summary>
        public abstract void Populate();


        public bool IsExpanded
        {
            get { return m_IsExpanded; }
            set { m_IsExpanded = value; OnPropertyChanged("IsExpanded"); }
        }
        bool m_IsExpanded = false; //Collapsed is Default

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>The context.</value>
        public IContext Context { get { return m_Context; } }
        IContext m_Context;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrayModuleViewModelBase"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public TrayModuleViewModelBase(IContext context)
        {
            m_Context = context;
        }

        /// <summary>
        /// Returns a value indicating if this module is valid for the configuration currently in use.  This could be based on the current logger, the state of the configuration itself, etc.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValid()
        {
            // Validity here depends only on the recorded validation errors, so a subclass that
            // needs more checks must override this.
            return Errors.Count == 0;
        }

        /// <summary>
        /// Returns a collection of validation errors (from INotifyDataError)
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<ValidationErrorViewModel> GetValidationErrors()
        {
            return GetValidationErrors(this);
        }

        /// <summary>
        /// Returns a collection of validation errors (from INotifyDataError)
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ValidationErrorViewModel> GetValidationErrors(Valmebex.MVVM.ViewModelBase viewModel)
        {
            List<ValidationErrorViewModel> errors = new List<ValidationErrorViewModel>();
            // Only the first message of each property is reported, and properties whose list is
            // empty add nothing.
            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>> kv in viewModel.Errors)
            {
                System.Collections.Generic.List<string> l = kv.Value;
                if (l.Count > 0) errors.Add(new ValidationErrorViewModel(viewModel.DisplayName, l[0]));
            }
            return errors;
        }

        /// <summary>
        /// Called when [dispose].
        /// </summary>
        protected override void OnDispose()
        {
            // Events are unhooked before the base dispose, so handlers cannot reach a module that
            // is partly disposed.
            UnhookEvents();
            base.OnDispose();
        }
    }
}
