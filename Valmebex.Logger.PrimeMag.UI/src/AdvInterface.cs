using System.Collections.Generic;
using Valmebex.Logger.PrimeProbe2;

namespace Valmebex.Logger.PrimeMag.UI
{
  /// <summary>
  /// Contract every page in usercontrols must meet. CheckLimits gates programming, and ShowInfo
  /// returns true when the page holds one of the listed changes.
  /// </summary>
  public interface AdvInterface 
  {
    bool ShowInfo(List<ChangeInfo> changeList);
    void Update(PrimeProbe2Logger a_PP2Logger);
    void ClearInfo();
    bool CheckLimits();
    void ClearLimits();
    void ClearResets();
  }
}
