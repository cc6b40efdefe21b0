/*
 * Presents every command of a DeltaConfig as CommandViewModels, sorted by DisplayName and narrowed
 * by comma-separated filter text. The constructor creates the collection, then through the context
 * sets up its default collection view with the sort and the filter. It then loads the commands on
 * a thread-pool thread, so the list may still be filling after construction returns. Changing
 * FilterString posts a refresh of the view to the context.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Data;
using System.Linq;

using Valmebex.MVVM;
using Valmebex.MVVM.Threading;
using DeltaSeries = Valmebex.Logger.DeltaSeries;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class CommandOverviewViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Runs the view setup and the refreshes, and is also passed to the ContextCollection.
        /// </summary>
        IContext m_Context;
        DeltaConfig m_CurrentConfig;

        bool _AwaitingFilter;
        CollectionView _CommandCollectionView;
        ContextCollection<CommandViewModel> _CommandModels;
        string _FilterString = string.Empty;

        #endregion

        #region Properties

        public string FilterString
        {
            get { return _FilterString; }
            set
            {
                _FilterString = value;
                Filter();

                OnPropertyChanged("FilterString");
            }
        }

        public DeltaConfig CurrentConfig
        {
            get { return m_CurrentConfig; }
            set
            {
                this.m_CurrentConfig = value;
                this.OnPropertyChanged("CurrentConfig");
            }
        }

        public ContextCollection<CommandViewModel> CommandModels
        {
            get { return _CommandModels; }
            set
            {
                _CommandModels = value;
                OnPropertyChanged("CommandModels");
            }
        }

        #endregion

        #region Constructors

        public CommandOverviewViewModel(DeltaConfig config, IContext context)
        {
            m_Context = context;
            m_CurrentConfig = config;

            _CommandModels = new ContextCollection<CommandViewModel>(context);

            m_Context.Invoke(() =>
            {
                _CommandCollectionView = (CollectionView)CollectionViewSource.GetDefaultView(_CommandModels);
                _CommandCollectionView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
                // An empty filter shows every item. Otherwise the text is split at commas with
                // empty pieces dropped, and each trimmed term is matched as a case-insensitive
                // substring of DisplayName; any match shows the item. Example: "temp, LOG" shows
                // "Read Log". Items that are not CommandViewModels are hidden.
                _CommandCollectionView.Filter = (compare) =>
                {
                    if (string.IsNullOrEmpty(FilterString)) { return true; }

                    if (compare is CommandViewModel)
                    {
                        var commandModel = compare as CommandViewModel;

                        var filterStrings = FilterString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (var filter in filterStrings)
                        {
                            if (commandModel.DisplayName.ToUpperInvariant().Contains(filter.Trim().ToUpperInvariant()))
                            {
                                return true;
                            }
                        }
                    }

                    return false;
                };
            });

            ThreadPool.QueueUserWorkItem((p) =>
            {
                Init();
            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on a thread-pool thread and adds the commands to _CommandModels one at a time.
        /// </summary>
        void Init()
        {
            var xmlCommands = m_CurrentConfig.GetAllCommands();
            foreach (var command in xmlCommands)
            {
                _CommandModels.Add(new CommandViewModel(command));
            }
        }

        /// <summary>
        /// Clears _AwaitingFilter and re-applies the sort and filter. It is reached through Filter,
        /// which posts it to the context.
        /// </summary>
        void Refresh()
        {
            _AwaitingFilter = false;
            _CommandCollectionView.Refresh();
        }

        /// <summary>
        /// Called by the FilterString setter after the new text is stored. Unless _AwaitingFilter
        /// is set, it queues Refresh with BeginInvoke and returns without waiting.
        /// </summary>
        void Filter()
        {
            if (!_AwaitingFilter)
            {
                m_Context.BeginInvoke(Refresh);
            }
        }

        #endregion
    }
}
