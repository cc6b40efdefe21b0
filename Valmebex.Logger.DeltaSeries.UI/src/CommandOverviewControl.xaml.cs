/*
 * Shows a command overview for whichever DeltaLogger is bound to CurrentLogger. Each time a
 * non-null logger is assigned, the control replaces its DataContext with a new
 * CommandOverviewViewModel built from that logger's Config and the context captured at
 * construction. If the change arrives on another thread, the rebuild is moved onto the control's
 * own dispatcher thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Logger.DeltaSeries.UI.ViewModels;
using Valmebex.MVVM.Threading;
using Valmebex.UILibrary;

namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>
    /// Interaction logic for CommandOverviewControl.xaml
    /// </summary>
    public partial class CommandOverviewControl : UserControl
    {
        /// <summary>
        /// Created once from this control's Dispatcher and passed to every view model the control
        /// builds.
        /// </summary>
        private IContext m_Context;

        public DeltaLogger CurrentLogger
        {
            get { return (DeltaLogger)GetValue(CurrentLoggerProperty); }
            set { SetValue(CurrentLoggerProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CurrentLogger.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CurrentLoggerProperty =
            DependencyProperty.Register("CurrentLogger", typeof(DeltaLogger), typeof(CommandOverviewControl), new UIPropertyMetadata(null, CurrentLoggerChanged));

        private static void CurrentLoggerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var overview = sender as CommandOverviewControl;
            // Setting the property to null leaves the previous view model in place as DataContext.
            if (e.NewValue != null)
            {
                overview.RebuildViewModels();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandOverviewControl"/> class.
        /// </summary>
        public CommandOverviewControl()
        {
            InitializeComponent();
            
            m_Context = ContextFactory.GetContext(Dispatcher);
        }

        private void RebuildViewModels()
        {
            // Dispatcher.Invoke blocks the calling thread until the rebuild has run on the UI
            // thread, and the early return stops this call from building a second view model.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action(RebuildViewModels));
                return;
            }

            DataContext = new CommandOverviewViewModel(CurrentLogger.Config, m_Context);
        }
    }
}
