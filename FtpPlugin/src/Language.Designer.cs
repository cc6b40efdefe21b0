namespace FtpPlugin {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Language {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Language() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FtpPlugin.Language", typeof(Language).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to received.
        /// </summary>
        internal static string srReceived {
            get {
                return ResourceManager.GetString("srReceived", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FTP download.
        /// </summary>
        internal static string srFtpDownloadTooltip {
            get {
                return ResourceManager.GetString("srFtpDownloadTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FTP setup.
        /// </summary>
        internal static string srFtpSetup {
            get {
                return ResourceManager.GetString("srFtpSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No messages to download.
        /// </summary>
        internal static string srNoMessagesToDownload {
            get {
                return ResourceManager.GetString("srNoMessagesToDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to connect.
        /// </summary>
        internal static string srFailedToConnect {
            get {
                return ResourceManager.GetString("srFailedToConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading files.
        /// </summary>
        internal static string srDownloadingFiles {
            get {
                return ResourceManager.GetString("srDownloadingFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No data selected.
        /// </summary>
        internal static string srNoDataSelected {
            get {
                return ResourceManager.GetString("srNoDataSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing.
        /// </summary>
        internal static string srProcessing {
            get {
                return ResourceManager.GetString("srProcessing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unread messages are being downloaded.
        /// </summary>
        internal static string srUnreadMessagesBeingDownloaded {
            get {
                return ResourceManager.GetString("srUnreadMessagesBeingDownloaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download of unread messages started.
        /// </summary>
        internal static string srDownloadUnreadMessagesStarted {
            get {
                return ResourceManager.GetString("srDownloadUnreadMessagesStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check unread messages.
        /// </summary>
        internal static string srCheckUnreadMessages {
            get {
                return ResourceManager.GetString("srCheckUnreadMessages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        internal static string srEnabled {
            get {
                return ResourceManager.GetString("srEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interval (minutes).
        /// </summary>
        internal static string srInterval {
            get {
                return ResourceManager.GetString("srInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Servers.
        /// </summary>
        internal static string srServers {
            get {
                return ResourceManager.GetString("srServers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server.
        /// </summary>
        internal static string srServer {
            get {
                return ResourceManager.GetString("srServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User name.
        /// </summary>
        internal static string srUserName {
            get {
                return ResourceManager.GetString("srUserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        internal static string srPassword {
            get {
                return ResourceManager.GetString("srPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remote directory.
        /// </summary>
        internal static string srRemoteDirectory {
            get {
                return ResourceManager.GetString("srRemoteDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Local directory.
        /// </summary>
        internal static string srLocalDirectory {
            get {
                return ResourceManager.GetString("srLocalDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        internal static string srAdd {
            get {
                return ResourceManager.GetString("srAdd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        internal static string srRemove {
            get {
                return ResourceManager.GetString("srRemove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New server.
        /// </summary>
        internal static string srNewServer {
            get {
                return ResourceManager.GetString("srNewServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download.
        /// </summary>
        internal static string srDownload {
            get {
                return ResourceManager.GetString("srDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Logger type.
        /// </summary>
        internal static string srLoggerType {
            get {
                return ResourceManager.GetString("srLoggerType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serial numbers.
        /// </summary>
        internal static string srSerialNumbers {
            get {
                return ResourceManager.GetString("srSerialNumbers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date range.
        /// </summary>
        internal static string srDateRange {
            get {
                return ResourceManager.GetString("srDateRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All data.
        /// </summary>
        internal static string srAllData {
            get {
                return ResourceManager.GetString("srAllData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        internal static string srOK {
            get {
                return ResourceManager.GetString("srOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string srCancel {
            get {
                return ResourceManager.GetString("srCancel", resourceCulture);
            }
        }
    }
}
