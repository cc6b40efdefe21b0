/*
 * Presents a DeltaCommand for editing: it builds one FieldViewModel per command field, sorted by
 * the field's position in the command, and keeps a formatted Output string and a HasChanges flag
 * in step with the command as field values change. The constructor analyses the fields, sets a
 * sorted default collection view over them, then subscribes to the command's field-value event.
 * Dispose unsubscribes from that event.
 */
using System;
using System.Collections.Generic;
using Valmebex.Logger.DeltaSeries.Commands;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using Valmebex.Logger.DeltaSeries.Fields;
using System.Windows.Data;
using Valmebex.MVVM;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class CommandViewModel : Valmebex.MVVM.ViewModelBase, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandViewModel"/> class.
        /// </summary>
        /// <param name="command">The command.</param>
        public CommandViewModel(DeltaCommand command)
        {
            m_Command = command;
            DisplayName = command.CommandPrefix;

            AnalyseFields();

            // The sort goes on the default view that bindings to m_Fields share, so the UI lists
            // fields by Index whatever order they were added in.
            m_FieldCollectionView = CollectionViewSource.GetDefaultView(m_Fields);
            m_FieldCollectionView.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));

            HookEvents();
        }

        #region Initialisation
        /// <summary>
        /// Analyses the fields.
        /// </summary>
        private void AnalyseFields()
        {
            // Working copy of the command's fields; entries reached through properties are
            // removed, leaving only fields with no matching property for the second loop.
            List<FieldBase> sourceFields = new List<FieldBase>(m_Command.Fields);

            foreach (PropertyInfo property in m_Command.GetType().GetProperties())
            {
                // IsSubclassOf excludes FieldBase itself, so only properties typed as a derived
                // field class are picked up; the property name becomes the display name.
                if (property.PropertyType.IsSubclassOf(typeof(FieldBase)))
                {
                    FieldBase field = property.GetValue(m_Command, null) as FieldBase;
                    m_Fields.Add(new FieldViewModel(field) { DisplayName = property.Name });

                    sourceFields.Remove(field);
                }
            }
            //Add's the rest to the control
            foreach (FieldBase field in sourceFields)
            {
                // These fields have no property name, so they keep FieldViewModel's default
                // display name.
                m_Fields.Add(new FieldViewModel(field));
            }

            foreach (FieldViewModel vm in m_Fields)
            {
                // Index is the field's position in the command's own Fields list and drives the
                // sort, e.g. the third field in that list gets 2.
                vm.Index = m_Command.Fields.IndexOf(vm.SourceField);
            }


            OnPropertyChanged("Fields");
            SetOutput();
        }
        #endregion

        #region Event Logic
        private void HookEvents()
        {
            m_Command.Fields.FieldValueChanged += new EventHandler<FieldValueChangedEventArgs>(Fields_FieldValueChanged);
        }

        private void UnhookEvents()
        {
            // Removing a fresh delegate works because delegate equality compares target and
            // method.
            m_Command.Fields.FieldValueChanged -= new EventHandler<FieldValueChangedEventArgs>(Fields_FieldValueChanged);
        }
        #endregion

        /// <summary>
        /// Sets the output.
        /// </summary>
        private void SetOutput()
        {
            // Output shows the command prefix with its values; HasChanges mirrors the command's
            // own flag, so both refresh together.
            Output = m_Command.ToString(CommandFormat.CommandAndValues);
            HasChanges = m_Command.HasChanges;
        }

        #region Properties

        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <value>The fields.</value>
        public ObservableCollection<FieldViewModel> Fields
        {
            get { return m_Fields; }
        }
        private ObservableCollection<FieldViewModel> m_Fields = new ObservableCollection<FieldViewModel>();

        /// <summary>
        /// Gets or sets a value indicating whether this instance has changes.
        /// </summary>
        /// <value><c>true</c> if this instance has changes; otherwise, <c>false</c>.</value>
        public bool HasChanges
        {
            get { return m_HasChanges; }
            set { m_HasChanges = value; OnPropertyChanged("HasChanges"); }
        }

        /// <summary>
        /// Gets or sets the output.
        /// </summary>
        /// <value>The output.</value>
        public string Output
        {
            get { return m_Output; }
            set { m_Output = value; OnPropertyChanged("Output"); }
        }

        private DeltaCommand m_Command;

        private ICollectionView m_FieldCollectionView;
        private bool m_HasChanges = false;
        private string m_Output = string.Empty;
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            UnhookEvents();
        }
        #endregion

        #region Event Handlers
        void Fields_FieldValueChanged(object sender, FieldValueChangedEventArgs e)
        {
            // Any field change rebuilds the whole output string.
            SetOutput();
        }
        #endregion
    }
}
