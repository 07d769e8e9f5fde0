/*
 * Holds one license's activation state for COM clients: the code, where it is stored, per-resource
 * limits with matching bits in Flags, and a cached validation result. All constructors chain to
 * the parameterless one, which fills defaults from BlobReader and then calls Reset; the
 * code-taking constructor then goes through the LicenseCode setter. That setter validates the
 * code, stores it in Endpoint, clears cached state and revalidates at once, calling Reset on
 * failure. Limit getters call TryActivate2 first, whose outcome stays cached in LicenseInfo until
 * the setter or Refresh2 replace it. Most members log any exception through ExceptionLogger and
 * rethrow it.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
namespace App
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("D5C6A29A-0399-46ad-880C-33F3A8A5B19F")]
    internal sealed partial class ActivationRecord {
        /// <summary>
        /// Chaining to this() applies all defaults and Reset before the storage key is set.
        /// </summary>
        public ActivationRecord(string e): this() {
            StorageKey=e;
        }
    
        /// <summary>
        /// The chained constructor sets StorageKey first, so the LicenseCode setter runs with the
        /// key in place; a rejected code throws out of the constructor, and a code that fails
        /// validation leaves Reset defaults.
        /// </summary>
        public ActivationRecord(string e, string j): this(j) {
            LicenseCode=e;
        }
    
        /// <summary>
        /// Passes string.Empty as the location, so whichever location field Kind selects is set to
        /// empty.
        /// </summary>
        public ActivationRecord(StateKind e, string j): this(e, string.Empty, j) {
        }
    
        /// <summary>
        /// Here j is the location and k the storage key. If Kind matches none of the three values
        /// read below, j is not stored anywhere.
        /// </summary>
        public ActivationRecord(StateKind e, string j, string k): this() {
            Kind=e;
            if((int)e==BlobReader.ReadInt32(13204)) {
                RegistryLocation=j;
            }
            if((int)e==BlobReader.ReadInt32(13208)) {
                FileLocation=j;
            }
            if((int)e==BlobReader.ReadInt32(13212)) {
                CustomLocation=j;
            }
            StorageKey=k;
        }
    
        /// <summary>
        /// Source and Features are set here and again inside Reset, so when Reset runs its values
        /// win. Initialized is read before Reset is called, and Reset returns at once when it is
        /// true.
        /// </summary>
        public ActivationRecord() {
            SignatureBytes=null;
            Source=(ItemKind)BlobReader.ReadInt32(13216);
            Features=(StatusCode)BlobReader.ReadInt32(13220);
            Initialized=BlobReader.ReadInt32(13224)!=0;
            enabled=BlobReader.ReadInt32(13228)!=0;
            ErrorTable=new Hashtable();
            isActivated=BlobReader.ReadInt32(13232)!=0;
            Host=(LicenseHost)BlobReader.ReadInt32(13236);
            Kind=(StateKind)BlobReader.ReadInt32(13240);
            Company=string.Empty;
            Contact=string.Empty;
            Address=string.Empty;
            Notes=string.Empty;
            protectionLevel=(ViewKind)BlobReader.ReadInt32(13244);
            Identifier=string.Empty;
            AttemptCount=BlobReader.ReadInt32(13248);
            Details=(ActivationError)BlobReader.ReadInt32(13252);
            LicenseInfo=(StepKind)BlobReader.ReadInt32(13256);
            Reset();
            // Set after Reset because Reset does not touch BaseUrl.
            BaseUrl=string.Empty;
        }
    
        /// <summary>
        /// Restores limits, dates, keys and flags to defaults read from BlobReader. It leaves
        /// Endpoint, StorageKey, Nonce and LicenseInfo alone, so a cached validation outcome
        /// survives a Reset.
        /// </summary>
        internal void Reset() {
            try {
                // Once Initialized is true, Reset changes nothing.
                if(Initialized) {
                    return;
                }
                Header=(Options)BlobReader.ReadInt32(8644);
                Payload=null;
                // IssuedOn at MinValue and ExpiresOn at MaxValue give an open-ended validity range
                // until real values are loaded.
                IssuedOn=DateTime.MinValue;
                ExpiresOn=DateTime.MaxValue;
                lastCheck=DateTime.MaxValue;
                PublicKey=null;
                Checksum=string.Empty;
                TrialDays=(short)BlobReader.ReadInt32(8648);
                GraceDays=(short)BlobReader.ReadInt32(8652);
                MinDepth=(short)BlobReader.ReadInt32(8656);
                MaxVersion=(short)BlobReader.ReadInt32(8660);
                SampleSize=(short)BlobReader.ReadInt32(8664);
                LevelCount=(short)BlobReader.ReadInt32(8668);
                MaxItems=(short)BlobReader.ReadInt32(8672);
                DayCount=(short)BlobReader.ReadInt32(8676);
                Flags=(AccessFlags)BlobReader.ReadInt32(8680);
                Source=(ItemKind)BlobReader.ReadInt32(8684);
                Features=(StatusCode)BlobReader.ReadInt32(8688);
                SignatureBytes=null;
                Alias=null;
                Duration=default(TimeSpan);
                AttemptCount=BlobReader.ReadInt32(8692);
                AssemblyIdentity=null;
            }
            catch(Exception e) {
                ExceptionLogger.Log(e, this);
                throw;
            }
        }
    
        /// <summary>
        /// Returns Endpoint with no validation; the setter below is where checks happen.
        /// </summary>
        public string LicenseCode {
            get {
                try {
                    return Endpoint;
                }
                catch(Exception e) {
                    ExceptionLogger.Log(e, this);
                    throw;
                }
            }
    
            set {
                try {
                    // The check runs before any field changes, so a rejected value leaves the
                    // record exactly as it was.
                    if(CheckKeyPath(value)) {
                        throw StaticHolder1062.CreateException(StringResources.ReadString(17740));
                    }
                    Endpoint=value;
                    // Clears everything derived from the previous code, including the cached trial
                    // state and the usage counter, so nothing from it leaks into the new one.
                    Nonce=null;
                    Details=(ActivationError)BlobReader.ReadInt32(8696);
                    LicenseInfo=(StepKind)BlobReader.ReadInt32(8700);
                    cache=null;
                    consumer=null;
                    ReleaseWorker(true);
                    // Validates the new code at once; on failure, Reset returns the limit fields
                    // to defaults unless Initialized is set.
                    if(!TryActivate2()) {
                        Reset();
                    }
                }
                catch(Exception e) {
                    // Includes the rejected value in the log entry.
                    ExceptionLogger.LogWithArgs(e, this, value);
                    throw;
                }
            }
        }
    
        /// <summary>
        /// This clears the same cached state as the LicenseCode setter but keeps the code and does
        /// not validate. The next TryActivate2 re-runs VerifyChecksum only if the value read here is
        /// zero.
        /// </summary>
        public void Refresh2() {
            try {
                ReleaseWorker(true);
                Nonce=null;
                Details=(ActivationError)BlobReader.ReadInt32(8704);
                LicenseInfo=(StepKind)BlobReader.ReadInt32(8708);
                cache=null;
                consumer=null;
            }
            catch(Exception e) {
                ExceptionLogger.Log(e, this);
                throw;
            }
        }
    
        /// <summary>
        /// Plain access to BaseUrl; changing it neither validates nor clears the cached validation
        /// result.
        /// </summary>
        public string ServiceUrl {
            get {
                try {
                    return BaseUrl;
                }
                catch(Exception e) {
                    ExceptionLogger.Log(e, this);
                    throw;
                }
            }
    
            set {
                try {
                    BaseUrl=value;
                }
                catch(Exception e) {
                    ExceptionLogger.LogWithArgs(e, this, value);
                    throw;
                }
            }
        }
    
        /// <summary>
        /// Exceptions from VerifyChecksum do not surface here, because TryActivate2 catches them
        /// and records them in ErrorTable.
        /// </summary>
        public bool Validate() {
            try {
                return TryActivate2();
            }
            catch(Exception e) {
                ExceptionLogger.Log(e, this);
                throw;
            }
        }
    
        /// <summary>
        /// The outcome is cached in LicenseInfo. VerifyChecksum runs only while LicenseInfo is zero,
        /// and later calls just compare the cached value.
        /// </summary>
        internal bool TryActivate2() {
            // Declared outside the try so the outer catch can log the verification error alongside
            // its own.
            Exception error=null;
            try {
                if(LicenseInfo==0) {
                    try {
                        // VerifyChecksum runs on Endpoint and its result picks one of two cached
                        // values. Until LicenseInfo is reset, later calls skip this step.
                        LicenseInfo=(StepKind)(VerifyChecksum(Endpoint)?BlobReader.ReadInt32(8716):BlobReader.ReadInt32(8712));
                    }
                    catch(Exception ex) {
                        // A throwing check caches a third value, and the exception is stored in
                        // ErrorTable under a fixed key.
                        error=ex;
                        LicenseInfo=(StepKind)BlobReader.ReadInt32(8720);
                        ErrorTable.Add((ActivationError)BlobReader.ReadInt32(8724), error);
                    }
                }
                // True only when the cached value equals the one read here; any other cached
                // outcome, including the error case, gives false.
                return LicenseInfo==(StepKind)BlobReader.ReadInt32(8728);
            }
            catch(Exception e) {
                ExceptionLogger.LogWithArgs(e, this, error);
                throw;
            }
        }
    
        /// <summary>
        /// Runs TryActivate2 first so a validation attempt has happened before the limit is read;
        /// the value returned is DayCount whatever the outcome.
        /// </summary>
        public short DayLimit {
            get {
                try {
                    bool q=TryActivate2();
                    return DayCount;
                }
                catch(Exception e) {
                    ExceptionLogger.Log(e, this);
                    throw;
                }
            }
    
            set {
                try {
                    // All limit setters need Initialized to be true and throw otherwise, before
                    // anything changes.
                    if(!Initialized) {
                        throw StaticHolder94.CreateException(StringResources.ReadString(17928));
                    }
                    DayCount=value;
                    // Unlike the other limit setters, which use >=, this one tests for equality
                    // with a single value. Matching clears the bits in one mask from Flags;
                    // otherwise the bits of another mask are set.
                    if(DayCount==BlobReader.ReadInt32(8732)) {
                        Flags=(AccessFlags)((int)Flags&BlobReader.ReadInt32(8736));
                    }
                    else {
                        Flags=(AccessFlags)((int)Flags|BlobReader.ReadInt32(8740));
                    }
                }
                catch(Exception e) {
                    ExceptionLogger.LogWithArgs(e, this, value);
                    throw;
                }
            }
        }
    
        public bool HasDayLimit {
            get {
                try {
                    bool q=TryActivate2();
                    // Masks Flags, compares the result with a fixed value to get 1 or 0, then
                    // compares that number with a third value, so the answer depends only on the
                    // bits the day-limit setter changes.
                    return ((((int)Flags&BlobReader.ReadInt32(8744))==BlobReader.ReadInt32(8748))?1:0)==BlobReader.ReadInt32(8752);
                }
                catch(Exception e) {
                    ExceptionLogger.Log(e, this);
                    throw;
                }
            }
        }
    
        public short SampleLimit {
            get {
                try {
                    bool q=TryActivate2();
                    return SampleSize;
                }
                catch(Exception e) {
                    ExceptionLogger.Log(e, this);
                    throw;
                }
            }
    
            set {
                try {
                    if(!Initialized) {
                        throw StaticHolder94.CreateException(StringResources.ReadString(17928));
                    }
                    SampleSize=value;
                    // Values at or above the threshold clear bits in Flags and smaller ones set
                    // bits, so Flags tracks the last value given to this setter.
                    if(SampleSize>=BlobReader.ReadInt32(8756)) {
                        Flags=(AccessFlags)((int)Flags&BlobReader.ReadInt32(8760));
                    }
                    else {
                        Flags=(AccessFlags)((int)Flags|BlobReader.ReadInt32(8764));
                    }
                }
                catch(Exception e) {
                    ExceptionLogger.LogWithArgs(e, this, value);
                    throw;
                }
            }
        }
    
        public bool HasSampleLimit {
            get {
                try {
                    bool q=TryActivate2();
                    // Same masked-flag test as HasDayLimit, with the masks and values used by the
                    // SampleLimit setter.
                    return ((((int)Flags&BlobReader.ReadInt32(8768))==BlobReader.ReadInt32(8772))?1:0)==BlobReader.ReadInt32(8776);
                }
                catch(Exception e) {
                    ExceptionLogger.Log(e, this);
                    throw;
                }
            }
        }
    
        public short LevelLimit {
            get {
                try {
                    bool q=TryActivate2();
                    return LevelCount;
                }
                catch(Exception e) {
                    ExceptionLogger.Log(e, this);
                    throw;
                }
            }
    
            set {
                try {
                    if(!Initialized) {
                        throw StaticHolder94.CreateException(StringResources.ReadString(17928));
                    }
                    LevelCount=value;
                    // Same threshold rule as SampleLimit, with its own threshold and masks.
                    if(LevelCount>=BlobReader.ReadInt32(8780)) {
                        Flags=(AccessFlags)((int)Flags&BlobReader.ReadInt32(8784));
                    }
                    else {
                        Flags=(AccessFlags)((int)Flags|BlobReader.ReadInt32(8788));
                    }
                }
                catch(Exception e) {
                    ExceptionLogger.LogWithArgs(e, this, value);
                    throw;
                }
            }
        }
    
        public bool HasLevelLimit {
            get {
                try {
                    bool q=TryActivate2();
                    return ((((int)Flags&BlobReader.ReadInt32(8792))==BlobReader.ReadInt32(8796))?1:0)==BlobReader.ReadInt32(8800);
                }
                catch(Exception e) {
                    ExceptionLogger.Log(e, this);
                    throw;
                }
            }
        }
    
        public short ItemLimit {
            get {
                try {
                    bool q=TryActivate2();
                    return MaxItems;
                }
                catch(Exception e) {
                    ExceptionLogger.Log(e, this);
                    throw;
                }
            }
    
            set {
                try {
                    if(!Initialized) {
                        throw StaticHolder94.CreateException(StringResources.ReadString(17928));
                    }
                    MaxItems=value;
                    // Same threshold rule as SampleLimit, with its own threshold and masks.
                    if(MaxItems>=BlobReader.ReadInt32(8804)) {
                        Flags=(AccessFlags)((int)Flags&BlobReader.ReadInt32(8808));
                    }
                    else {
                        Flags=(AccessFlags)((int)Flags|BlobReader.ReadInt32(8812));
                    }
                }
                catch(Exception e) {
                    ExceptionLogger.LogWithArgs(e, this, value);
                    throw;
                }
            }
        }
    
        /// <summary>
        /// Reads the live count from UsageCounter only when the masked Flags differ from the value
        /// read here; otherwise it returns a fixed value.
        /// </summary>
        public short CurrentItems {
            get {
                try {
                    bool q=TryActivate2();
                    if(((int)Flags&BlobReader.ReadInt32(8816))!=BlobReader.ReadInt32(8820)) {
                        return (short)UsageCounter.Count;
                    }
                    return (short)BlobReader.ReadInt32(8824);
                }
                catch(Exception e) {
                    ExceptionLogger.Log(e, this);
                    throw;
                }
            }
    
            set {
                try {
                    bool q=TryActivate2();
                    // Under the same flag condition as the getter; when it does not hold, the
                    // assignment is ignored without error.
                    if(((int)Flags&BlobReader.ReadInt32(8828))!=BlobReader.ReadInt32(8832)) {
                        UsageCounter.Count=value;
                    }
                }
                catch(Exception e) {
                    ExceptionLogger.LogWithArgs(e, this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// The live item counter behind CurrentItems, created on first use; the LicenseCode setter
        /// and Refresh2 drop it.
        /// </summary>
        internal LicenseConsumer UsageCounter {
            // Created on first access, so the first read after the LicenseCode setter or Refresh2
            // starts from a new counter.
            get {
                if(consumer==null) {
                    consumer=new LicenseConsumer();
                }
                return consumer;
            }
        }

        private const string PropertyWriteErrorMessage="Setting a license property is not allowed.";
        internal const int Version=37;
        /// <summary>
        /// Backing store for LicenseCode and the input to VerifyChecksum.
        /// </summary>
        internal string Endpoint;
        /// <summary>
        /// Set by the constructors; the LicenseCode setter does not change it.
        /// </summary>
        internal string StorageKey;
        internal string RegistryLocation;
        internal string FileLocation;
        internal string CustomLocation;
        internal long SerialNumber;
        internal string BaseUrl;
        internal byte[] Entropy;
        internal byte[] SignatureBytes;
        /// <summary>
        /// Bit set changed by the limit setters and tested by the Has…Limit getters and
        /// CurrentItems.
        /// </summary>
        internal AccessFlags Flags;
        internal ItemKind Source;
        internal StatusCode Features;
        /// <summary>
        /// Cached validation outcome; TryActivate2 calls VerifyChecksum only while this is zero.
        /// </summary>
        internal StepKind LicenseInfo;
        /// <summary>
        /// When true, Reset leaves fields alone and the limit setters are allowed; it is set once
        /// in the parameterless constructor.
        /// </summary>
        internal bool Initialized;
        internal short DayCount;
        internal short SampleSize;
        internal short LevelCount;
        internal short MaxItems;
        internal short TrialDays;
        internal short GraceDays;
        internal short MinDepth;
        internal short MaxVersion;
        internal byte[] Payload;
        internal Options Header;
        internal DateTime IssuedOn;
        internal DateTime ExpiresOn;
        internal TimeSpan Duration;
        internal string Checksum;
        internal byte[] PublicKey;
        private bool enabled;
        /// <summary>
        /// Holds exceptions from failed verification, keyed by an ActivationError value.
        /// </summary>
        internal Hashtable ErrorTable;
        private static byte[] sharedKey;
        private EventHandler changedHandler;
        private TimerQueueTimer changeCallback;
        private EventHandler expiredHandler;
        private TimerQueueTimer expiredCallback;
        private LicenseChangeNotifier notifier;
        internal ActivationError Details;
        /// <summary>
        /// Cleared together with consumer whenever the code changes or Refresh2 runs.
        /// </summary>
        private TrialState cache;
        /// <summary>
        /// Backing field for UsageCounter.
        /// </summary>
        private LicenseConsumer consumer;
        private bool isActivated;
        private byte[] primaryKey;
        internal string ProductId;
        internal LicenseHost Host;
        internal AssemblyName AssemblyIdentity;
        internal Assembly OwnerAssembly;
        internal StateKind Kind;
        internal string Company;
        internal string Contact;
        internal string Address;
        internal string Notes;
        private ViewKind protectionLevel;
        internal string Nonce;
        internal string Identifier;
        internal string Alias;
        private ItemChangedHandler2 loader;
        internal int AttemptCount;
        private System.Threading.ManualResetEvent stopEvent;
        private System.Threading.Thread primaryThread;
        private DateTime lastCheck;
        private EventHandler Elapsed;
        private System.Threading.ManualResetEvent cancelEvent;
        private System.Threading.Thread monitorThread;
    }
}
