/*
 * Runs a GSM network signal test on a logger and shows the results. DoTestAsync hands DoTest to
 * the logger's process worker. DoTest sends the test command, counts down the start delay with a
 * one-second timer, then polls for results each second until they are good, access is denied or
 * unrecognised, the user cancels or an error occurs. GetLatestResults copies a result set into the
 * bound Results collection. GetLatestResultsAsync fetches the last results without starting a
 * test.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading;

using Valmebex.MVVM;
using Valmebex.MVVM.Threading;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Logger.DeltaSeries.Fields;

#endregion

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels {
    public class GSMNetworkTestViewModel : ViewModelBase {
        #region Implementation Of Methods

        // Perform the actual testing
        private void DoTest(ProcessWorker worker, object state, ProcessWorkerOutputArgs outputArgs) {
            // Set first so the cancel command, whose can-execute check needs IsTesting, becomes
            // available for this run.
            IsTesting = true;
            try {
                // The start delay is fixed at one second here, overriding any earlier
                // TimeToTestStart. It also sets the progress range: with MaxProgress 1, a single
                // timer tick fills the bar.
                TimeToTestStart = 1;
                TimeSpan tsDelayTime = new TimeSpan(0, 0, TimeToTestStart);

                worker.MaxProgress = TimeToTestStart;
                worker.IsIndeterminate = false;
                worker.IsCancellable = true;

                //send start test
                NetworkTest _netTest = new NetworkTest("#", "d");
                // The device is told the same delay that the local countdown waits for, so polling
                // begins only once that delay has passed.
                _netTest.Delay.Value = Convert.ToInt16(TimeToTestStart);
                // If the start command is not accepted, nothing else happens and the method falls
                // through to clear IsTesting.
                if (Logger.SendCommand(_netTest)) {
                    NetworkResults Netres = new NetworkResults("#", "d");

                    //count down and async get
                    bool inCountDown = true;
                    int secondsLeft = TimeToTestStart;
                    Timer timer = null;

                    if (TimeToTestStart > 0) {
                        TimerCallback timerDelegate = new TimerCallback(delegate(object p) {
                            // Number of seconds left has elapsed
                            secondsLeft--;
                            // Progress is MaxProgress minus seconds left. With a one-second delay,
                            // the first tick reports 1 of 1 and a waiting message showing 0.
                            worker.Update(worker.MaxProgress - secondsLeft, string.Format(Resources.String_NetworkTest_Waiting, secondsLeft));
                            if (secondsLeft == 0) {
                                // Change(-1, -1) stops further ticks; clearing inCountDown then
                                // lets the polling loop start asking for results.
                                timer.Change(-1, -1);
                                inCountDown = false;
                            }
                        });

                        timer = new Timer(timerDelegate, null, 1000, 1000);
                    }

                    //ask for results
                    bool tryAgain = true;
                    // Loops once per second. The cancel check comes first, so cancelling during
                    // the countdown also sends Abort to the device.
                    while (tryAgain == true) {
                        //won't work until results are avail
                        if (worker.IsCancelled) {
                            Logger.SendCommand(new Abort("#", "d"));
                            break;
                        }

                        //wait until the filter expires
                        if (!inCountDown) {
                            // The wait for results has no known length, so progress switches to
                            // indeterminate.
                            worker.IsIndeterminate = true;

                            worker.Update(Resources.String_NetworkTest_PerformingTest);
                            List<EventReport> reports = new List<EventReport>();
                            // A failed send leaves tryAgain true, so the loop asks again on the
                            // next pass; statuses not handled below also keep it looping.
                            if (Logger.SendCommand(Netres, reports)) {
                                //test results
                                switch (Netres.TestStatus.Value) {
                                    case SignalStatus.Good:
                                        GetLatestResults(Netres);
                                        tryAgain = false;
                                        break;
                                    case SignalStatus.Busy:
                                        // Busy: the test command is resent and polling continues.
                                        Logger.SendCommand(_netTest);
                                        break;
                                    case SignalStatus.AccessDenied:
                                    case SignalStatus.Unrecognised:
                                        // The failure is shown through DialogHost rather than
                                        // thrown, and the loop then ends.
                                        DialogViewModel Dvm = new DialogViewModel(Resources.String_NetworkTest_NoService, Resources.String_NetworkTest, DialogButtonFactory.GetOk());
                                        DialogHost.Dialogs.Add(Dvm);
                                        tryAgain = false;
                                        break;
                                }
                            }
                        }
                        Thread.Sleep(1000); // serial has heaps of buffer, and disconnects if things get complicated
                    }
                }                
            }
            catch (Exception ex) {
                try {
                    // Tries to abort the device's test and swallows any failure, so the dialog
                    // shows the original exception's message.
                    Logger.SendCommand(new Abort("#", "d"));
                }
                catch (Exception) {
                }
                DialogViewModel Dvm = new DialogViewModel(ex.Message, Resources.String_NetworkTest, DialogButtonFactory.GetOk());
                DialogHost.Dialogs.Add(Dvm);
            }

            // Reached even after an exception, which is reported above, so the cancel command is
            // disabled again.
            IsTesting = false;
        }

        public void GetLatestResults(NetworkResults results) {
            // Replaces the whole collection, so results from an earlier run never mix with these.
            Results.Clear();

            foreach (NetworkResult Res in results.Results) {
                Results.Add(Res);
            }

            // Adds StartTime's time of day to StartDate, so only the clock part of StartTime is
            // used.
            ResultsDateAndTime = results.StartDate.Value.Add(results.StartTime.Value.TimeOfDay);

            // For an empty result list HasResults is false, while ShowResults still opens the
            // results view.
            HasResults = Results.Any();
            ShowResults = true;
        }

        public void GetLatestResultsAsync() {
            // Runs on the thread pool. If the command fails, nothing changes and no error is
            // shown.
            ThreadPool.QueueUserWorkItem(delegate {
                NetworkResults results = new NetworkResults("#", "d");

                if (Logger.SendCommand(results)) {
                    GetLatestResults(results);
                }
            });
        }

        public void DoTestAsync() {
            object state = new object();

            // Only one logger process runs at a time; a call made while one is running does
            // nothing.
            if (Logger.Process.IsProcessing == false) {
                Logger.Process.StartProcess(state,
                                            Resources.String_NetworkTest, 
                                            string.Format(Resources.String_NetworkTest_Waiting,TimeToTestStart), 
                                            null, 
                                            new ProcessWorker.ProcessStartDelegate(DoTest));
            }
        }
        #endregion

        #region Implementation Of Properties

        private Valmebex.MVVM.IDialogHost m_DialogHost;
        private bool m_IsTesting;
        private DateTime m_ResultsDateAndTime = new DateTime();
        private RelayCommand m_CancelTestCommand;
        private RelayCommand m_StartTestCommand;
        private RelayCommand m_GetLatestResultsCommand;
        private RelayCommand m_HideResultsCommand;
        private bool m_HasResults;
        private DeltaLogger m_Logger;
        private IContext m_Context;
        private bool m_ShowResults;
        private ContextCollection<NetworkResult> m_Results;
        private int m_TimeToTestStart;


        public IDialogHost DialogHost {
            get { return m_DialogHost; }
            set { m_DialogHost = value; this.OnPropertyChanged(() => DialogHost); }
        }

        public Boolean IsTesting {
            get { return m_IsTesting; }
            set { m_IsTesting = value; this.OnPropertyChanged(() => IsTesting); }
        }

        public DateTime ResultsDateAndTime {
            get { return m_ResultsDateAndTime; }
            set { m_ResultsDateAndTime = value; this.OnPropertyChanged(() => ResultsDateAndTime); }
        }

        public RelayCommand CancelTestCommand { 
            get { return m_CancelTestCommand; }
            set { m_CancelTestCommand = value; this.OnPropertyChanged(() => CancelTestCommand); }
        }

        public RelayCommand StartTestCommand { 
            get { return m_StartTestCommand; }
            set { m_StartTestCommand = value; this.OnPropertyChanged(() => StartTestCommand); }
        }

        public RelayCommand GetLatestResultsCommand { 
            get { return m_GetLatestResultsCommand; }
            set { m_GetLatestResultsCommand = value; this.OnPropertyChanged(() => GetLatestResultsCommand); }
        }

        public RelayCommand HideResultsCommand { 
            get { return m_HideResultsCommand; }
            set { m_HideResultsCommand = value; this.OnPropertyChanged(() => HideResultsCommand); }
        }

        public Boolean HasResults {                  
            get { return m_HasResults; }
            set { m_HasResults = value; this.OnPropertyChanged(() => HasResults); }
        }
        
        public DeltaLogger Logger {
            get { return m_Logger; }
            private set { m_Logger = value; this.OnPropertyChanged(() => Logger); }
        }

        public IContext Context {
            get { return m_Context; }
            set { m_Context = value; this.OnPropertyChanged(() => Context); }
        }

        public Boolean ShowResults {
            get { return m_ShowResults; }
            set { m_ShowResults = value; this.OnPropertyChanged(() => ShowResults); }
        }

        public ContextCollection<NetworkResult> Results {
            get { return m_Results; }
            private set { m_Results = value; this.OnPropertyChanged(() => Results); }
        }
        
        public int TimeToTestStart {
            get { return m_TimeToTestStart; }
            set { m_TimeToTestStart = value; this.OnPropertyChanged(() => TimeToTestStart); }
        }

        #endregion

        #region Constructors

        public GSMNetworkTestViewModel(DeltaLogger logger, IContext context, IDialogHost dialogHost) {
            DialogHost = dialogHost; 
            Logger = logger;
            m_Results = new ContextCollection<NetworkResult>(context);
            TimeToTestStart = 1;
            StartTestCommand = new RelayCommand(p => DoTestAsync(), p => !Logger.Process.IsProcessing);
            HideResultsCommand = new RelayCommand(p => ShowResults = false); ;
            // Cancel sets IsCancelled on the logger's process. It is enabled only while a test
            // runs, the process allows cancelling and no cancel is already pending.
            CancelTestCommand = new RelayCommand(p =>Logger.Process.IsCancelled = true , p => Logger.Process.IsCancellable && !Logger.Process.IsCancelled && IsTesting);
            // Start and fetch are disabled while any logger process runs, so neither can overlap a
            // test.
            GetLatestResultsCommand = new RelayCommand(p => GetLatestResultsAsync(), p => !Logger.Process.IsProcessing);
        }
        #endregion

	}
}
