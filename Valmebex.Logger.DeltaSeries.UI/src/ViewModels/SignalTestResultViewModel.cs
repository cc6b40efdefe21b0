/*
 * Holds one signal test's results as bindable properties, each setter raising a change
 * notification; SignalTestViewModel fills them when results arrive.
 */
namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
  using System;
  using Valmebex.MVVM;

  public class SignalTestResultViewModel : ViewModelSlim
  {
    /// <summary>
    /// Stays DateTime.MinValue when the logger reports no results, since only ResultReview is set
    /// then.
    /// </summary>
    private DateTime m_TestTime = DateTime.MinValue;
    public DateTime TestTime
    {
      get { return m_TestTime; }
      set { m_TestTime = value; OnPropertyChanged("TestTime"); }
    }

    private string m_RegisteredNetwork = string.Empty;
    public string RegisteredNetwork
    {
      get { return m_RegisteredNetwork; }
      set { m_RegisteredNetwork = value; OnPropertyChanged("RegisteredNetwork"); }
    }

    /// <summary>
    /// Chosen by SignalTestViewModel from AverageSignal: above 25 is Suitable, above 20 up to 25 is
    /// Borderline, else Fail; for example 22.5 gives Borderline.
    /// </summary>
    private SignalTestResultReview m_ResultReview;
    public SignalTestResultReview ResultReview
    {
      get { return m_ResultReview; }
      set { m_ResultReview = value; OnPropertyChanged("ResultReview"); }
    }

    private double m_AverageSignal;
    public double AverageSignal
    {
      get { return m_AverageSignal; }
      set { m_AverageSignal = value; OnPropertyChanged("AverageSignal"); }
    }

    public SignalTestResultViewModel()
    {
    }
  }
}
