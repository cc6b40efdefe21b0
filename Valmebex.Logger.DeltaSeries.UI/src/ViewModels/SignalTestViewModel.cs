using Valmebex.MVVM;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.MVVM.Threading;
using System;
using System.Linq;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
  /// <summary>
  /// Used for instantiating the signal test module in the tray
  /// </summary>
  public class SignalTestViewModel : LoggerConfigTrayModule
  {
    #region Properties
    /// <summary>
    /// Sample interval in minutes - signal info is collected over this time interval (in minutes).
    /// </summary>
    private int m_SampleInterval;
    public int SampleInterval
    {
      get { return m_SampleInterval; }
      set { m_SampleInterval = value; OnPropertyChanged("SampleInterval"); }
    }

    /// <summary>
    /// The amount of sample required.
    /// </summary>
    private int m_SampleCount;
    public int SampleCount
    {
      get { return m_SampleCount; }
      set { m_SampleCount = value; OnPropertyChanged("SampleCount"); }
    }

    /// <summary>
    /// Delay before start (seconds).
    /// </summary>
    private int m_DelayBeforeStart;
    public int DelayBeforeStart
    {
      get { return m_DelayBeforeStart; }
      set { m_DelayBeforeStart = value; OnPropertyChanged("DelayBeforeStart"); }
    }

    /// <summary>
    /// Command for starting the signal test
    /// </summary>
    private RelayCommand m_StartSignalTestCommand;
    public RelayCommand StartSignalTestCommand
    {
      get { return m_StartSignalTestCommand; }
      private set
      {
        m_StartSignalTestCommand = value;
        OnPropertyChanged("StartSignalTestCommand");
      }
    }

    /// <summary>
    /// Command for retrieving the latest signal test results
    /// </summary>
    private RelayCommand m_GetLastResultsCommand;
    public RelayCommand GetLastResultsCommand
    {
      get { return m_GetLastResultsCommand; }
      private set
      {
        m_GetLastResultsCommand = value;
        OnPropertyChanged("GetLastResultsCommand");
      }
    }

    /// <summary>
    /// Whether or not any results can be shown
    /// </summary>
    private bool m_HasResults;
    public bool HasResults
    {
      get { return m_HasResults; }
      set { m_HasResults = value; OnPropertyChanged("HasResults"); }
    }

    /// <summary>
    /// Whether or not to show the results
    /// </summary>
    private bool m_ShowResults;
    public bool ShowResults
    {
      get { return m_ShowResults; }
      set { m_ShowResults = value; OnPropertyChanged("ShowResults"); }
    }

    /// <summary>
    /// Whether or not the logger has a modem
    /// </summary>
    private bool m_HasModem;
    public bool HasModem
    {
      get { return m_HasModem; }
      set { m_HasModem = value; OnPropertyChanged("HasModem"); }
    }

    /// <summary>
    /// The last results view-model
    /// </summary>
    private SignalTestResultViewModel m_LastResults = new SignalTestResultViewModel();
    public SignalTestResultViewModel LastResults
    {
      get { return m_LastResults; }
      set { m_LastResults = value; OnPropertyChanged("LastResults"); }
    }

    private RelayCommand m_HideResultsCommand;
    public RelayCommand HideResultsCommand
    {
      get { return m_HideResultsCommand; }
      set { m_HideResultsCommand = value; OnPropertyChanged(() => HideResultsCommand); }
    }

    #endregion

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="SignalTestViewModel"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="context">The context.</param>
    public SignalTestViewModel(DeltaLogger logger, IContext context)
        : base(logger, context)
    {
      // Visually hides the results.
      HideResultsCommand = new RelayCommand(
        (p) => ShowResults = false);

      // Sets up the command for initiating a signal test.
      StartSignalTestCommand = new RelayCommand(p => StartSignalTest(),
                                                p => !Logger.Process.IsProcessing);

      // Sets up the command for retriving the last signal test results.
      GetLastResultsCommand = new RelayCommand(p => GetLatestResults(),
                                               p => !Logger.Process.IsProcessing);
    }
    #endregion

    #region Functions

    /// <summary>
    /// Performs a signal test by calling into the <see cref="SignalTester"/>.
    /// </summary>
    private void StartSignalTest()
    {
      // Ensure data is up to date
      Logger.SignalTest.SampleInterval = SampleInterval;
      Logger.SignalTest.SampleCount = SampleCount;
      // Convert.ToUInt16 throws OverflowException for a negative delay or one above 65535, so the
      // test never starts for such values.
      Logger.SignalTest.DelayBeforeStart = Convert.ToUInt16(DelayBeforeStart);

      // The three settings above are copied first so the test runs with what is on screen now, not
      // with values read in Populate.
      Logger.SignalTest.StartSignalTest();
    }

    /// <summary>
    /// Retrieves the latest results from the <see cref="SignalTester"/> 
    /// which has already stored the results to memory during the <see cref="StartSignalTest"/> 
    /// method execution.
    /// </summary>
    private void GetLatestResults()
    {
      // ResultsReady is passed as the callback, so results are applied when the tester reports
      // back rather than on return from this call.
      Logger.SignalTest.GetLatestResults(ResultsReady);
    }

    /// <summary>
    /// Prepares the view-model for display.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void ResultsReady(object sender, DeltaSeries.SignalTester.SignalTestResultsArgs args)
    {
      // HasResults comes from the tester, not from args, so a callback with no stored results
      // still lands in the NoResults branch.
      HasResults = Logger.SignalTest.HasResults;

      if (HasResults)
      {
        // The time comes from the event args while the average comes from
        // Logger.SignalTest.TestResults; both must describe the same run.
        LastResults.TestTime = args.Results.SampleDateTime;
        LastResults.AverageSignal = Logger.SignalTest.TestResults.AverageSignalStrength;

        // Bands: above 25 is Suitable, above 20 up to 25 is Borderline, 20 or below is Fail. For
        // example 25.0 is Borderline and 20.0 is Fail.
        if (LastResults.AverageSignal > 25)
        {
          LastResults.ResultReview = SignalTestResultReview.Suitable;
        }
        else if (LastResults.AverageSignal > 20 && LastResults.AverageSignal <= 25)
        {
          LastResults.ResultReview = SignalTestResultReview.Borderline;
        }
        else
        {
          LastResults.ResultReview = SignalTestResultReview.Fail;
        }

        LastResults.RegisteredNetwork = args.NetworkName;
      }
      else
      {
        // Only the review is reset here; TestTime, AverageSignal and RegisteredNetwork keep the
        // values of any earlier run.
        LastResults.ResultReview = SignalTestResultReview.NoResults;
      }

      // The panel is shown in both branches, so a NoResults outcome is displayed too.
      ShowResults = true;
    }
    #endregion

    #region LoggerConfigTrayModule methods

    /// <summary>
    /// Hooks events - will be called by MarshalHookEvents
    /// </summary>
    public override void HookEvents() { }

    /// <summary>
    /// Unhooks events - will be called by MarshalUnhookEvents
    /// </summary>
    public override void UnhookEvents() { }

    /// <summary>
    /// Populates the viewmodel with values from the <see cref="Logger.Config"/>.
    /// </summary>
    public override void Populate()
    {
      SampleCount = Logger.SignalTest.SampleCount;
      SampleInterval = Logger.SignalTest.SampleInterval;
      DelayBeforeStart = Logger.SignalTest.DelayBeforeStart;
      // Two .Value reads in a row; if either level holds a nullable with no value, this throws and
      // Populate stops here.
      HasModem = Logger.Config.LoggerInformation.HasModem.Value.Value;
    }
    #endregion
  }
}
