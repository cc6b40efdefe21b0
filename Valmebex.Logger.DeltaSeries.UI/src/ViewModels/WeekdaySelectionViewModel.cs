using System;
using System.ComponentModel;
using System.Linq;
using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.MVVM;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
  /// <summary>
  /// Keeps a three-state "all days" value in step with a set of day flags: true when every flag is
  /// set, false when none is, null when they are mixed.
  /// </summary>
  public class WeekdaySelectionViewModel : ViewModelSlim, IConfigModule, IDataErrorInfo
    {

    #region "ViewModelSlim overrides and implementations"

    /// <summary>
    /// Release any references this object may be holding on to.
    /// </summary>
    protected override void OnDispose()
      {
      // Unhook from each Field's ValueChanged event
      foreach (FieldFlag f in DaysFlags.Flags)
        f.ValueChanged -= TransmitDayFlagChangedHandler;

      base.OnDispose();
      }

    #endregion // ViewModelSlim overrides and implementations

    #region "Connection/Disconnection"

    /// <summary>
    /// For each FieldFlag instance in the collection, set the delegates to listen for its state changing.
    /// </summary>
    public void HookEvents()
        {
        // Call only after DaysFlags is set. Each call adds another subscription, so hooking twice
        // runs the handler twice per change.
        foreach (FieldFlag f in DaysFlags.Flags)
            f.ValueChanged += TransmitDayFlagChangedHandler;
        }

    /// <summary>
    /// For each FieldFlag instance in the collection, clear the delegates to stop listening for its state changing.
    /// </summary>
    public void UnhookEvents()
        {
        // Removing a handler that was never added does nothing, so this can run even if HookEvents
        // was not called.
        foreach (FieldFlag f in DaysFlags.Flags)
            f.ValueChanged -= TransmitDayFlagChangedHandler;
        }

    #endregion // Connection/Disconnection


    #region "Properties"

    private bool? m_AllDays = false;
    /// <summary>
    /// Getter/Setter for AllDays
    /// </summary>
    /// <remarks>
    /// Setting this value will set all FieldFlag instances in the Selection
    /// collection if it is not null.
    /// </remarks>
    public bool? AllDays
      {
      get { return m_AllDays; }
      set
        {
        m_AllDays = value;

        // A null (mixed) value is never pushed down to the flags. While Populate runs, the value
        // is only recorded so that reading the flags does not write back to them.
        if (!m_IsPopulating && m_AllDays != null)
          {
          // Each assignment can raise ValueChanged, which re-enters SetAllDaysFlag and may set
          // AllDays to null partway through. The loop uses the captured value, so the remaining
          // flags still get the requested state.
          for (int i = 0; i < DaysFlags.Flags.Count; i++)
            {
            (DaysFlags.Flags[i] as Logger.DeltaSeries.Fields.FieldFlag).Value = value.Value;
            }
          }

        OnPropertyChanged("AllDays");
        }
      }

    private FieldMultiFlag m_DaysFlags;
    /// <summary>
    /// Getter/Setter for DaysFlags
    /// </summary>
    public FieldMultiFlag DaysFlags
      {
      get { return m_DaysFlags; }
      set
        {
        // Handlers added by HookEvents stay on the old flags. Unhook before replacing this and
        // hook again afterwards.
        m_DaysFlags = value;
        OnPropertyChanged("DaysFlags");
        }
      }


    #endregion // Properties

    #region "Constructors"

    public WeekdaySelectionViewModel(FieldMultiFlag daysFlag)
      {
      DaysFlags = daysFlag;
      }

    #endregion // Constructors

    #region "Helpers"

    /// <summary>
    /// Check the state of all Day flags and set the AllDays flag to Checked if all are checked and to Unchecked if none are checked. Otherwise
    /// set the value to uninitialized.
    /// </summary>
    private void SetAllDaysFlag()
      {
      // Example with seven flags: three set gives null, seven set gives true, none set gives
      // false. An empty collection also gives false.
      bool unchecked_found = false;
      bool checked_found = false;
      // Set the AllDays flag
      for (int i = 0; i < m_DaysFlags.Flags.Count; i++)
        {
        // Only an exact true counts as checked; anything else counts as unchecked.
        if ((m_DaysFlags[i] as FieldFlag).Value == true)
          checked_found = true;
        else
          unchecked_found = true;
        }

      // Check for at least one checked, and at least one unchecked
      if (unchecked_found && checked_found)
        AllDays = null;
      else
        AllDays = checked_found;
      }

    #endregion // Helpers

    #region "Event Handlers"

    /// <summary>
    /// A Day flag value changed event handler. Updates the AllDays flag from the Day flags.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void TransmitDayFlagChangedHandler(object sender, ValueChangedEventsArgs<bool?> e)
      {
      SetAllDaysFlag();
      }

    #endregion // Event Handlers


    #region Public Methods
    private bool m_IsPopulating = false;
    /// <summary>
    /// Derives AllDays from the current flags without changing them.
    /// </summary>
    public void Populate()
        {
        m_IsPopulating = true;

        SetAllDaysFlag();

        m_IsPopulating = false;
        }

        #endregion // Public Methods

        #region IDataErrorInfo Members

        /// <summary>
        /// Always null, so bindings never see a validation error.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get { return null; }
        }

        #endregion
    }
}
