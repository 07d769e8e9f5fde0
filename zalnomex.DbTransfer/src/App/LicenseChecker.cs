/*
 * Manages licence state from stored activation records. Every check builds an ActivationRecord
 * under the same name, read from string resource 4033, and uses License.ParseLicense to pull
 * properties out of a validated record. The one-argument IsLicenseValid is the core test:
 * ValidateLicense, TryActivateLicense and the two-argument overload all go through it. Results
 * come from the static fields licenseText and remainingDays and from status values read through
 * BlobReader. Every public entry point catches exceptions and returns a stored fallback value
 * instead of throwing.
 */
using System;
using System.Collections;

namespace App {

    internal static class LicenseChecker {

        private const string TrialLicenseKey = "YOUR_TRIAL_LICENSE_KEY";

        private const string PublicKey = "AAACgACh658rUeSX7a4qLEW6yjhl5yn3Xag265wHweQJVsCkRymgxwl30O1CcYJlIq0wkz6H3L0V2Qjmuk7r2wTdlHYwRGdGICXgzG5ujVEeIIO7APfxrZQvqD0uOsq7sIMo+Mys8hy0bcslMqBgUtcmSnziwG9Z9Eva8Ujb2S1CYThqSwMAAQAB";

        private const string ProductName = "zalnomex.DbTransfer";

        private const string ProductVersion = "2014";

        /// <summary>
        /// Set only by TryActivateLicense, after a stored record passes IsLicenseValid, so it stays
        /// null until then.
        /// </summary>
        private static string licenseText;

        /// <summary>
        /// Written by InitializeTrial and GetLicenseStatus, and read through RemainingDays.
        /// </summary>
        private static int remainingDays;

        private static readonly Random random = new Random();

        internal static string LicenseText {
            get {
                return licenseText;
            }
        }

        public static int RemainingDays {
            get {
                return remainingDays;
            }
        }

        /// <summary>
        /// Creates a record, sets its licence code, copies its remaining period into remainingDays,
        /// then saves it. Any exception is swallowed, so a failure before the assignment leaves
        /// remainingDays at its previous value.
        /// </summary>
        internal static void InitializeTrial() {
            try {
                var record = new ActivationRecord((StateKind)BlobReader.ReadInt32(572), StringResources.ReadString(4033));
                record.LicenseCode = StringResources.ReadString(4403);
                remainingDays = record.get_RemainingPeriod();
                record.Save();
            }
            catch (Exception) {
            }
        }

        internal static LookupMode GetLicenseStatus() {
            try {
                // Sets remainingDays to a stored default first, so every return path leaves a
                // defined value.
                remainingDays = BlobReader.ReadInt32(576);
                var record = new ActivationRecord((StateKind)BlobReader.ReadInt32(580), StringResources.ReadString(4033));
                if (record.Load()) {
                    // A loaded record with nonzero Details or no remaining period gets the status
                    // from offset 584, and remainingDays keeps its default.
                    if (record.Details != 0 || record.get_RemainingPeriod() == 0) {
                        return (LookupMode)BlobReader.ReadInt32(584);
                    }
                    // Only this path copies the record's remaining period into remainingDays.
                    remainingDays = record.get_RemainingPeriod();
                    return (LookupMode)BlobReader.ReadInt32(588);
                }
                return (LookupMode)BlobReader.ReadInt32(592);
            }
            catch (Exception) {
                remainingDays = BlobReader.ReadInt32(596);
                return (LookupMode)BlobReader.ReadInt32(600);
            }
        }

        /// <summary>
        /// Succeeds only when a stored record loads and its saved licence code passes
        /// IsLicenseValid. That path is also the only place licenseText is filled.
        /// </summary>
        internal static bool TryActivateLicense() {
            try {
                var record = new ActivationRecord((StateKind)BlobReader.ReadInt32(604), StringResources.ReadString(4033));
                if (record.Load()) {
                    if (IsLicenseValid(record.LicenseCode)) {
                        License license = License.ParseLicense(record);
                        licenseText = StaticHolder064.Invoke(license);
                        return BlobReader.ReadInt32(608) != 0;
                    }
                }
                return BlobReader.ReadInt32(612) != 0;
            }
            catch {
                return BlobReader.ReadInt32(616) != 0;
            }
        }

        /// <summary>
        /// The key is saved only if it passes IsLicenseValid, and the result is then whatever Save
        /// returns. An invalid key is never written.
        /// </summary>
        internal static bool ValidateLicense(string key) {
            try {
                var record = new ActivationRecord((StateKind)BlobReader.ReadInt32(620), StringResources.ReadString(4033));
                record.LicenseCode = key;
                if (IsLicenseValid(key)) {
                    return record.Save();
                }
                return BlobReader.ReadInt32(624) != 0;
            }
            catch {
                return BlobReader.ReadInt32(628) != 0;
            }
        }

        /// <summary>
        /// Builds a fresh record for the key and requires all of these: Details equal to zero, two
        /// values taken from the parsed licence matching string resources 5021 and 5050, and the
        /// machine-scope test. Any exception, including one from ParseLicense, gives the value at
        /// offset 640.
        /// </summary>
        internal static bool IsLicenseValid(string key) {
            try {
                var record = new ActivationRecord(StringResources.ReadString(4033));
                record.LicenseCode = key;
                if (record.Details == 0) {
                    License license = License.ParseLicense(record);
                    if (LicenseAccessor.Invoke(license) == StringResources.ReadString(5021)) {
                        if (StaticHolder1163.Invoke(license) == StringResources.ReadString(5050)) {
                            // A record that is not machine-scoped passes here. A machine-scoped
                            // one must have an Identifier equal to DashboardHolder's result.
                            if (!record.IsMachineScope() || record.Identifier == DashboardHolder.Invoke()) {
                                return BlobReader.ReadInt32(632) != 0;
                            }
                        }
                    }
                }
                return BlobReader.ReadInt32(636) != 0;
            }
            catch {
                return BlobReader.ReadInt32(640) != 0;
            }
        }

        internal static bool IsLicenseValid(string key, string edition) {
            // Runs before the try block, passing a random value drawn by IntervalMath between two
            // stored bounds. An exception here is not caught by this method.
            StaticHolder1152.Call(IntervalMath.Invoke(random, BlobReader.ReadInt32(644), BlobReader.ReadInt32(648)));
            try {
                if (!IsLicenseValid(key)) {
                    return BlobReader.ReadInt32(652) != 0;
                }
                // Parses the key a second time, because the one-argument check does not return the
                // License it built.
                var record = new ActivationRecord(StringResources.ReadString(4033));
                record.LicenseCode = key;
                License license = License.ParseLicense(record);
                // The final decision is StaticHolder85's comparison of the licence-derived string
                // with the edition passed in.
                if (StaticHolder85.Call(StaticHolder064.Invoke(license), edition)) {
                    return BlobReader.ReadInt32(656) != 0;
                }
                return BlobReader.ReadInt32(660) != 0;
            }
            catch {
                return BlobReader.ReadInt32(664) != 0;
            }
        }

    }

    internal sealed class License {

        private string licenseIssuer;

        private string productName;

        private string productVersion;

        private string productEdition;

        public License() {
        }

        public string LicenseIssuer {
            get {
                return licenseIssuer;
            }
            set {
                licenseIssuer = value;
            }
        }

        public string ProductName {
            get {
                return productName;
            }
            set {
                productName = value;
            }
        }

        public string ProductVersion {
            get {
                return productVersion;
            }
            set {
                productVersion = value;
            }
        }

        public string ProductEdition {
            get {
                return productEdition;
            }
            set {
                productEdition = value;
            }
        }

        /// <summary>
        /// Throws if record.Validate fails, so callers get a License only from a validated record.
        /// </summary>
        internal static License ParseLicense(ActivationRecord record) {
            var license = new License();
            if (!record.Validate()) {
                throw new Exception(StringResources.ReadString(5059));
            }
            // Hashtable returns null for a missing key, so an absent property leaves that field
            // null. A non-string value makes the cast throw.
            Hashtable properties = record.ReadProperties(StringResources.ReadString(5110));
            license.LicenseIssuer = (string)properties[StringResources.ReadString(5113)];
            license.ProductName = (string)properties[StringResources.ReadString(5140)];
            license.ProductVersion = (string)properties[StringResources.ReadString(5163)];
            license.ProductEdition = (string)properties[StringResources.ReadString(5192)];
            return license;
        }

    }

    /// <summary>
    /// Keeps the array reference it is given. Later changes through that reference show up in
    /// Bytes.
    /// </summary>
    internal sealed class KeyBlob {

        internal byte[] Bytes;

        internal KeyBlob(byte[] bytes) {
            Bytes = bytes;
        }

    }

}
