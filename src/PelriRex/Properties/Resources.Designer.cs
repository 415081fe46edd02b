namespace PelriRex.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PelriRex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AddingDependency01 {
            get {
                return ResourceManager.GetString("AddingDependency01", resourceCulture);
            }
        }
        
        internal static string AlreadyAtRev1ESkipping {
            get {
                return ResourceManager.GetString("AlreadyAtRev1ESkipping", resourceCulture);
            }
        }
        
        internal static string AnUpdatedVersion {
            get {
                return ResourceManager.GetString("AnUpdatedVersion", resourceCulture);
            }
        }
        
        internal static string ApplicationUpdated {
            get {
                return ResourceManager.GetString("ApplicationUpdated", resourceCulture);
            }
        }
        
        internal static string AreYouSureYouWantToInstall {
            get {
                return ResourceManager.GetString("AreYouSureYouWantToInstall", resourceCulture);
            }
        }
        
        internal static string AreYouSureYouWantToUninstall {
            get {
                return ResourceManager.GetString("AreYouSureYouWantToUninstall", resourceCulture);
            }
        }
        
        internal static string BypassingCache {
            get {
                return ResourceManager.GetString("BypassingCache", resourceCulture);
            }
        }
        
        internal static string CacheAge {
            get {
                return ResourceManager.GetString("CacheAge", resourceCulture);
            }
        }
        
        internal static string Complete {
            get {
                return ResourceManager.GetString("Complete", resourceCulture);
            }
        }
        
        internal static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        internal static string CurrentAddonSnapshotSavedTo {
            get {
                return ResourceManager.GetString("CurrentAddonSnapshotSavedTo", resourceCulture);
            }
        }
        
        internal static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        
        internal static string Deleting0 {
            get {
                return ResourceManager.GetString("Deleting0", resourceCulture);
            }
        }
        
        internal static string DeletingZIPFile {
            get {
                return ResourceManager.GetString("DeletingZIPFile", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap download_FTP_00 {
            get {
                object obj = ResourceManager.GetObject("download_FTP_00", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Downloading {
            get {
                return ResourceManager.GetString("Downloading", resourceCulture);
            }
        }
        
        internal static string DownloadingIndex {
            get {
                return ResourceManager.GetString("DownloadingIndex", resourceCulture);
            }
        }
        
        internal static string ErrorDuringDownload {
            get {
                return ResourceManager.GetString("ErrorDuringDownload", resourceCulture);
            }
        }
        
        internal static string ErrorDuringUpdate {
            get {
                return ResourceManager.GetString("ErrorDuringUpdate", resourceCulture);
            }
        }
        
        internal static string ErrorLoadingAddonList {
            get {
                return ResourceManager.GetString("ErrorLoadingAddonList", resourceCulture);
            }
        }
        
        internal static string ErrorLoadingAddonList0 {
            get {
                return ResourceManager.GetString("ErrorLoadingAddonList0", resourceCulture);
            }
        }
        
        internal static string Externals {
            get {
                return ResourceManager.GetString("Externals", resourceCulture);
            }
        }
        
        internal static string HasNoPublicVersionsSkipping {
            get {
                return ResourceManager.GetString("HasNoPublicVersionsSkipping", resourceCulture);
            }
        }
        
        internal static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        internal static string HttpSourceforgeNetProjectShowfilesPhpGroupId178751 {
            get {
                return ResourceManager.GetString("HttpSourceforgeNetProjectShowfilesPhpGroupId178751", resourceCulture);
            }
        }
        
        internal static string HttpWwwBriralinComWauPublishHtm {
            get {
                return ResourceManager.GetString("HttpWwwBriralinComWauPublishHtm", resourceCulture);
            }
        }
        
        internal static string Idle {
            get {
                return ResourceManager.GetString("Idle", resourceCulture);
            }
        }
        
        internal static string Ignore {
            get {
                return ResourceManager.GetString("Ignore", resourceCulture);
            }
        }
        
        internal static string Install {
            get {
                return ResourceManager.GetString("Install", resourceCulture);
            }
        }
        
        internal static string InvalidWorkerParams {
            get {
                return ResourceManager.GetString("InvalidWorkerParams", resourceCulture);
            }
        }
        
        internal static string LocalVersion {
            get {
                return ResourceManager.GetString("LocalVersion", resourceCulture);
            }
        }
        
        internal static string Marked01 {
            get {
                return ResourceManager.GetString("Marked01", resourceCulture);
            }
        }
        
        internal static string Min {
            get {
                return ResourceManager.GetString("Min", resourceCulture);
            }
        }
        
        internal static string NoCategoryFilter {
            get {
                return ResourceManager.GetString("NoCategoryFilter", resourceCulture);
            }
        }
        
        internal static string NotCached {
            get {
                return ResourceManager.GetString("NotCached", resourceCulture);
            }
        }
        
        internal static string ParsingEntriesInTheIndexFile {
            get {
                return ResourceManager.GetString("ParsingEntriesInTheIndexFile", resourceCulture);
            }
        }
        
        internal static string Processing {
            get {
                return ResourceManager.GetString("Processing", resourceCulture);
            }
        }
        
        internal static string ReadyDataIs0Old {
            get {
                return ResourceManager.GetString("ReadyDataIs0Old", resourceCulture);
            }
        }
        
        internal static string Reinstall {
            get {
                return ResourceManager.GetString("Reinstall", resourceCulture);
            }
        }
        
        internal static string ReinstallSelected {
            get {
                return ResourceManager.GetString("ReinstallSelected", resourceCulture);
            }
        }
        
        internal static string Removing {
            get {
                return ResourceManager.GetString("Removing", resourceCulture);
            }
        }
        
        internal static string RemovingReferencesToUnpackedModules {
            get {
                return ResourceManager.GetString("RemovingReferencesToUnpackedModules", resourceCulture);
            }
        }
        
        internal static string Repacking0 {
            get {
                return ResourceManager.GetString("Repacking0", resourceCulture);
            }
        }
        
        internal static string RetrievingAvailableAddons {
            get {
                return ResourceManager.GetString("RetrievingAvailableAddons", resourceCulture);
            }
        }
        
        internal static string RunningLatestVersion {
            get {
                return ResourceManager.GetString("RunningLatestVersion", resourceCulture);
            }
        }
        
        internal static string SavingLogTo {
            get {
                return ResourceManager.GetString("SavingLogTo", resourceCulture);
            }
        }
        
        internal static string ShellError {
            get {
                return ResourceManager.GetString("ShellError", resourceCulture);
            }
        }
        
        internal static string SkippingProtected {
            get {
                return ResourceManager.GetString("SkippingProtected", resourceCulture);
            }
        }
        
        internal static string SkippingProtectedMissing {
            get {
                return ResourceManager.GetString("SkippingProtectedMissing", resourceCulture);
            }
        }
        
        internal static string StandaloneLibraries {
            get {
                return ResourceManager.GetString("StandaloneLibraries", resourceCulture);
            }
        }
        
        internal static string StopIgnoring {
            get {
                return ResourceManager.GetString("StopIgnoring", resourceCulture);
            }
        }
        
        internal static string SummaryUpdatedErrors {
            get {
                return ResourceManager.GetString("SummaryUpdatedErrors", resourceCulture);
            }
        }
        
        internal static string SVCleanupFilesDeleted {
            get {
                return ResourceManager.GetString("SVCleanupFilesDeleted", resourceCulture);
            }
        }
        
        internal static string TempDirectorySkipVersionChecks {
            get {
                return ResourceManager.GetString("TempDirectorySkipVersionChecks", resourceCulture);
            }
        }
        
        internal static string ThisWillDeleteAllYour {
            get {
                return ResourceManager.GetString("ThisWillDeleteAllYour", resourceCulture);
            }
        }
        
        internal static string ThisWillRemoveWoWSavedVariable {
            get {
                return ResourceManager.GetString("ThisWillRemoveWoWSavedVariable", resourceCulture);
            }
        }
        
        internal static string Under1Min {
            get {
                return ResourceManager.GetString("Under1Min", resourceCulture);
            }
        }
        
        internal static string Uninstall {
            get {
                return ResourceManager.GetString("Uninstall", resourceCulture);
            }
        }
        
        internal static string UninstallComplete {
            get {
                return ResourceManager.GetString("UninstallComplete", resourceCulture);
            }
        }
        
        internal static string Uninstalling0 {
            get {
                return ResourceManager.GetString("Uninstalling0", resourceCulture);
            }
        }
        
        internal static string UninstallSelected {
            get {
                return ResourceManager.GetString("UninstallSelected", resourceCulture);
            }
        }
        
        internal static string UnpackingAddonContents {
            get {
                return ResourceManager.GetString("UnpackingAddonContents", resourceCulture);
            }
        }
        
        internal static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        internal static string UpdateAvailable {
            get {
                return ResourceManager.GetString("UpdateAvailable", resourceCulture);
            }
        }
        
        internal static string UpdateAvailable2 {
            get {
                return ResourceManager.GetString("UpdateAvailable2", resourceCulture);
            }
        }
        
        internal static string UpdateCanceled {
            get {
                return ResourceManager.GetString("UpdateCanceled", resourceCulture);
            }
        }
        
        internal static string UpdateComplete {
            get {
                return ResourceManager.GetString("UpdateComplete", resourceCulture);
            }
        }
        
        internal static string UpdateCompleteTotalSeconds {
            get {
                return ResourceManager.GetString("UpdateCompleteTotalSeconds", resourceCulture);
            }
        }
        
        internal static string UpdatedToRev1E {
            get {
                return ResourceManager.GetString("UpdatedToRev1E", resourceCulture);
            }
        }
        
        internal static string UpdateInstallSelected {
            get {
                return ResourceManager.GetString("UpdateInstallSelected", resourceCulture);
            }
        }
        
        internal static string UpdateStarted {
            get {
                return ResourceManager.GetString("UpdateStarted", resourceCulture);
            }
        }
        
        internal static string UpdatesTo {
            get {
                return ResourceManager.GetString("UpdatesTo", resourceCulture);
            }
        }
        
        internal static string Updating {
            get {
                return ResourceManager.GetString("Updating", resourceCulture);
            }
        }
        
        internal static string UpdatingCachedFileIndex {
            get {
                return ResourceManager.GetString("UpdatingCachedFileIndex", resourceCulture);
            }
        }
        
        internal static string UpdatingFrom {
            get {
                return ResourceManager.GetString("UpdatingFrom", resourceCulture);
            }
        }
        
        internal static string UpdatingRemaining {
            get {
                return ResourceManager.GetString("UpdatingRemaining", resourceCulture);
            }
        }
        
        internal static string UpdatingToRev {
            get {
                return ResourceManager.GetString("UpdatingToRev", resourceCulture);
            }
        }
        
        internal static string UsingCachedListOfAddons {
            get {
                return ResourceManager.GetString("UsingCachedListOfAddons", resourceCulture);
            }
        }
        
        internal static string VersionCheck {
            get {
                return ResourceManager.GetString("VersionCheck", resourceCulture);
            }
        }
        
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        internal static string WARNINGObnox {
            get {
                return ResourceManager.GetString("WARNINGObnox", resourceCulture);
            }
        }
        
        internal static string WARNINGYouWillNotBeAbleToUpdateUntil {
            get {
                return ResourceManager.GetString("WARNINGYouWillNotBeAbleToUpdateUntil", resourceCulture);
            }
        }
        
        internal static string WAUVersion {
            get {
                return ResourceManager.GetString("WAUVersion", resourceCulture);
            }
        }
        
        internal static string PelriRexHasBeenUpdated {
            get {
                return ResourceManager.GetString("PelriRexHasBeenUpdated", resourceCulture);
            }
        }
        
        internal static string PelriRexUpdated {
            get {
                return ResourceManager.GetString("PelriRexUpdated", resourceCulture);
            }
        }
        
        internal static string YouCanAccessTheLogsFromTheViewMenu {
            get {
                return ResourceManager.GetString("YouCanAccessTheLogsFromTheViewMenu", resourceCulture);
            }
        }
        
        internal static string YourBandwidthBytes {
            get {
                return ResourceManager.GetString("YourBandwidthBytes", resourceCulture);
            }
        }
        
        internal static string YourBandwidthGB {
            get {
                return ResourceManager.GetString("YourBandwidthGB", resourceCulture);
            }
        }
        
        internal static string YourBandwidthKB {
            get {
                return ResourceManager.GetString("YourBandwidthKB", resourceCulture);
            }
        }
        
        internal static string YourBandwidthMB {
            get {
                return ResourceManager.GetString("YourBandwidthMB", resourceCulture);
            }
        }
        
        internal static string YouShouldBackUpYourAddonsDirectoryBeforeProceeding {
            get {
                return ResourceManager.GetString("YouShouldBackUpYourAddonsDirectoryBeforeProceeding", resourceCulture);
            }
        }
    }
}
