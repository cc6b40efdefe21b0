/*
 * View models for a configuration tray listing a logger's control outputs. The abstract base holds
 * the logger and a flag saying whether the tray is shown. When Populate runs, the concrete tray
 * rebuilds one child view model per control output in the logger's config and sets the flag from
 * how many it made. It also gathers validation errors from each child and from the child's
 * automatic and regular sub-configurations.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;
using Valmebex.MVVM;

using Valmebex.MVVM.Threading;

#endregion

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels {

    /// <summary>
    /// Base for trays that edit a DeltaLogger's config. The logger arrives through the constructor,
    /// and setting it raises a Logger change notification.
    /// </summary>
    public abstract class LoggerConfigTrayModule : TrayModuleViewModelBase {

        #region Implementation Of Properties

        private DeltaLogger m_Logger;
        private Boolean m_IsTrayShown;

        public Boolean IsTrayShown {
            get { return m_IsTrayShown; }
            set {
                m_IsTrayShown = value;
                OnPropertyChanged(() => IsTrayShown);
            }
        }

        public DeltaLogger Logger {
            get { return m_Logger; }
            set {
                m_Logger = value;
                OnPropertyChanged("Logger");
            }
        }
        #endregion

        #region Constructors

        public LoggerConfigTrayModule(DeltaLogger logger, IContext context)
            : base(context) {
            Logger = logger;
        }
        #endregion
    }

    public class ControlOutputTray : LoggerConfigTrayModule {

        #region Implementation Of Properties

        private ContextCollection<ControlOutputConfigViewModel> m_ControlOutputConfigs;

        /// <summary>
        /// Created on first read using the tray's Context. That lazy creation raises no change
        /// notification; only the setter does.
        /// </summary>
        public ContextCollection<ControlOutputConfigViewModel> ControlOutputConfigs {
            get {
                if (m_ControlOutputConfigs == null) {
                    m_ControlOutputConfigs = new ContextCollection<ControlOutputConfigViewModel>(Context);
                }
                return m_ControlOutputConfigs;
            }
            set {
                m_ControlOutputConfigs = value;
                OnPropertyChanged(() => ControlOutputConfigs);
            }
        }

        #endregion

        #region Constructors

        public ControlOutputTray(DeltaLogger logger, IContext context)
            : base(logger, context) {
                // Visibility is set from the config before Populate runs, so an empty control
                // output list hides the tray from the start.
                IsTrayShown = Logger.Config.ControlOutputs.Count > 0;
                DisplayName = Resources.String_ControlOutput_TrayTitle;
        }
        #endregion

        #region IValidateableTray Members

        /// <summary>
        /// Starts from the base tray's errors, then adds each child's own errors labelled with its
        /// name. It also adds the errors of the child's automatic and regular parts, labelled
        /// "child - part". Only the first message of each error entry (p[0]) is reported.
        /// </summary>
        public override IEnumerable<ValidationErrorViewModel> GetValidationErrors() {
            List<ValidationErrorViewModel> errors = new List<ValidationErrorViewModel>(base.GetValidationErrors());
            foreach (var config in ControlOutputConfigs) {
                errors.AddRange(config.Errors.Values.Select(p => new ValidationErrorViewModel(config.DisplayName, p[0])));

                errors.AddRange(config.AutomaticConfig.Errors.Values.Select(p => new ValidationErrorViewModel($"{config.DisplayName} - {config.AutomaticConfig.DisplayName}", p[0])));
                errors.AddRange(config.RegularConfig.Errors.Values.Select(p => new ValidationErrorViewModel($"{config.DisplayName} - {config.RegularConfig.DisplayName}", p[0])));
            }
            return errors;
        }
        public override Boolean IsValid() {
            // Counts error entries, not messages, across the tray, every child and every
            // sub-config; a single entry anywhere makes the tray invalid.
            Int32 totalErrors = Errors.Count;
            foreach (var config in ControlOutputConfigs) {
                totalErrors += config.Errors.Count;
                totalErrors += config.AutomaticConfig.Errors.Count;
                totalErrors += config.RegularConfig.Errors.Count;
            }
            return totalErrors == 0;
        }

        #endregion

        #region ILoadable Members

        /// <summary>
        /// Nothing is subscribed here, so both hooks are no-ops.
        /// </summary>
        public override void HookEvents() {
        }
        public override void UnhookEvents() {
        }

        public override void Populate() {
            // Clearing first means repeated Populate calls rebuild the list instead of appending
            // duplicates.
            ControlOutputConfigs.Clear();
            foreach (ControlOutputConfig config in Logger.Config.ControlOutputs) {
                // Each child is built from the logger and the output's Index and is populated
                // before it joins the bound collection.
                ControlOutputConfigViewModel coc = new ControlOutputConfigViewModel(Logger, config.Index, Context);
                coc.Populate();
                ControlOutputConfigs.Add(coc);
            }
            // Recomputed after the rebuild, so the tray shows or hides to match the current
            // config.
            IsTrayShown = ControlOutputConfigs.Count > 0;
        }
        #endregion


    }
}
