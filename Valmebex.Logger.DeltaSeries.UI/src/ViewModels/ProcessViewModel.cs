using Valmebex.MVVM;
using System.ComponentModel;
using System.Linq;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
  /// <summary>
  /// Sets up the <see cref="ViewModel"/> for instantiating the info bar on the bottom of the LoggerConfig UC.
  /// </summary>
  public class ProcessViewModel : ViewModelBase
  {
    /// <summary>
    /// Whether or not the logger is busy doing something.
    /// </summary>
    private bool m_IsProcessing;
    public bool IsProcessing
    {
      get { return m_IsProcessing; }
      set { m_IsProcessing = value; OnPropertyChanged("IsProcessing"); }
    }

    /// <summary>
    /// Bound to the process progress bar and shows either percentage or text.
    /// </summary>
    private double m_ProcessProgress;
    public double ProcessProgress
    {
      get { return m_ProcessProgress; }
      private set { m_ProcessProgress = value; OnPropertyChanged("ProcessProgress"); }
    }

    /// <summary>
    /// Shows the busy indicator. If false, the progress bar will show the percentage complete rather than the default state.
    /// </summary>
    private bool m_IsProcessIndeterminate;
    public bool IsProcessIndeterminate
    {
      get { return m_IsProcessIndeterminate; }
      private set { m_IsProcessIndeterminate = value; OnPropertyChanged("IsProcessIndeterminate"); }
    }

    /// <summary>
    /// Comments from the current process.
    /// </summary>
    private string m_ProcessComments = string.Empty;
    public string ProcessComments
    {
      get { return m_ProcessComments; }
      private set { m_ProcessComments = value; OnPropertyChanged("ProcessComments"); }
    }

    /// <summary>
    /// Indicates whether or not the process comments contains any data. If this is false, no comments box will show at all.
    /// </summary>
    private bool m_HasProcessComments;
    public bool HasProcessComments
    {
      get { return m_HasProcessComments; }
      private set { m_HasProcessComments = value; OnPropertyChanged("HasProcessComments"); }
    }

    /// <summary>
    /// Indicates whether or not the current process has been cancelled.
    /// </summary>
    private bool m_IsCancelled;
    public bool IsCancelled
    {
      get { return m_IsCancelled; }
      private set { m_IsCancelled = value; OnPropertyChanged("IsCancelled"); }
    }

    /// <summary>
    /// Indicates whether or not the process can be cancelled by the user.
    /// </summary>
    private bool m_IsCancellable;
    public bool IsCancellable
    {
      get { return m_IsCancellable; }
      private set { m_IsCancellable = value; OnPropertyChanged("IsCancellable"); }
    }

    /// <summary>
    /// The process worker.
    /// </summary>
    private ProcessWorker m_Process;
    public ProcessWorker Process
    {
      get { return m_Process; }
      private set { m_Process = value; OnPropertyChanged("Process"); }
    }

    /// <summary>
    /// Gets or sets the cancel command.
    /// </summary>
    /// <value>The cancel command.</value>
    private RelayCommand m_CancelCommand;
    public RelayCommand CancelCommand
    {
      get { return m_CancelCommand; }
      private set { m_CancelCommand = value; OnPropertyChanged("CancelCommand"); }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessViewModel"/> class.
    /// </summary>
    /// <param name="process">The process.</param>
    public ProcessViewModel(ProcessWorker process)
    {
      // With a null worker, CancelCommand stays null and nothing is subscribed, so bindings to it
      // see null.
      if (process != null)
      {
        // The command only sets a flag on the worker; the worker must check IsCancelled itself to
        // stop.
        CancelCommand = new RelayCommand((p) => Process.IsCancelled = true,
                                         (p) => CanExecuteCancelCommand());

        // Process is assigned after the command is built; the lambdas read the property when run,
        // so the order is not a problem.
        Process = process;
        Process.PropertyChanged += process_PropertyChanged;
        // Called once here so the bar reflects a worker that is already running when this
        // view-model is created.
        UpdateProcessInfo();
      }
    }

    /// <summary>
    /// Handles the PropertyChanged event of the process control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
    private void process_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Every property change on the worker refreshes all the mirrored values, whichever property
      // it was.
      UpdateProcessInfo();
    }

    /// <summary>
    /// Updates the process info.
    /// </summary>
    private void UpdateProcessInfo()
    {
      if (Process != null)
      {
        IsProcessing = Process.IsProcessing;

        ProcessProgress = Process.ProgressPercentage;
        ProcessComments = Process.Comments;
        HasProcessComments = Process.HasComments;
        DisplayName = Process.Name;
        IsProcessIndeterminate = Process.IsIndeterminate;

        IsCancellable = Process.IsCancellable;
        IsCancelled = Process.IsCancelled;
      }
    }

    /// <summary>
    /// Determines whether this instance [can execute cancel command].
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance [can execute cancel command]; otherwise, <c>false</c>.
    /// </returns>
    private bool CanExecuteCancelCommand()
    {
      // Cancel is offered only while running, if cancellable and not already cancelled, so a
      // second press does nothing.
      if (Process != null && Process.IsProcessing && Process.IsCancellable && !Process.IsCancelled)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Handles the <see cref="E:Dispose" /> event.
    /// </summary>
    protected override void OnDispose()
    {
      if (Process != null)
      {
        // Unsubscribing stops the worker, which may outlive this view-model, from keeping it alive
        // and from calling back after disposal.
        Process.PropertyChanged -= process_PropertyChanged;
      }

      base.OnDispose();
    }
  }
}
