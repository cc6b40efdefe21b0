using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.MVVM;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
  /// <summary>
  /// A view model for carrier-number pairs
  /// </summary>
  public class CarrierNumberViewModel : ViewModelSlim
  {
    /// <summary>
    /// Starts empty rather than null. The setter accepts any value and always raises a change
    /// notification.
    /// </summary>
    private string m_Number = string.Empty;
    /// <summary>
    /// Getter/Setter for Number
    /// </summary>
    public string Number
    {
      get { return m_Number; }
      set
      {
        m_Number = value;
        OnPropertyChanged("Number");
      }
    }


    public CarrierNumberViewModel(string name, string number)
    {
      Number = number;
      DisplayName = name;
    }
  }
}
