using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Valmebex.Logger.DeltaSeries.Commands;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// A configuration section that is populated from the logger and has its event handlers
    /// attached and detached explicitly.
    /// </summary>
    public interface IConfigModule : IDataErrorInfo, IDisposable
    {
        string                                      DisplayName { get; }
        void                                        HookEvents();
        void                                        UnhookEvents();
        void                                        Populate();
    }

    /// <summary>
    /// Ordered from no data through failing to suitable signal quality.
    /// </summary>
    public enum SignalTestResultReview
    {
        NoResults,
        Fail,
        Borderline,
        Suitable
    }

    /// <summary>
    /// RegularAndAutomatic is the combination of the Regular and Automatic modes. None means the
    /// output is not driven.
    /// </summary>
    public enum ControlOutputMode
    {
        None,
        Regular,
        Automatic,
		RegularAndAutomatic
    }

    public enum ControlOutputType
    {
        Changeover,
        PulseTrain
    }
    public enum ProgramState
    {
        /// <summary>
        /// Unchanged from initial idle state
        /// </summary>
        Idle,
        /// <summary>
        /// Program is being written to a logger
        /// </summary>
        Working,
        /// <summary>
        /// Last attempt to program this logger failed
        /// </summary>
        Failed,
        /// <summary>
        /// Logger successfully programmed
        /// </summary>
        Success
    }
}
