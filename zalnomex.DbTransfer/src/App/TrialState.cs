/*
 * Keeps two timestamps and three integer limits for a trial-style record, stored through an
 * ActivationRecord as a fixed-layout byte array. Most accessors call EnsureLoaded first, so the
 * stored bytes are read lazily on first use; setters and the maintenance methods (Reset, Refresh,
 * RevokeExtension) change fields and then write everything back through Save. Load either
 * deserializes the stored bytes or, when none exist, saves the in-memory defaults, and may then
 * override the limits when UnlimitedRequestsRemaining holds. Methods and accessors with a try
 * block report failures to ExceptionLogger with their local values and rethrow.
 */
namespace App
{
    using System;

    internal sealed class TrialState
    {
        #region Fields: Static

        /// <summary>
        /// Shared by all instances and filled once by the static constructor; used as the initial
        /// and reset value of lastOfflineTime, and as lastOnlineTime when Load finds
        /// UnlimitedRequestsRemaining true.
        /// </summary>
        static private DateTime baseDate;

        #endregion

        #region Fields

        /// <summary>
        /// Anchor for TrialLimitRemaining: its getter measures from this time to now, and its
        /// setter moves this time.
        /// </summary>
        private DateTime lastOnlineTime;
        private DateTime lastOfflineTime;
        private int trialLimit;
        private int perpetualLimit;
        private int offlineLimit;
        /// <summary>
        /// Source for Load and target for Save; both dereference it without a null check, so it
        /// must be set before any member that loads or saves runs.
        /// </summary>
        internal ActivationRecord Storage;
        private Boolean isLoaded;
        internal Boolean IsExtended;
        internal Boolean IsLocked;
        /// <summary>
        /// Cached state read by UnlimitedRequestsRemaining, which replaces one particular code with
        /// a resolved one the first time it sees it.
        /// </summary>
        internal Int32 StateCode;

        #endregion

        #region Constructors: Instance

        /// <summary>
        /// Sets in-memory defaults only and does not touch storage; because isLoaded comes from a
        /// stored value, whether the first accessor reads storage depends on that value. Storage is
        /// assigned last since none of the earlier steps use it.
        /// </summary>
        public TrialState(ActivationRecord e)
        {
            lastOnlineTime = SingletonHolder048.Invoke();
            lastOfflineTime = baseDate;
            trialLimit = BlobReader.ReadInt32(13636);
            perpetualLimit = BlobReader.ReadInt32(13640);
            offlineLimit = BlobReader.ReadInt32(13644);
            isLoaded = BlobReader.ReadInt32(13648) != 0;
            IsExtended = BlobReader.ReadInt32(13652) != 0;
            IsLocked = BlobReader.ReadInt32(13656) != 0;
            StateCode = BlobReader.ReadInt32(13660);
            Storage = e;
        }

        #endregion

        #region Methods: Static

        /// <summary>
        /// Builds baseDate by reference from three stored integers before any instance can use it.
        /// </summary>
        static TrialState()
        {
            DateFactory.Invoke(ref baseDate, BlobReader.ReadInt32(13664), BlobReader.ReadInt32(13668), BlobReader.ReadInt32(13672));
        }

        #endregion

        #region Methods: Instance

        /// <summary>
        /// Calls Load only while isLoaded is false, then sets isLoaded from a stored value. Load
        /// assigns isLoaded before reading storage and can reach IsClockRolledBack, which calls
        /// this method again; that first assignment decides whether the nested call re-enters Load.
        /// </summary>
        private void EnsureLoaded()
        {
            try
            {
                if (!isLoaded)
                {
                    Load();
                    isLoaded = BlobReader.ReadInt32(13456) != 0;
                }
            }
            catch (Exception e)
            {
                ExceptionLogger.ReportException(e, (Object)this);
                throw;
            }
        }

        internal DateTime LastOnlineTime
        {
            get
            {
                try
                {
                    EnsureLoaded();
                    return lastOnlineTime;
                }
                catch (Exception j)
                {
                    ExceptionLogger.ReportException(j, (Object)this);
                    throw;
                }
            }
        }

        internal DateTime LastOfflineTime
        {
            get
            {
                try
                {
                    EnsureLoaded();
                    return lastOfflineTime;
                }
                catch (Exception j)
                {
                    ExceptionLogger.ReportException(j, (Object)this);
                    throw;
                }
            }
        }

        internal Int32 TrialLimit
        {
            get
            {
                try
                {
                    EnsureLoaded();
                    return trialLimit;
                }
                catch (Exception j)
                {
                    ExceptionLogger.ReportException(j, (Object)this);
                    throw;
                }
            }

            set
            {
                try
                {
                    EnsureLoaded();
                    trialLimit = value;
                    Boolean p = Save();
                }
                catch (Exception k)
                {
                    ExceptionLogger.ReportExceptionWithValue(k, (Object)this, value);
                    throw;
                }
            }
        }

        internal Int32 PerpetualLimit
        {
            get
            {
                try
                {
                    EnsureLoaded();
                    return perpetualLimit;
                }
                catch (Exception j)
                {
                    ExceptionLogger.ReportException(j, (Object)this);
                    throw;
                }
            }

            set
            {
                try
                {
                    EnsureLoaded();
                    perpetualLimit = value;
                    Boolean p = Save();
                }
                catch (Exception k)
                {
                    ExceptionLogger.ReportExceptionWithValue(k, (Object)this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Has no backing field; the result is derived from the distance between now and
        /// lastOnlineTime, and the setter works by moving lastOnlineTime.
        /// </summary>
        internal Int32 TrialLimitRemaining
        {
            get
            {
                TimeSpan e = default(TimeSpan);
                Int32 j = default(Int32);
                DateTime k = default(DateTime);
                try
                {
                    EnsureLoaded();
                    k = SingletonHolder048.Invoke();
                    // Both the current time and lastOnlineTime pass through SingletonHolder031
                    // before DateSubtractor takes their difference, so the span is measured
                    // between the transformed values.
                    DateTime n = SingletonHolder031.Invoke(ref k);
                    // Reads through the property, so this runs EnsureLoaded again; it does nothing
                    // further here because the load above has already happened.
                    k = LastOnlineTime;
                    e = DateSubtractor.Invoke(n, SingletonHolder031.Invoke(ref k));
                    j = BlobReader.ReadInt32(13460);
                    // When the value Sentinel118 yields from the span is below a stored threshold,
                    // a fixed stored result is returned; otherwise the result is that value plus a
                    // stored offset.
                    if (Sentinel118.Invoke(ref e) < BlobReader.ReadInt32(13464))
                    {
                        j = BlobReader.ReadInt32(13468);
                    }
                    else
                        j = Sentinel118.Invoke(ref e) + BlobReader.ReadInt32(13472);

                    return j;
                }
                catch (Exception t)
                {
                    ExceptionLogger.ReportExceptionWithThreeValues(t, (Object)this, e, j, k);
                    throw;
                }
            }

            set
            {
                DateTime j = default(DateTime);
                try
                {
                    EnsureLoaded();
                    TrialState k = this;
                    j = SingletonHolder048.Invoke();
                    // Sets lastOnlineTime to now shifted by the negated value through
                    // SingletonHolder62, so the getter's span is computed from this shifted time,
                    // and persists it at once.
                    k.lastOnlineTime = SingletonHolder62.Invoke(ref j, -value);
                    Boolean n = Save();
                }
                catch (Exception o)
                {
                    ExceptionLogger.ReportExceptionWithTwoValues(o, (Object)this, value, j);
                    throw;
                }
            }
        }

        internal Int32 OfflineLimit
        {
            get
            {
                try
                {
                    EnsureLoaded();
                    return offlineLimit;
                }
                catch (Exception j)
                {
                    ExceptionLogger.ReportException(j, (Object)this);
                    throw;
                }
            }

            set
            {
                try
                {
                    EnsureLoaded();
                    offlineLimit = value;
                    Boolean p = Save();
                }
                catch (Exception k)
                {
                    ExceptionLogger.ReportExceptionWithValue(k, (Object)this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Restores the timestamps and limits to defaults and saves them; it skips EnsureLoaded and
        /// leaves IsExtended, IsLocked and StateCode unchanged.
        /// </summary>
        public void Reset()
        {
            try
            {
                lastOnlineTime = SingletonHolder048.Invoke();
                lastOfflineTime = baseDate;
                trialLimit = BlobReader.ReadInt32(13476);
                perpetualLimit = BlobReader.ReadInt32(13480);
                offlineLimit = BlobReader.ReadInt32(13484);
                Boolean k = Save();
            }
            catch (Exception l)
            {
                ExceptionLogger.ReportException(l, (Object)this);
                throw;
            }
        }

        /// <summary>
        /// Writes only when Serialize returns a non-null array. The returned flag comes from
        /// BlobReader, not from the write.
        /// </summary>
        internal Boolean Save()
        {
            Byte[] e = default(Byte[]);
            try
            {
                e = Serialize();
                if (e != null)
                {
                    Storage.WriteStoredBytes(e);
                }
                return BlobReader.ReadInt32(13488) != 0;
            }
            catch (Exception l)
            {
                ExceptionLogger.ReportExceptionWithValue(l, (Object)this, e);
                throw;
            }
        }

        internal void Load()
        {
            Byte[] e = default(Byte[]);
            try
            {
                isLoaded = BlobReader.ReadInt32(13492) != 0;
                // A null result means nothing is stored yet; the else branch then saves the
                // current fields so a record exists for the next load.
                e = Storage.ReadStoredBytes();
                if (e != null)
                {
                    Deserialize(e);
                }
                else
                {
                    Boolean k = Save();
                }

                // The limit and lastOnlineTime overrides below are applied to memory only; they
                // reach storage only when a later member calls Save.
                if (UnlimitedRequestsRemaining)
                {
                    perpetualLimit = BlobReader.ReadInt32(13496);
                    trialLimit = BlobReader.ReadInt32(13500);
                    offlineLimit = BlobReader.ReadInt32(13504);
                    lastOnlineTime = baseDate;
                }
            }
            catch (Exception m)
            {
                ExceptionLogger.ReportExceptionWithValue(m, (Object)this, e);
                throw;
            }
        }

        /// <summary>
        /// Skips EnsureLoaded, so on an unloaded instance it adjusts the constructor values. Each
        /// flag that is set is reassigned from a stored value and a stored amount is subtracted
        /// from its matching limit; Save runs whether or not either flag was set.
        /// </summary>
        internal void RevokeExtension()
        {
            try
            {
                if (IsExtended)
                {
                    IsExtended = BlobReader.ReadInt32(13508) != 0;
                    trialLimit -= BlobReader.ReadInt32(13512);
                    // Recomputes lastOfflineTime from lastOnlineTime shifted by a stored double,
                    // which changes what Refresh later compares against.
                    lastOfflineTime = SingletonHolder62.Invoke(ref lastOnlineTime, BlobReader.ReadDouble(13516));
                }

                if (IsLocked)
                {
                    IsLocked = BlobReader.ReadInt32(13524) != 0;
                    perpetualLimit -= BlobReader.ReadInt32(13528);
                }
                var m = Save();
            }
            catch (Exception n)
            {
                ExceptionLogger.ReportException(n, (Object)this);
                throw;
            }
        }

        /// <summary>
        /// Does nothing, not even a save, when UnlimitedRequestsRemaining is true.
        /// </summary>
        internal void Refresh()
        {
            DateTime e = default(DateTime);
            try
            {
                if (!UnlimitedRequestsRemaining)
                {
                    e = SingletonHolder048.Invoke();
                    // perpetualLimit is raised by a stored amount only while it is below a stored
                    // threshold, and IsLocked is updated alongside it.
                    if (perpetualLimit < BlobReader.ReadInt32(13532))
                    {
                        perpetualLimit += BlobReader.ReadInt32(13536);
                        IsLocked = BlobReader.ReadInt32(13540) != 0;
                    }

                    // Compares the transformed current time with the transformed lastOfflineTime
                    // through StaticHolder1053; when it holds, trialLimit may be raised, and
                    // lastOfflineTime moves to now so the next call compares against this call's
                    // time.
                    if (StaticHolder1053.Invoke(SingletonHolder031.Invoke(ref e), SingletonHolder031.Invoke(ref lastOfflineTime)))
                    {
                        if (trialLimit < BlobReader.ReadInt32(13544))
                        {
                            IsExtended = BlobReader.ReadInt32(13548) != 0;
                            trialLimit += BlobReader.ReadInt32(13552);
                        }

                        lastOfflineTime = e;
                    }
                    var o = Save();
                }
            }
            catch (Exception p)
            {
                ExceptionLogger.ReportExceptionWithValue(p, (Object)this, e);
                throw;
            }
        }

        /// <summary>
        /// The getter has a side effect: when StateCode equals one stored code it is replaced,
        /// according to IsClockRolledBack, with one of two other stored codes, so the clock check
        /// runs again only if StateCode returns to that code. The result is whether StateCode
        /// equals a further stored code.
        /// </summary>
        internal Boolean UnlimitedRequestsRemaining
        {
            get
            {
                try
                {
                    if (StateCode == BlobReader.ReadInt32(13556))
                    {
                        StateCode = IsClockRolledBack() ? BlobReader.ReadInt32(13564) : BlobReader.ReadInt32(13560);
                    }
                    return StateCode == BlobReader.ReadInt32(13568);
                }
                catch (Exception m)
                {
                    ExceptionLogger.ReportException(m, (Object)this);
                    throw;
                }
            }
        }

        internal Boolean IsClockRolledBack()
        {
            DateTime e = default(DateTime);
            try
            {
                EnsureLoaded();
                // When Storage.IsLimited is false, a fixed stored flag is returned without looking
                // at either timestamp.
                if (!Storage.IsLimited)
                {
                    return BlobReader.ReadInt32(13572) != 0;
                }
                e = SingletonHolder048.Invoke();
                // Sentinel035 compares each stored time with the current time; if it holds for
                // either one, the first flag is returned.
                if (Sentinel035.Invoke(lastOnlineTime, e) || Sentinel035.Invoke(lastOfflineTime, e))
                {
                    return BlobReader.ReadInt32(13576) != 0;
                }
                return BlobReader.ReadInt32(13580) != 0;
            }
            catch (Exception o)
            {
                ExceptionLogger.ReportExceptionWithValue(o, (Object)this, e);
                throw;
            }
        }

        /// <summary>
        /// Buffer size, start offset and each step come from stored integers. Fields are written in
        /// a fixed order, two timestamps and then the three limits, each copied at offset j before
        /// j advances; Deserialize reads the same order with its own stored steps, so the two must
        /// change together.
        /// </summary>
        private Byte[] Serialize()
        {
            Byte[] e = default(Byte[]);
            Int32 j = default(Int32);
            Byte[] k = default(Byte[]);
            try
            {
                e = new Byte[BlobReader.ReadInt32(13584)];
                j = BlobReader.ReadInt32(13588);
                // Each timestamp is turned into a number by Holder054 and then into bytes by
                // CameraHolder before being copied into the buffer.
                k = CameraHolder.Invoke(Holder054.Invoke(ref lastOnlineTime));
                SocketHolder.CopyTo(k, e, j);
                j += BlobReader.ReadInt32(13592);
                k = CameraHolder.Invoke(Holder054.Invoke(ref lastOfflineTime));
                SocketHolder.CopyTo(k, e, j);
                j += BlobReader.ReadInt32(13596);
                k = SingletonHolder1002.Invoke(trialLimit);
                SocketHolder.CopyTo(k, e, j);
                j += BlobReader.ReadInt32(13600);
                k = SingletonHolder1002.Invoke(perpetualLimit);
                SocketHolder.CopyTo(k, e, j);
                j += BlobReader.ReadInt32(13604);
                k = SingletonHolder1002.Invoke(offlineLimit);
                SocketHolder.CopyTo(k, e, j);
                j += BlobReader.ReadInt32(13608);
                return e;
            }
            catch (Exception t)
            {
                ExceptionLogger.ReportExceptionWithThreeValues(t, (Object)this, e, j, k);
                throw;
            }
        }

        /// <summary>
        /// Reverses Serialize: each timestamp is read as an Int64 at offset j and converted back by
        /// Sentinel058, then the three limits are read with ByteArrayUInt32Reader in the same order
        /// Serialize writes them.
        /// </summary>
        private void Deserialize(Byte[] e)
        {
            Int32 j = default(Int32);
            Int64 k = default(Int64);
            try
            {
                j = BlobReader.ReadInt32(13612);
                {
                    k = SingletonHolder024.Invoke(e, j);
                    lastOnlineTime = Sentinel058.Invoke(k);
                }

                j += BlobReader.ReadInt32(13616);
                {
                    k = SingletonHolder024.Invoke(e, j);
                    lastOfflineTime = Sentinel058.Invoke(k);
                }

                j += BlobReader.ReadInt32(13620);
                {
                    trialLimit = ByteArrayUInt32Reader.Invoke(e, j);
                }

                j += BlobReader.ReadInt32(13624);
                perpetualLimit = ByteArrayUInt32Reader.Invoke(e, j);
                j += BlobReader.ReadInt32(13628);
                offlineLimit = ByteArrayUInt32Reader.Invoke(e, j);
                j += BlobReader.ReadInt32(13632);
            }
            catch (Exception x)
            {
                ExceptionLogger.ReportExceptionWithThreeValues(x, (Object)this, e, j, k);
                throw;
            }
        }

        #endregion
    }
}
