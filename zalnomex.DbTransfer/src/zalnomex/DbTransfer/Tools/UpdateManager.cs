using System;
using System.Net;
using System.Threading;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using zalnomex.DbTransfer.Shared.UserInterface;
using zalnomex.DbTransfer.Shared.Tools;
using zalnomex.DbTransfer.UserInterface.Views;

namespace zalnomex.DbTransfer.Tools
{
    /// <summary>
    /// Provides methods to perform automated application update checks.
    /// </summary>
    public class UpdateManager
    {
        // static fields

        private static readonly UpdateManager _current;

        // static constructor

        static UpdateManager()
        {
            // The static constructor runs once per AppDomain under the runtime's
            // type-initialization lock, so Current always returns this single instance.
            _current = new UpdateManager();
        }

        // constructors

        private UpdateManager()
        {
        }

        // static properties

        public static UpdateManager Current
        {
            get
            {
                try
                {
                    return _current;
                }
                catch (Exception ex)
                {
                    TypeReporter<UpdateManager>.ReportUnhandledException(ex);
                    throw;
                }
            }
        }

        // methods

        public void CheckForUpdateAtStartup()
        {
            try
            {
                // if no update-check is to be performed, exit at once
                if (!ApplicationManager.Current.GetCurrentApplicationSettings().UpdateSettings.CheckForUpdateAtStartup)
                    return;

                // queue a queue item to perform the update-check
                ThreadPool.QueueUserWorkItem(new WaitCallback(CheckForUpdateAtStartup_));
            }
            catch (Exception ex)
            {
                TypeReporter<UpdateManager>.ReportUnhandledException(ex, this);
                throw;
            }
        }

        public void CheckForUpdateExplicit()
        {
            try
            {
                // queue a queue item to perform the update-check
                ThreadPool.QueueUserWorkItem(new WaitCallback(CheckForUpdateExplicit_));
            }
            catch (Exception ex)
            {
                TypeReporter<UpdateManager>.ReportUnhandledException(ex, this);
                throw;
            }
        }

        /// <summary>
        /// The ignore list is saved immediately, so it also applies at the next startup check.
        /// </summary>
        public void IgnoreUpdate(Version updateVersion)
        {
            string keyValue = null;
            try
            {
                // get the current key value (if any)
                keyValue = ApplicationManager.Current.GetCurrentApplicationSettings().UpdateSettings.UpdatesToIgnore;

                // construct the new key value
                keyValue = Utils.AppendToKeyValue(keyValue, Constants.ValueSeparator, updateVersion.ToString());

                // save the new key value
                ApplicationManager.Current.GetCurrentApplicationSettings().UpdateSettings.UpdatesToIgnore = keyValue;
                ApplicationManager.Current.SaveCurrentApplicationSettings();
            }
            catch (Exception ex)
            {
                TypeReporter<UpdateManager>.ReportUnhandledException(ex, this, updateVersion, keyValue);
                throw;
            }
        }

        /// <summary>
        /// Versions are compared by their ToString text, so a version with three components and the
        /// same version with four are treated as different. This matches the text IgnoreUpdate
        /// stores.
        /// </summary>
        public bool IsUpdateIgnored(Version updateVersion)
        {
            string keyValue = null;
            List<string> ignoredVersions = null;
            try
            {
                // get the current key value (if any)
                keyValue = ApplicationManager.Current.GetCurrentApplicationSettings().UpdateSettings.UpdatesToIgnore;

                // if there is no key value, no update at all is to be ignored
                if (keyValue.IsNullOrEmpty())
                    return false;

                // get the update versions
                ignoredVersions = keyValue.Split(new string[] { Constants.ValueSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();

                // determine and return whether the specified version is to be ignored
                return ignoredVersions.Contains(updateVersion.ToString());
            }
            catch (Exception ex)
            {
                TypeReporter<UpdateManager>.ReportUnhandledException(ex, this, updateVersion, keyValue, ignoredVersions);
                throw;
            }
        }

        private UpdateCheckResult DoUpdateCheck(Uri checkUrl, string currentAppName, Version currentAppVersion)
        {
            // This is declared outside the try so the outer catch can include the partial result
            // in its report.
            UpdateCheckResult result = null;

            try
            {
                // create a result containing a defaulted status
                result = new UpdateCheckResult();

                // This inner try catches download and parse failures so they never reach the outer
                // reporter. Only the construction of the result itself can end up there.
                try
                {
                    // create a client for downloading a file from the update-check source
                    using (WebClient wc = new WebClient())
                    {
                        // download a file from the specified url...
                        string resultString = wc.DownloadString(checkUrl);

                        // ...construct the result according to the contents of the downloaded file...
                        string[] results = resultString.Split(new string[] { Constants.RecordSeparator }, StringSplitOptions.RemoveEmptyEntries);
                        // Only the first record whose name matches the current application is
                        // used; later matches are never read. If none matches, the loop ends and
                        // the defaulted result is returned.
                        foreach (string variant in results)
                        {
                            // ...split each variant to a triple...
                            string[] triple = variant.Split(new string[] { Constants.ItemSeparator }, StringSplitOptions.RemoveEmptyEntries);

                            // ...extract the triple...
                            string appName = triple[0];
                            // Empty fields are dropped by the split, so a record with an empty
                            // field shifts the later fields left. A record with fewer than three
                            // fields throws IndexOutOfRangeException here, which the inner catch
                            // turns into the defaulted result.
                            string sOfficialVersion = triple[1];
                            string sReleaseDate = triple[2];

                            // ...if the result variant is suited to the current environment...
                            if (currentAppName != appName) 
                                continue;

                            // ...construct types for a faster check for a new version availability...
                            Version officialVersion = Version.Parse(sOfficialVersion);
                            // The date must be exactly a four-digit year, two-digit month and
                            // two-digit day joined by hyphens. Any other form throws
                            // FormatException, which is caught below like a network failure.
                            DateTime releaseDate = DateTime.ParseExact(sReleaseDate, "yyyy-MM-dd", Constants.CurrentCulture);

                            // ...construct the result...
                            result.OfficialVersion = officialVersion;
                            result.ReleaseDate = releaseDate;
                            result.IsNewVersionAvailable = officialVersion.IsNewerThan(currentAppVersion);

                            // ...and return the result
                            return result;
                        }
                    }
                }
                catch (Exception)
                {
                    // signal an error without reporting it
                    result.IsCheckErrorReported = (Constants.DEBUG && false);
                }

                // ...otherwise return the defaulted result
                return result;
            }
            catch (Exception ex)
            {
                TypeReporter<UpdateManager>.ReportUnhandledException(ex, this, checkUrl, currentAppName, currentAppVersion, result);
                throw;
            }
        }

        private void ReportUpdateCheckResult(UpdateCheckResult updateCheckResult)
        {
            try
            {
                // try to send the status to the UI...
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UpdateWindow updateWindow = null;
                        try
                        {
                            updateWindow = new UpdateWindow();
                            updateWindow.UpdateCheckResult = updateCheckResult;
                            updateWindow.ShowDialog();
                        }
                        catch (Exception ex)
                        {
                            TypeReporter<UpdateManager>.ReportUnhandledException(ex, updateCheckResult, updateWindow);
                            throw;
                        }
                    }));
            }
            catch (Exception ex)
            {
                TypeReporter<UpdateManager>.ReportUnhandledException(ex, this, updateCheckResult);
                throw;
            }
        }

        /// <summary>
        /// Runs on a thread pool thread so the network call does not block startup. On .NET 4 a
        /// rethrown exception here goes unhandled on that thread and ends the process.
        /// </summary>
        private void CheckForUpdateAtStartup_(object stateInfo)
        {
            AssemblyBuildInfo currentAppBuildInfo = default(AssemblyBuildInfo);
            UpdateCheckResult checkResult = null;
            try
            {
                // The current version is taken from the assembly that contains ApplicationManager.
                currentAppBuildInfo = AssemblyBuildInfo.GetBuildInfo(typeof(ApplicationManager));
                // application info
                string currentAppName = Constants.ApplicationTypeName;
                Version currentAppVersion = currentAppBuildInfo.BuildVersion;
                // location of the update-check service
                Uri checkUrl = Constants.Url_UpdateCheck;

                // perform an update check
                checkResult = Current.DoUpdateCheck(checkUrl, currentAppName, currentAppVersion);

                // report the status to the user only if all of the following are true:
                //     - the status indicates success;
                //     - a new application version is available, and;
                //     - the update has not been already ignored by the user
                if (!checkResult.IsError)
                {
                    // The checks are nested so that the ignore list is read only when a newer
                    // version actually exists.
                    if (checkResult.IsNewVersionAvailable)
                    {
                        if (!Current.IsUpdateIgnored(checkResult.OfficialVersion))
                        {
                            ReportUpdateCheckResult(checkResult);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TypeReporter<UpdateManager>.ReportUnhandledException(ex, this, stateInfo, currentAppBuildInfo, checkResult);
                throw;
            }
        }

        /// <summary>
        /// Unlike the startup check, any result is shown, including errors and "no new version",
        /// and the ignore list is not consulted.
        /// </summary>
        private void CheckForUpdateExplicit_(object stateInfo)
        {
            AssemblyBuildInfo currentAppBuildInfo = default(AssemblyBuildInfo);
            UpdateCheckResult checkResult = null;
            try
            {
                currentAppBuildInfo = AssemblyBuildInfo.GetBuildInfo(typeof(ApplicationManager));
                // application info
                string currentAppName = Constants.ApplicationTypeName;
                Version currentAppVersion = currentAppBuildInfo.BuildVersion;
                // location of the update-check service
                Uri checkUrl = Constants.Url_UpdateCheck;

                // perform an update check
                checkResult = Current.DoUpdateCheck(checkUrl, currentAppName, currentAppVersion);

                // report the status to the user
                ReportUpdateCheckResult(checkResult);
            }
            catch (Exception ex)
            {
                TypeReporter<UpdateManager>.ReportUnhandledException(ex, this, stateInfo, currentAppBuildInfo, checkResult);
                throw;
            }
        }
    }
}
