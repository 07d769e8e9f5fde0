/*
 * Exposes an ActivationRecord's usage limits and feature switches as accessors over the packed
 * AccessFlags field and a lazily created TrialState. Each limit setter stores a short and then
 * sets or clears that limit's flag bits, depending on whether the value equals a stored comparison
 * value. Feature setters set or clear their bits directly. The "Used" accessors go through
 * TrialState only while a flag test passes, and the "Remaining" getters subtract used from limit
 * and clamp at a floor. All masks, comparison values and floors come from BlobReader.ReadInt32 at
 * fixed offsets, and every accessor except get_UsageRecord logs any exception through
 * ExceptionLogger and rethrows it.
 */
namespace App {
    using System;
    using System.Runtime.CompilerServices;

    internal sealed partial class ActivationRecord {
        /// <summary>
        /// Trial days left: TrialDayLimit minus TrialState.TrialLimitRemaining. The subtraction
        /// happens in int and is then cast to short, so a result outside the short range wraps
        /// instead of saturating. For example, a limit of 30 with 12 recorded gives 18, which is
        /// returned unless the floor check below replaces it.
        /// </summary>
        [SpecialName]
        public short get_RemainingPeriod() {
            // Declared outside the try so the catch can log it; if get_TrialDayLimit or
            // get_UsageRecord throws, the logged value is still 0.
            short remaining = 0;
            try {
                remaining = ((short)(get_TrialDayLimit() - get_UsageRecord().TrialLimitRemaining));
                // Any result below the value stored at offset 8836 is replaced by the value at
                // 8840, so callers never see less than what that pair allows.
                if ((remaining < BlobReader.ReadInt32(((int)8836)))) {
                    remaining = ((short)(BlobReader.ReadInt32(((int)8840))));
                }
                return remaining;
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(remaining))});
                // A bare throw rethrows the same exception with its stack trace intact, so logging
                // here never hides the failure from the caller.
                throw;
            }
        }
        
        /// <summary>
        /// Masks Flags with the value at offset 8844 and compares the result with the value at
        /// 8848, giving 1 or 0. That 1 or 0 is then compared with the value at 8852, so that third
        /// value decides whether a match means true or false.
        /// </summary>
        [SpecialName]
        public bool get_HasTrialDayLimit() {
            try {
                // TryActivate2 runs before Flags is read, so any state it sets is in place for the
                // bit test.
                bool activated = TryActivate2();
                return ((((((int)(uint)Flags) & BlobReader.ReadInt32(((int)8844))) 
                                == BlobReader.ReadInt32(((int)8848))) ? 1 : 0) 
                                == BlobReader.ReadInt32(((int)8852)));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Returns TrialDays as stored after TryActivate2 has run, with no range or sign check.
        /// </summary>
        [SpecialName]
        public short get_TrialDayLimit() {
            try {
                bool activated = TryActivate2();
                return TrialDays;
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Refuses to run before the record is Initialized by throwing an exception built from a
        /// string resource; in that case neither TrialDays nor Flags changes.
        /// </summary>
        [SpecialName]
        public void set_TrialDayLimit(short value) {
            try {
                if ((Initialized == false)) {
                    throw StaticHolder94.CreateException(StringResources.ReadString(((int)17928)));
                }
                // The value is stored before the flag update, so TrialDays holds it even when it
                // equals the comparison value and the bits get cleared.
                TrialDays = value;
                // If the new limit equals the value at offset 8856, Flags is ANDed with the mask
                // at 8860 to clear bits. Any other value ORs in the bits at 8864, so the flag bits
                // follow whether a limit is set.
                if ((TrialDays == BlobReader.ReadInt32(((int)8856)))) {
                    Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) & BlobReader.ReadInt32(((int)8860)))))));
                    return;
                }
                Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) | BlobReader.ReadInt32(((int)8864)))))));
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(value))});
                throw;
            }
        }
        
        /// <summary>
        /// Same three-step bit test as get_HasTrialDayLimit, using the values at offsets 8868, 8872
        /// and 8876.
        /// </summary>
        [SpecialName]
        public bool get_HasGraceDayLimit() {
            try {
                bool activated = TryActivate2();
                return ((((((int)(uint)Flags) 
                                & BlobReader.ReadInt32(((int)8868))) 
                                == BlobReader.ReadInt32(((int)8872))) ? 1 : 0) 
                                == BlobReader.ReadInt32(((int)8876)));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Returns GraceDays after TryActivate2, unchecked.
        /// </summary>
        [SpecialName]
        public short get_GraceDayLimit() {
            try {
                bool activated = TryActivate2();
                return GraceDays;
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Same pattern as set_TrialDayLimit: requires Initialized, stores GraceDays, then clears
        /// the bits with the mask at 8884 when the value equals the one at 8880, or else ORs in
        /// 8888.
        /// </summary>
        [SpecialName]
        public void set_GraceDayLimit(short value) {
            try {
                if ((Initialized == false)) {
                    throw StaticHolder94.CreateException(StringResources.ReadString(((int)17928)));
                }
                GraceDays = value;
                if ((GraceDays == BlobReader.ReadInt32(((int)8880)))) {
                    Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) & BlobReader.ReadInt32(((int)8884)))))));
                    return;
                }
                Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) | BlobReader.ReadInt32(((int)8888)))))));
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(value))});
                throw;
            }
        }
        
        /// <summary>
        /// Reads TrialState.TrialLimit only when Flags masked with the value at 8892 differs from
        /// the value at 8896. Otherwise it returns the constant at 8900, so the usage record is
        /// ignored while that bit pattern holds.
        /// </summary>
        [SpecialName]
        public short get_GraceDaysUsed() {
            try {
                bool activated = TryActivate2();
                if ((((int)(((uint)(Flags)) 
                                & BlobReader.ReadInt32(((int)8892)))) 
                                != BlobReader.ReadInt32(((int)8896)))) {
                    // The first call on this record creates the TrialState through
                    // get_UsageRecord.
                    return ((short)(get_UsageRecord().TrialLimit));
                }
                return ((short)(BlobReader.ReadInt32(((int)8900))));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Writes TrialState.TrialLimit only under the same flag test as the getter; otherwise the
        /// value is dropped without an error. Unlike the limit setters, it has no Initialized
        /// check.
        /// </summary>
        [SpecialName]
        public void set_GraceDaysUsed(short value) {
            try {
                bool activated = TryActivate2();
                if ((((int)(((uint)(Flags)) 
                                & BlobReader.ReadInt32(((int)8904)))) 
                                != BlobReader.ReadInt32(((int)8908)))) {
                    get_UsageRecord().TrialLimit = value;
                }
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(value))});
                throw;
            }
        }
        
        /// <summary>
        /// GraceDayLimit minus GraceDaysUsed, computed in int and truncated to short. For example,
        /// a limit of 7 with 3 used gives 4, unless 4 is below the floor at offset 8912, in which
        /// case the value at 8916 is returned.
        /// </summary>
        [SpecialName]
        public short get_RemainingGraceDays() {
            // Kept outside the try so the catch can log whatever was computed before the failure.
            short remaining = 0;
            try {
                remaining = ((short)(get_GraceDayLimit() - get_GraceDaysUsed()));
                if ((remaining < BlobReader.ReadInt32(((int)8912)))) {
                    remaining = ((short)(BlobReader.ReadInt32(((int)8916))));
                }
                return remaining;
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(remaining))});
                throw;
            }
        }
        
        /// <summary>
        /// Bit test for the depth limit, using the values at 8920, 8924 and 8928 in the same way as
        /// the other Has getters.
        /// </summary>
        [SpecialName]
        public bool get_HasDepthLimit() {
            try {
                bool activated = TryActivate2();
                return ((((((int)(uint)Flags) & BlobReader.ReadInt32(((int)8920))) 
                                == BlobReader.ReadInt32(((int)8924))) ? 1 : 0) 
                                == BlobReader.ReadInt32(((int)8928)));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Returns the MinDepth field as the depth limit, after TryActivate2.
        /// </summary>
        [SpecialName]
        public short get_DepthLimit() {
            try {
                bool activated = TryActivate2();
                return MinDepth;
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Requires Initialized, stores MinDepth, then clears the bits with the mask at 8936 when
        /// the value equals the one at 8932, or else ORs in 8940.
        /// </summary>
        [SpecialName]
        public void set_DepthLimit(short value) {
            try {
                if ((Initialized == false)) {
                    throw StaticHolder94.CreateException(StringResources.ReadString(((int)17928)));
                }
                MinDepth = value;
                if ((MinDepth == BlobReader.ReadInt32(((int)8932)))) {
                    Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) & BlobReader.ReadInt32(((int)8936)))))));
                    return;
                }
                Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) | BlobReader.ReadInt32(((int)8940)))))));
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(value))});
                throw;
            }
        }
        
        /// <summary>
        /// Returns TrialState.PerpetualLimit when Flags masked with 8944 differs from 8948;
        /// otherwise it returns the constant at 8952.
        /// </summary>
        [SpecialName]
        public short get_DepthUsed() {
            try {
                bool activated = TryActivate2();
                if ((((int)(((uint)(Flags)) 
                                & BlobReader.ReadInt32(((int)8944)))) 
                                != BlobReader.ReadInt32(((int)8948)))) {
                    return ((short)(get_UsageRecord().PerpetualLimit));
                }
                return ((short)(BlobReader.ReadInt32(((int)8952))));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Writes TrialState.PerpetualLimit only under the 8956/8960 flag test; otherwise the value
        /// is dropped silently. There is no Initialized check.
        /// </summary>
        [SpecialName]
        public void set_DepthUsed(short value) {
            try {
                bool activated = TryActivate2();
                if ((((int)(((uint)(Flags)) 
                                & BlobReader.ReadInt32(((int)8956)))) 
                                != BlobReader.ReadInt32(((int)8960)))) {
                    get_UsageRecord().PerpetualLimit = value;
                }
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(value))});
                throw;
            }
        }
        
        /// <summary>
        /// DepthLimit minus DepthUsed, truncated to short and raised to the value at 8968 whenever
        /// it falls below the floor at 8964.
        /// </summary>
        [SpecialName]
        public short get_RemainingDepth() {
            short remaining = 0;
            try {
                remaining = ((short)(get_DepthLimit() - get_DepthUsed()));
                if ((remaining < BlobReader.ReadInt32(((int)8964)))) {
                    remaining = ((short)(BlobReader.ReadInt32(((int)8968))));
                }
                return remaining;
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(remaining))});
                throw;
            }
        }
        
        /// <summary>
        /// Bit test for the version limit, using the values at 8972, 8976 and 8980.
        /// </summary>
        [SpecialName]
        public bool get_HasVersionLimit() {
            try {
                bool activated = TryActivate2();
                return ((((((int)(uint)Flags) & BlobReader.ReadInt32(((int)8972))) 
                                == BlobReader.ReadInt32(((int)8976))) ? 1 : 0) 
                                == BlobReader.ReadInt32(((int)8980)));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Returns the MaxVersion field as the version limit, after TryActivate2.
        /// </summary>
        [SpecialName]
        public short get_VersionLimit() {
            try {
                bool activated = TryActivate2();
                return MaxVersion;
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Requires Initialized, stores MaxVersion, then clears the bits with the mask at 8988 when
        /// the value equals the one at 8984, or else ORs in 8992.
        /// </summary>
        [SpecialName]
        public void set_VersionLimit(short value) {
            try {
                if ((Initialized == false)) {
                    throw StaticHolder94.CreateException(StringResources.ReadString(((int)17928)));
                }
                MaxVersion = value;
                if ((MaxVersion == BlobReader.ReadInt32(((int)8984)))) {
                    Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) & BlobReader.ReadInt32(((int)8988)))))));
                    return;
                }
                Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) | BlobReader.ReadInt32(((int)8992)))))));
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(value))});
                throw;
            }
        }
        
        /// <summary>
        /// Returns TrialState.OfflineLimit when Flags masked with 8996 differs from 9000; otherwise
        /// it returns the constant at 9004.
        /// </summary>
        [SpecialName]
        public short get_VersionsUsed() {
            try {
                bool activated = TryActivate2();
                if ((((int)(((uint)(Flags)) 
                                & BlobReader.ReadInt32(((int)8996)))) 
                                != BlobReader.ReadInt32(((int)9000)))) {
                    return ((short)(get_UsageRecord().OfflineLimit));
                }
                return ((short)(BlobReader.ReadInt32(((int)9004))));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Writes TrialState.OfflineLimit only under the 9008/9012 flag test, with no Initialized
        /// check; otherwise the write is dropped.
        /// </summary>
        [SpecialName]
        public void set_VersionsUsed(short value) {
            try {
                bool activated = TryActivate2();
                if ((((int)(((uint)(Flags)) 
                                & BlobReader.ReadInt32(((int)9008)))) 
                                != BlobReader.ReadInt32(((int)9012)))) {
                    get_UsageRecord().OfflineLimit = value;
                }
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(value))});
                throw;
            }
        }
        
        /// <summary>
        /// VersionLimit minus VersionsUsed, truncated to short and replaced by the value at 9020
        /// when it falls below the floor at 9016. For example, 10 allowed and 4 used gives 6.
        /// </summary>
        [SpecialName]
        public short get_RemainingVersions() {
            short remaining = 0;
            try {
                remaining = ((short)(get_VersionLimit() - get_VersionsUsed()));
                if ((remaining < BlobReader.ReadInt32(((int)9016)))) {
                    remaining = ((short)(BlobReader.ReadInt32(((int)9020))));
                }
                return remaining;
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(remaining))});
                throw;
            }
        }
        
        /// <summary>
        /// Uses the same three-value bit test as the Has getters, with offsets 9024, 9028 and 9032.
        /// This file has no setter for it, so its bits change only through other writes to Flags.
        /// </summary>
        [SpecialName]
        public bool get_IsUnlimited() {
            try {
                bool activated = TryActivate2();
                return ((((((int)(uint)Flags) & BlobReader.ReadInt32(((int)9024))) 
                                == BlobReader.ReadInt32(((int)9028))) ? 1 : 0) 
                                == BlobReader.ReadInt32(((int)9032)));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Reports feature 1 from the bit test at offsets 9036, 9040 and 9044, after TryActivate2.
        /// </summary>
        [SpecialName]
        public bool get_IsFeature1Enabled() {
            try {
                bool activated = TryActivate2();
                return ((((((int)(uint)Flags) & BlobReader.ReadInt32(((int)9036))) 
                                == BlobReader.ReadInt32(((int)9040))) ? 1 : 0) 
                                == BlobReader.ReadInt32(((int)9044)));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Requires Initialized. True ORs in the bits at 9048, and false ANDs Flags with the mask
        /// at 9052.
        /// </summary>
        [SpecialName]
        public void set_IsFeature1Enabled(bool value) {
            try {
                if ((Initialized == false)) {
                    throw StaticHolder94.CreateException(StringResources.ReadString(((int)17928)));
                }
                if ((value == true)) {
                    Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) | BlobReader.ReadInt32(((int)9048)))))));
                    return;
                }
                Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) & BlobReader.ReadInt32(((int)9052)))))));
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(value))});
                throw;
            }
        }
        
        /// <summary>
        /// Reports feature 2 from the bit test at offsets 9056, 9060 and 9064.
        /// </summary>
        [SpecialName]
        public bool get_IsFeature2Enabled() {
            try {
                bool activated = TryActivate2();
                return ((((((int)(uint)Flags) & BlobReader.ReadInt32(((int)9056))) 
                                == BlobReader.ReadInt32(((int)9060))) ? 1 : 0) 
                                == BlobReader.ReadInt32(((int)9064)));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Requires Initialized. True ORs in 9068, and false ANDs with 9072; the other bits of
        /// Flags are kept only as far as those masks allow.
        /// </summary>
        [SpecialName]
        public void set_IsFeature2Enabled(bool value) {
            try {
                if ((Initialized == false)) {
                    throw StaticHolder94.CreateException(StringResources.ReadString(((int)17928)));
                }
                if ((value == true)) {
                    Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) | BlobReader.ReadInt32(((int)9068)))))));
                    return;
                }
                Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) & BlobReader.ReadInt32(((int)9072)))))));
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(value))});
                throw;
            }
        }
        
        /// <summary>
        /// Reports feature 3 from the bit test at offsets 9076, 9080 and 9084.
        /// </summary>
        [SpecialName]
        public bool get_IsFeature3Enabled() {
            try {
                bool activated = TryActivate2();
                return ((((((int)(uint)Flags) & BlobReader.ReadInt32(((int)9076))) 
                                == BlobReader.ReadInt32(((int)9080))) ? 1 : 0) 
                                == BlobReader.ReadInt32(((int)9084)));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Requires Initialized. True ORs in 9088, and false ANDs with 9092.
        /// </summary>
        [SpecialName]
        public void set_IsFeature3Enabled(bool value) {
            try {
                if ((Initialized == false)) {
                    throw StaticHolder94.CreateException(StringResources.ReadString(((int)17928)));
                }
                if ((value == true)) {
                    Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) | BlobReader.ReadInt32(((int)9088)))))));
                    return;
                }
                Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) & BlobReader.ReadInt32(((int)9092)))))));
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(value))});
                throw;
            }
        }
        
        /// <summary>
        /// Reports feature 4 from the bit test at offsets 9096, 9100 and 9104.
        /// </summary>
        [SpecialName]
        public bool get_IsFeature4Enabled() {
            try {
                bool activated = TryActivate2();
                return ((((((int)(uint)Flags) & BlobReader.ReadInt32(((int)9096))) 
                                == BlobReader.ReadInt32(((int)9100))) ? 1 : 0) 
                                == BlobReader.ReadInt32(((int)9104)));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// Requires Initialized. True ORs in 9108, and false ANDs with 9112.
        /// </summary>
        [SpecialName]
        public void set_IsFeature4Enabled(bool value) {
            try {
                if ((Initialized == false)) {
                    throw StaticHolder94.CreateException(StringResources.ReadString(((int)17928)));
                }
                if ((value == true)) {
                    Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) | BlobReader.ReadInt32(((int)9108)))))));
                    return;
                }
                Flags = ((AccessFlags)(((uint)((int)(((uint)(Flags)) & BlobReader.ReadInt32(((int)9112)))))));
            } catch (System.Exception ex) {
                ExceptionLogger.LogWithArgs(((System.Exception)(ex)), ((object)(this)), new object[] {
                            ((object)(value))});
                throw;
            }
        }
        
        /// <summary>
        /// Reports feature 5 from the bit test at offsets 9116, 9120 and 9124; this file has no
        /// matching setter.
        /// </summary>
        [SpecialName]
        public bool get_IsFeature5Enabled() {
            try {
                bool activated = TryActivate2();
                return ((((((int)(uint)Flags) & BlobReader.ReadInt32(((int)9116))) 
                                == BlobReader.ReadInt32(((int)9120))) ? 1 : 0) 
                                == BlobReader.ReadInt32(((int)9124)));
            } catch (System.Exception ex) {
                ExceptionLogger.Log(((System.Exception)(ex)), ((object)(this)));
                throw;
            }
        }
        
        /// <summary>
        /// The usage kept for this record (days, grace days, depth and versions used), created on
        /// first use. The LicenseCode setter and Refresh2 drop it, so it is read again.
        /// </summary>
        [SpecialName]
        public TrialState get_UsageRecord() {
            // Created on first access; later calls return the same instance until the cache field
            // is reset to null.
            if ((cache == null)) {
                // The record passes itself in, so the new TrialState is tied to this
                // ActivationRecord.
                cache = new TrialState(this);
            }
            return cache;
        }
    }
}
