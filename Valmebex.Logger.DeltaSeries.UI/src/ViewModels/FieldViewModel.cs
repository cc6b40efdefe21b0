/*
 * Wraps a logger FieldBase as a bindable view model, copying its value, original value, changed
 * flag and command output into properties of its own. The constructor subscribes to the field's
 * PropertyChanged and copies the values once. After that, every notification from the field
 * recopies all four, whatever property changed. Dispose removes the subscription, so the field's
 * event no longer holds a delegate pointing at this wrapper. Index, BreakOnChange and DisplayName
 * are plain settable properties that are not taken from the field.
 */
using System;
using System.ComponentModel;
using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.MVVM;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// Wrapper class for a logger field
    /// </summary>
    public class FieldViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Whether the field has changed
        /// </summary>
        public bool HasChanged
        {
            // Mirrors the field's IsChanged on each repopulate. A value set here is not written
            // back to the field and is overwritten by the next notification.
            get { return this.m_HasChanged; }
            set
            {
                this.m_HasChanged = value;
                this.OnPropertyChanged("HasChanged");
            }
        }

        /// <summary>
        /// Original value of the field
        /// </summary>
        public string OriginalValue
        {
            get { return this.m_OriginalValue; }
            set
            {
                this.m_OriginalValue = value;
                this.OnPropertyChanged("OriginalValue");
            }
        }

        /// <summary>
        /// Break on change
        /// </summary>
        public bool BreakOnChange
        {
            get { return this.m_BreakOnChange; }
            set
            {
                this.m_BreakOnChange = value;
                this.OnPropertyChanged("BreakOnChange");
            }
        }

        /// <summary>
        /// The wrapped field
        /// </summary>
        public FieldBase SourceField
        {
            get { return this.m_SourceField; }
            private set
            {
                this.m_SourceField = value;
                this.OnPropertyChanged("SourceField");
            }
        }

        /// <summary>
        /// Command output of the field
        /// </summary>
        public string CommandOutput
        {
            get { return this.m_CommandOutput; }
            set
            {
                this.m_CommandOutput = value;
                this.OnPropertyChanged("CommandOutput");
            }
        }

        /// <summary>
        /// Current value of the field
        /// </summary>
        public string Value
        {
            get { return this.m_Value; }
            set
            {
                this.m_Value = value;
                this.OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Index
        /// </summary>
        public int Index
        {
            get { return this.m_Index; }
            set
            {
                this.m_Index = value;
                this.OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// Display Name
        /// </summary>
        public new string DisplayName
        {
            // Redeclared with new so it reads and writes the inherited DisplayName through this
            // type's public accessors.
            get { return base.DisplayName; }
            set { base.DisplayName = value; }
        }

        private int m_Index;
        private FieldBase m_SourceField;
        private bool m_BreakOnChange;
        private bool m_HasChanged;
        /// <summary>
        /// Start empty rather than null, and they stay empty if the source field is null, since
        /// PopulateValues then copies nothing.
        /// </summary>
        private string m_Value = string.Empty;
        private string m_CommandOutput = string.Empty;
        private string m_OriginalValue = string.Empty;

        /// <summary>
        /// Inits a new instance of a FieldViewModel object
        /// </summary>
        /// <param name="sourceField"></param>
        public FieldViewModel(FieldBase sourceField)
        {
            this.m_SourceField = sourceField;
            // Subscribes first and then copies the current state, so the wrapper reflects the
            // field from construction on.
            this.HookEvents();
            this.PopulateValues();
        }

        private void PopulateValues()
        {
            if (this.m_SourceField != null)
            {
                // A null value is shown as the literal text NULL, so it can be told apart from an
                // empty string: Value null gives "NULL", while Value "" gives "".
                if (this.m_SourceField.Value != null)
                    this.Value = this.m_SourceField.Value.ToString();
                else
                    this.Value = "NULL";

                if (this.m_SourceField.OriginalValue != null)
                    this.OriginalValue = this.m_SourceField.OriginalValue.ToString();
                else
                    this.OriginalValue = "NULL";

                this.HasChanged = this.m_SourceField.IsChanged;
                // Recomputed from the field on every repopulate, so it follows changes to the
                // field's value.
                this.CommandOutput = this.m_SourceField.ToString(false);
            }
        }

        private void HookEvents()
        {
            this.m_SourceField.PropertyChanged += new PropertyChangedEventHandler(m_SourceField_PropertyChanged);
        }

        private void UnhookEvents()
        {
            // A fresh delegate still removes the original subscription, because delegates compare
            // equal when their target and method match.
            this.m_SourceField.PropertyChanged -= new PropertyChangedEventHandler(m_SourceField_PropertyChanged);
        }

        public void Dispose()
        {
            this.UnhookEvents();
        }

        private void m_SourceField_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Recopies everything regardless of e.PropertyName, and each setter raises its own
            // notification even when its value is unchanged.
            this.PopulateValues();
        }
    }
}
