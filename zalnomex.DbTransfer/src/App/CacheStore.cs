/*
 * Keeps a list of cache entries, a set of key/value metadata and details of the running session
 * (machine name, user name, screen size, assembly and platform versions, timestamps), and moves
 * all of it to and from an XML stream. The constructor fills the session details from the
 * environment through Initialize. OpenEntry, CreateEntry and FindEntry all go through
 * ResolveEntry, which stamps the store with Touch and then appends to or searches the Entries
 * list. WriteXml and ReadXml use the same attribute names from StringResources, so a name changed
 * in one must change in the other. Every Load method ends in VerifySignature, which reads Source,
 * so Activation has to be set first.
 */
namespace App
{
    #region Usings

    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Xml;

    #endregion // Usings

    /// <summary>
    /// Every member wraps its body in a try/catch that reports the exception and its local values
    /// to ExceptionLogger and then rethrows. The only exceptions are the inner catch blocks, which
    /// swallow the failure and return a fallback value.
    /// </summary>
    internal sealed class CacheStore
    {
        #region Members

        /// <summary>
        /// Holds CacheEntry objects in insertion order. ResolveEntry appends to the end and
        /// searches from the end, WriteXml writes them in list order, and ReadXml appends them in
        /// document order, so a round trip keeps their order.
        /// </summary>
        internal ArrayList Entries;
        /// <summary>
        /// Key/value pairs that WriteXml writes as direct children of the root and ReadXml rebuilds
        /// from them. Properties hands out this same table, so changes made through it show up in
        /// the next write.
        /// </summary>
        internal System.Collections.Hashtable Metadata;
        /// <summary>
        /// Set in Initialize by casting the result of NativeTimerQueue.Query to int. It is written
        /// as an integer attribute, and ReadXml falls back to a blob value when that attribute is
        /// missing.
        /// </summary>
        private int systemValue;
        /// <summary>
        /// Set once by the static constructor. ResolveEntry gives this date as the Expires value to
        /// entries made in its second branch. Its search branch then treats an entry whose Expires
        /// still matches it as not closed.
        /// </summary>
        internal static DateTime BaseDate;
        /// <summary>
        /// Assigned through the Activation setter, which also updates location. LoadFromResources
        /// checks its Entropy, and VerifySignature reads its Identifier and SendRequest.
        /// </summary>
        internal ActivationRecord Source;
        private String machineName = String.Empty;
        private String userName = String.Empty;
        private DateTime created = DateTime.MinValue;
        private DateTime lastUsed = DateTime.MinValue;
        /// <summary>
        /// Derived from Source's serial number by the Activation setter. ReadXml writes it
        /// directly, so a store loaded that way has a location but a null Source.
        /// </summary>
        internal System.String location = String.Empty;
        private System.String screenSize = String.Empty;
        private System.String assemblyName = String.Empty;
        /// <summary>
        /// Starts from a blob value. Initialize replaces it through VersionToSingle only if the
        /// assembly lookup succeeds; otherwise this default is what WriteXml writes.
        /// </summary>
        private System.Single assemblyVersion = BlobReader.ReadSingle(17632);
        /// <summary>
        /// Starts from a blob value. Initialize overwrites it with the VersionToSingle form of
        /// whatever SingletonHolder042 returns.
        /// </summary>
        private System.Single platformVersion = BlobReader.ReadSingle(17636);

        #endregion // Members

        #region Constructor

        /// <summary>
        /// Every new store runs Initialize, including the one ReadXml creates, so the environment
        /// is read first and the stored attributes are applied on top of it.
        /// </summary>
        public CacheStore()
        {
            Initialize();
        }

        /// <summary>
        /// Builds BaseDate through DateFactory from three integers read from the blob. This runs
        /// before any instance exists, so ResolveEntry can always rely on it.
        /// </summary>
        static CacheStore()
        {
            DateFactory.Invoke(ref BaseDate, BlobReader.ReadInt32(17640), BlobReader.ReadInt32(17644), BlobReader.ReadInt32(17648));
        }
        #endregion // Constructor

        /// <summary>
        /// This property and the ones after it pass the field through unchanged. The try/catch only
        /// reports a failure to ExceptionLogger (with the incoming value, in a setter) and rethrows
        /// it.
        /// </summary>
        public String MachineName
        {
            get
            {
                try
                {
                    return machineName;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    machineName = value;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this, value);
                    throw;
                }
            }
        }


        public String UserName
        {
            get
            {
                try
                {
                    return userName;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    userName = value;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this, value);
                    throw;
                }
            }
        }


        /// <summary>
        /// Touch fills this on the first ResolveEntry call of a store whose value still matches
        /// DateTime.MinValue. ReadXml uses MinValue as the default when the attribute is missing,
        /// so Touch will then set it on the next ResolveEntry call.
        /// </summary>
        public DateTime Created
        {
            get
            {
                try
                {
                    return created;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    created = value;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this, value);
                    throw;
                }
            }
        }


        /// <summary>
        /// Touch overwrites this on every ResolveEntry call. When the attribute is missing, ReadXml
        /// defaults it to DateTime.MaxValue rather than MinValue.
        /// </summary>
        public DateTime LastUsed
        {
            get
            {
                try
                {
                    return lastUsed;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    lastUsed = value;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this, value);
                    throw;
                }
            }
        }


        public int SystemValue
        {
            get
            {
                try
                {
                    return systemValue;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    systemValue = value;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this, value);
                    throw;
                }
            }
        }


        /// <summary>
        /// Text built by Initialize from two numbers taken from a rectangle, joined around a
        /// separator string. It stays empty if that step fails.
        /// </summary>
        public string ScreenSize
        {
            get
            {
                try
                {
                    return screenSize;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    screenSize = value;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this, value);
                    throw;
                }
            }
        }


        public String AssemblyName
        {
            get
            {
                try
                {
                    return assemblyName;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    assemblyName = value;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this, value);
                    throw;
                }
            }
        }


        /// <summary>
        /// Holds the single-number form produced by VersionToSingle, not a Version, so only what
        /// that packing keeps can be read back.
        /// </summary>
        public System.Single AssemblyVersion
        {
            get
            {
                try
                {
                    return assemblyVersion;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    assemblyVersion = value;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this, value);
                    throw;
                }
            }
        }


        public System.Single PlatformVersion
        {
            get
            {
                try
                {
                    return platformVersion;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    platformVersion = value;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// The locals are declared before the try so that the outer catch can pass them, possibly
        /// half set, to ExceptionLogger.
        /// </summary>
        private void Initialize()
        {
            byte[] nameBytes = default;
            System.Drawing.Rectangle bounds = default;
            System.Reflection.Assembly assembly = default;
            System.Reflection.AssemblyName name = default;
            int number = default;

            try
            {
                // The collections are created here, so any use of Entries or Metadata relies on
                // the constructor having run.
                Entries = SharedHolder07.Invoke();
                Metadata = SingletonHolder066.Invoke();

                userName = SharedHolder98.Call(SingletonHolder064.Invoke());
                machineName = DashboardHolder.Invoke();

                // If the byte form of the machine name is longer than a limit read from the blob,
                // the name is replaced by the text StaticHolder140 makes from those bytes.
                // VerifySignature uses the same helper on its input.
                nameBytes = ByteJoiner.GetBytes(machineName, (uint)BlobReader.ReadInt32(17348));

                if (nameBytes != null)
                {
                    if (nameBytes.Length > BlobReader.ReadInt32(17352))
                    {
                        machineName = StaticHolder140.Invoke(nameBytes);
                    }
                }

                // Dimensions
                try
                {
                    // Any failure in this block is swallowed. systemValue keeps whatever was
                    // assigned before the failure, screenSize keeps its empty default, and
                    // initialization goes on.
                    systemValue = (int)NativeTimerQueue.Query();
                    bounds = SingletonHolder016.Call(SingletonHolder023.Invoke());
                    number = StaticHolder0242.Invoke(ref bounds);
                    // Each of the two numbers read from bounds by StaticHolder0242 and
                    // CalendarHolder is turned into text by Sentinel101. ZoneHolder then joins
                    // them around the separator taken from StringResources.
                    string widthText = Sentinel101.Invoke(ref number);
                    string separator = StringResources.ReadString(25598);
                    number = CalendarHolder.Invoke(ref bounds);
                    screenSize = ZoneHolder.Invoke(widthText, separator, Sentinel101.Invoke(ref number));
                }
                catch
                {
                }

                // This call sits outside any swallowing catch. If it fails, the outer catch
                // rethrows and the constructor itself fails.
                platformVersion = VersionToSingle(SingletonHolder042.Invoke());

                // The assembly name and version are optional. If the lookup fails, assemblyName
                // stays empty and assemblyVersion keeps its blob default.
                try
                {
                    assembly = StaticHolder0082.Invoke();
                    name = AssemblyNameReader.Call(assembly);
                    assemblyName = DeckHolder.Call(name);
                    assemblyVersion = VersionToSingle(SingletonHolder099.Call(name));
                }
                catch
                {
                }
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, nameBytes, bounds, assembly, name, number);
                throw;
            }
        }


        /// <summary>
        /// Packs a Version into one float. StaticHolder008's part becomes the whole number, and
        /// Holder025's part is divided by one of two blob divisors and added as the fraction.
        /// </summary>
        private System.Single VersionToSingle(Version version)
        {
            System.Single result = default;

            try
            {
                result = StaticHolder008.Call(version);

                // The divisor depends on whether Holder025's part is at or below a threshold read
                // from the blob. Two different versions can therefore only be told apart as far as
                // those divisors allow.
                if (Holder025.Call(version) <= BlobReader.ReadInt32(17356))
                {
                    result = result + ((Single)Holder025.Call(version)) / BlobReader.ReadSingle(17360);
                }
                else
                {
                    result = result + ((Single)Holder025.Call(version)) / BlobReader.ReadSingle(17364);
                }

                return result;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, version, result);
                throw;
            }
        }


        /// <summary>
        /// Returns the live Metadata table, not a copy.
        /// </summary>
        public System.Collections.IDictionary Properties
        {
            get
            {
                try
                {
                    return Metadata;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes one root element holding the session attributes, then one element for each
        /// metadata pair, then one for each cache entry with its cached results nested inside. A
        /// failure inside the inner try is swallowed, and the blob fallback value is returned
        /// instead of the success value.
        /// </summary>
        public bool WriteXml(System.IO.Stream stream)
        {
            ComplementStream complementStream = default;
            XmlWriter writer = default;
            System.Collections.DictionaryEntry metadataEntry = default;
            CacheEntry entry = default;
            System.Collections.DictionaryEntry valueEntry = default;
            System.String valueText = default;
            System.Boolean result = default;
            System.Int64 ticks = default;
            IDictionaryEnumerator dictionaryEnumerator = default;
            IEnumerator entryEnumerator = default;
            System.DateTime entryCreated = default;
            IDisposable disposable = default;

            try
            {
                try
                {
                    SingletonHolder58.Invoke();

                    // The stream is wrapped in a ComplementStream before writing. ReadXml wraps
                    // its input the same way, which is what lets a written store be read back.
                    complementStream = new ComplementStream(stream);
                    writer = SharedHolder66.Invoke(complementStream, WriterSettingsFactory.Invoke(BlobReader.ReadInt32(17368) != 0));

                    StartElementHolder.Call(writer, StringResources.ReadString(25605));
                    Sentinel017.Call(writer, StringResources.ReadString(25628), machineName);
                    Sentinel017.Call(writer, StringResources.ReadString(25641), location);
                    Sentinel017.Call(writer, StringResources.ReadString(25680), userName);
                    // Each DateTime is written as a tick count, formatted by StaticHolder047 with
                    // the same second argument that is used for every number written here.
                    ticks = StaticHolder87.Invoke(ref created);
                    Sentinel017.Call(writer, StringResources.ReadString(25685), StaticHolder047.Invoke(ref ticks, Sentinel135.Call(TabHolder.Invoke())));
                    ticks = StaticHolder87.Invoke(ref lastUsed);
                    Sentinel017.Call(writer, StringResources.ReadString(25704), StaticHolder047.Invoke(ref ticks, Sentinel135.Call(TabHolder.Invoke())));
                    Sentinel017.Call(writer, StringResources.ReadString(25719), Int32Formatter.Invoke(ref systemValue, Sentinel135.Call(TabHolder.Invoke())));
                    Sentinel017.Call(writer, StringResources.ReadString(25744), screenSize);
                    Sentinel017.Call(writer, StringResources.ReadString(23006), assemblyName);
                    Sentinel017.Call(writer, StringResources.ReadString(25777), StaticHolder062.Invoke(ref assemblyVersion, Sentinel135.Call(TabHolder.Invoke())));
                    Sentinel017.Call(writer, StringResources.ReadString(25798), StaticHolder062.Invoke(ref platformVersion, Sentinel135.Call(TabHolder.Invoke())));

                    // The same dictionaryEnumerator local is reused later for each entry's
                    // Results. This only affects the value that gets reported on failure.
                    dictionaryEnumerator = SentinelHolderBravo.Call(Metadata);
                    while (StaticHolder0392.Call(dictionaryEnumerator))
                    {
                        metadataEntry = (System.Collections.DictionaryEntry)StaticHolder012.Call(dictionaryEnumerator);
                        StartElementHolder.Call(writer, StringResources.ReadString(25819));
                        // The key is passed through "as string", so a key that is not a string is
                        // written as null.
                        Sentinel017.Call(writer, StringResources.ReadString(25828), ReaderHolder.Invoke(ref metadataEntry) as System.String);
                        // A null metadata value is written as a fixed placeholder string from
                        // StringResources. ReadXml gets that placeholder back as an ordinary
                        // value, not as null.
                        Sentinel017.Call(writer, StringResources.ReadString(25837), Holder105.Invoke(ref metadataEntry) != null ? SharedHolder03.Call(Holder105.Invoke(ref metadataEntry)) : StringResources.ReadString(25848));
                        SharedHolder65.Call(writer);
                    }

                    // The entry enumerator is disposed in the finally block even when writing an
                    // entry throws. That exception then reaches the swallowing catch.
                    entryEnumerator = StaticHolder0682.Call(Entries);
                    try
                    {
                        while (StaticHolder0392.Call(entryEnumerator))
                        {
                            entry = (CacheEntry)StaticHolder012.Call(entryEnumerator);

                            StartElementHolder.Call(writer, StringResources.ReadString(25861));
                            // An entry element reuses the root's created and last-used attribute
                            // names for its own created and expires times, so ReadXml reads both
                            // kinds of element with the same names.
                            Sentinel017.Call(writer, StringResources.ReadString(25828), entry.Key);
                            entryCreated = entry.Created;
                            ticks = StaticHolder87.Invoke(ref entryCreated);
                            Sentinel017.Call(writer, StringResources.ReadString(25685), StaticHolder047.Invoke(ref ticks, Sentinel135.Call(TabHolder.Invoke())));
                            ticks = StaticHolder87.Invoke(ref entry.Expires);
                            Sentinel017.Call(writer, StringResources.ReadString(25704), StaticHolder047.Invoke(ref ticks, Sentinel135.Call(TabHolder.Invoke())));


                            // Results are written only when ResultsHaveBeenCached is set. Each
                            // result uses the same element name as a metadata row and is told
                            // apart only by being nested inside an entry.
                            if (entry.ResultsHaveBeenCached)
                            {
                                dictionaryEnumerator = SharedHolder130.Call(entry.Results);
                                while (StaticHolder0392.Call(dictionaryEnumerator))
                                {
                                    valueEntry = (System.Collections.DictionaryEntry)StaticHolder012.Call(dictionaryEnumerator);

                                    // When a result value is null, the value attribute is left
                                    // out. ReadXml then reads it back as null. The key is
                                    // converted through SharedHolder03 without a null check.
                                    valueText = Holder105.Invoke(ref valueEntry) != null ? SharedHolder03.Call(Holder105.Invoke(ref valueEntry)) : null;

                                    StartElementHolder.Call(writer, StringResources.ReadString(25819));
                                    Sentinel017.Call(writer, StringResources.ReadString(25828), SharedHolder03.Call(ReaderHolder.Invoke(ref valueEntry)));
                                    if (valueText != null)
                                    {
                                        Sentinel017.Call(writer, StringResources.ReadString(25837), valueText);

                                    }

                                    SharedHolder65.Call(writer);
                                }

                            }


                            // Closes the entry element opened at the start of this iteration,
                            // after its nested results.
                            SharedHolder65.Call(writer);
                        }

                    }
                    finally
                    {
                        disposable = entryEnumerator as System.IDisposable;
                        if (disposable != null)
                        {
                            SharedHolder71.Call(disposable);
                        }
                    }

                    // The last three calls close the root element and finish with the writer. A
                    // failure in any of them is swallowed like the ones before.
                    SharedHolder65.Call(writer);
                    StaticHolder072.Call(writer);
                    SingletonHolder74.Call(writer);

                    // The value returned after a complete write and the fallback below both come
                    // from the blob. LoadFromResources only goes on to verification when this
                    // method returns true.
                    result = BlobReader.ReadInt32(17372) != 0;
                    return result;
                }
                catch
                {
                }

                return BlobReader.ReadInt32(17376) != 0;
            }
            catch (System.Exception ex)
            {
                // Places each local at a position read from the blob in an array of blob-read
                // size, and reports the whole array in one call.
                object[] state = new object[BlobReader.ReadInt32(17380)];
                state[BlobReader.ReadInt32(17384)] = this;
                state[BlobReader.ReadInt32(17388)] = stream;
                state[BlobReader.ReadInt32(17392)] = complementStream;
                state[BlobReader.ReadInt32(17396)] = writer;
                state[BlobReader.ReadInt32(17400)] = metadataEntry;
                state[BlobReader.ReadInt32(17404)] = entry;
                state[BlobReader.ReadInt32(17408)] = valueEntry;
                state[BlobReader.ReadInt32(17412)] = valueText;
                state[BlobReader.ReadInt32(17416)] = result;
                state[BlobReader.ReadInt32(17420)] = ticks;
                state[BlobReader.ReadInt32(17424)] = dictionaryEnumerator;
                state[BlobReader.ReadInt32(17428)] = entryEnumerator;
                state[BlobReader.ReadInt32(17432)] = entryCreated;
                state[BlobReader.ReadInt32(17436)] = disposable;
                ExceptionLogger.Report(ex, state);
                throw;
            }
        }


        /// <summary>
        /// Parses a stream written by WriteXml into a new store. The attributes on the root and its
        /// direct children overwrite what the constructor found. Any failure inside the inner try
        /// makes the method return null instead of a partly filled store.
        /// </summary>
        static internal CacheStore ReadXml(System.IO.Stream stream)
        {
            CacheStore store = default;
            ComplementStream complementStream = default;
            XmlReader reader = default;
            XmlNode document = default;
            XmlNode root = default;
            XmlNode child = default;
            System.String key = default;
            System.DateTime entryCreated = default;
            System.DateTime entryExpires = default;
            CacheEntry entry = default;
            XmlNode valueNode = default;
            System.String value = default;
            System.String metadataKey = default;
            System.String metadataValue = default;
            CacheStore result = default;
            IEnumerator childEnumerator = default;
            IDisposable disposable = default;
            IEnumerator valueEnumerator = default;

            try
            {
                try
                {
                    store = new CacheStore();

                    complementStream = new ComplementStream(stream);
                    // The reader works over the same ComplementStream wrapping that WriteXml uses.
                    // XmlNode.ReadNode builds the tree that is walked below.
                    reader = StaticHolder085.Invoke(complementStream);

                    document = XmlNode.ReadNode(reader);

                    root = document.ChildByName;

                    // A missing string attribute becomes empty. A missing created becomes MinValue
                    // and a missing lastUsed becomes MaxValue. Missing numeric attributes take
                    // defaults from the blob.
                    store.machineName = root.GetAttribute(StringResources.ReadString(25628), string.Empty);
                    store.location = root.GetAttribute(StringResources.ReadString(25641), string.Empty);
                    store.userName = root.GetAttribute(StringResources.ReadString(25680), string.Empty);
                    store.created = root.GetAttribute(StringResources.ReadString(25685), System.DateTime.MinValue);
                    store.lastUsed = root.GetAttribute(StringResources.ReadString(25704), System.DateTime.MaxValue);

                    store.systemValue = root.GetAttribute(StringResources.ReadString(25719), BlobReader.ReadInt32(17440));
                    store.screenSize = root.GetAttribute(StringResources.ReadString(25744), string.Empty);
                    store.assemblyName = root.GetAttribute(StringResources.ReadString(23006), string.Empty);
                    store.assemblyVersion = root.GetAttribute(StringResources.ReadString(25777), BlobReader.ReadSingle(17444));
                    store.platformVersion = root.GetAttribute(StringResources.ReadString(25798), BlobReader.ReadSingle(17448));

                    childEnumerator = StaticHolder0682.Call(root.EnsureChildren);
                    try
                    {
                        while (StaticHolder0392.Call(childEnumerator))
                        {
                            XmlNode skipped = (XmlNode)StaticHolder012.Call(childEnumerator);
                        }
                    }
                    finally
                    {
                        disposable = childEnumerator as System.IDisposable;
                        if (disposable != null)
                        {
                            SharedHolder71.Call(disposable);
                        }
                    }

                    // Each direct child of the root is matched by name through SingletonHolder083,
                    // either as an entry element or as a metadata element. Children with any other
                    // name are ignored.
                    childEnumerator = StaticHolder0682.Call(root.EnsureChildren);
                    try
                    {
                        while (StaticHolder0392.Call(childEnumerator))
                        {
                            child = (XmlNode)StaticHolder012.Call(childEnumerator);

                            if (SingletonHolder083.Invoke(child.Text, StringResources.ReadString(25861)))
                            {
                                key = child.GetAttribute(StringResources.ReadString(25828), String.Empty);
                                // Missing entry times default to StaticHolder137's value, the same
                                // value ResolveEntry and Touch use as the current time.
                                entryCreated = child.GetAttribute(StringResources.ReadString(25685), StaticHolder137.Invoke());
                                entryExpires = child.GetAttribute(StringResources.ReadString(25704), StaticHolder137.Invoke());
                                entry = new CacheEntry(key, entryCreated, entryExpires);

                                // Nested children without a key attribute are skipped. A missing
                                // value attribute is stored as null, matching WriteXml, which
                                // leaves it out for null values.
                                if (child.HasChildren)
                                {
                                    valueEnumerator = StaticHolder0682.Call(child.EnsureChildren);
                                    try
                                    {
                                        while (StaticHolder0392.Call(valueEnumerator))
                                        {
                                            valueNode = (XmlNode)StaticHolder012.Call(valueEnumerator);
                                            // Reuses key for each nested row. This is harmless
                                            // here because the entry has already been built with
                                            // its own key.
                                            key = valueNode.GetAttribute(StringResources.ReadString(25828), (string)null);

                                            if (key != null)
                                            {
                                                value = valueNode.GetAttribute(StringResources.ReadString(25837), (string)null);
                                                Holder020.Call(entry.Results, key, value);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        disposable = valueEnumerator as System.IDisposable;
                                        if (disposable != null)
                                        {
                                            SharedHolder71.Call(disposable);
                                        }
                                    }
                                }

                                // Entries are appended in document order. This keeps
                                // ResolveEntry's search from the end finding the most recently
                                // appended matches first, just as it did before the write.
                                StaticHolder054.Call(store.Entries, entry);

                            }
                            else if (SingletonHolder083.Invoke(child.Text, StringResources.ReadString(25819)))
                            {
                                // Metadata rows default a missing key or value to string.Empty.
                                // Result rows nested in entries default to null instead.
                                metadataKey = child.GetAttribute(StringResources.ReadString(25828), string.Empty);
                                metadataValue = child.GetAttribute(StringResources.ReadString(25837), string.Empty);

                                if (metadataKey != null)
                                {
                                    Holder075.Call(store.Metadata, metadataKey, metadataValue);
                                }
                            }
                        }
                    }
                    finally
                    {
                        disposable = childEnumerator as System.IDisposable;
                        if (disposable != null)
                        {
                            SharedHolder71.Call(disposable);
                        }
                    }

                    result = store;
                    return result;
                }
                catch
                {
                }

                return null;
            }
            catch (System.Exception ex)
            {
                object[] state = new object[BlobReader.ReadInt32(17452)];
                state[BlobReader.ReadInt32(17456)] = stream;
                state[BlobReader.ReadInt32(17460)] = store;
                state[BlobReader.ReadInt32(17464)] = complementStream;
                state[BlobReader.ReadInt32(17468)] = reader;
                state[BlobReader.ReadInt32(17472)] = document;
                state[BlobReader.ReadInt32(17476)] = root;
                state[BlobReader.ReadInt32(17480)] = child;
                state[BlobReader.ReadInt32(17484)] = key;
                state[BlobReader.ReadInt32(17488)] = entryCreated;
                state[BlobReader.ReadInt32(17492)] = entryExpires;
                state[BlobReader.ReadInt32(17496)] = entry;
                state[BlobReader.ReadInt32(17500)] = valueNode;
                state[BlobReader.ReadInt32(17504)] = value;
                state[BlobReader.ReadInt32(17508)] = metadataKey;
                state[BlobReader.ReadInt32(17512)] = metadataValue;
                state[BlobReader.ReadInt32(17516)] = result;
                state[BlobReader.ReadInt32(17520)] = childEnumerator;
                state[BlobReader.ReadInt32(17524)] = disposable;
                state[BlobReader.ReadInt32(17528)] = valueEnumerator;
                ExceptionLogger.Report(ex, state);
                throw;
            }
        }

        /// <summary>
        /// Runs at the start of every ResolveEntry call. created changes only while it still
        /// matches DateTime.MinValue, but lastUsed is renewed on every call.
        /// </summary>
        private void Touch()
        {
            try
            {
                if (StaticHolder27.Invoke(created, System.DateTime.MinValue))
                {
                    // Only once.
                    created = StaticHolder137.Invoke();
                }

                // Always.
                lastUsed = StaticHolder137.Invoke();
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this);
                throw;
            }
        }


        /// <summary>
        /// The three public entry methods differ only in the ProcessState they pass, which each
        /// reads from the blob. Which branch of ResolveEntry each reaches depends on that value.
        /// </summary>
        public CacheEntry OpenEntry(System.String key)
        {
            try
            {
                return ResolveEntry(key, (ProcessState)BlobReader.ReadInt32(17532));
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, key);
                throw;
            }
        }

        public CacheEntry CreateEntry(System.String key)
        {
            try
            {
                return ResolveEntry(key, (ProcessState)BlobReader.ReadInt32(17536));
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, key);
                throw;
            }
        }

        public CacheEntry FindEntry(System.String key)
        {
            try
            {
                return ResolveEntry(key, (ProcessState)BlobReader.ReadInt32(17540));
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, key);
                throw;
            }
        }

        /// <summary>
        /// Returns null when the search branch finds no match. Both create branches append to
        /// Entries and return the new entry.
        /// </summary>
        internal CacheEntry ResolveEntry(System.String key, ProcessState state)
        {
            CacheEntry result = default;
            System.DateTime now = default;
            System.Int32 index = default;
            CacheEntry candidate = default;

            try
            {
                result = null;
                Touch();

                now = StaticHolder137.Invoke();


                // Creates an entry whose Created and Expires are both now. If called at 10:00,
                // both hold 10:00, so the search branch passes over it unless 10:00 happens to
                // match BaseDate.
                if ((int)state == 0)
                {
                    // Open and close.
                    result = new CacheEntry(key, now, now);
                    StaticHolder054.Call(this.Entries, result);
                }
                else if ((int)state == BlobReader.ReadInt32(17544))
                {
                    // Creates an open entry whose Expires is BaseDate. The search branch can later
                    // close it and return it.
                    result = new CacheEntry(key, now, BaseDate);
                    StaticHolder054.Call(this.Entries, result);
                }
                else
                {
                    // The scan starts from the count of Entries less a blob value and steps down
                    // by another blob value until it falls below a third.
                    index = Sentinel087.Call(Entries) - BlobReader.ReadInt32(17548);
                    for (; index >= BlobReader.ReadInt32(17556); index -= BlobReader.ReadInt32(17552))
                    {
                        candidate = SingletonHolder87.Call(Entries, index) as CacheEntry;
                        // Only entries whose Expires still matches BaseDate are considered, and
                        // their keys are compared through SingletonHolder083.
                        if (StaticHolder27.Invoke(candidate.Expires, BaseDate))
                        {
                            // Not closed.
                            if (SingletonHolder083.Invoke(candidate.Key, key))
                            {
                                // Setting Expires to now closes the entry, so the same key will
                                // not find it again. With open entries for one key at indexes 0
                                // and 1, and a scan that covers the list, the first search closes
                                // index 1, the second closes index 0 and the third returns null.
                                candidate.Expires = now;
                                result = candidate;
                                break;
                            }
                        }
                    }
                }

                return result;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, key, state, result, now, index, candidate);
                throw;
            }
        }


        public ActivationRecord Activation
        {
            get
            {
                try
                {
                    return Source;
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this);
                    throw;
                }
            }

            // Keeps location in step with Source. A non-null Source gives location the text
            // StaticHolder97 makes from its serial number, and null clears it.
            set
            {
                long serial = default;

                try
                {
                    Source = value;
                    if (Source != null)
                    {
                        serial = Source.SerialNumber;
                        location = StaticHolder97.Invoke(ref serial);
                    }
                    else
                    {
                        location = String.Empty;
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionLogger.Report(ex, this, value, serial);
                    throw;
                }
            }
        }


        /// <summary>
        /// Opens the path, hands the stream to LoadBytes and disposes it in the finally block. A
        /// failure to open, or any other exception, returns the blob fallback value.
        /// </summary>
        public bool LoadFile(System.String path)
        {
            System.IO.FileStream stream = default;
            System.Boolean result = default;

            try
            {
                try
                {
                    stream = FileOpener.Invoke(path);
                    try
                    {
                        result = LoadBytes(stream);
                        return result;
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            SharedHolder71.Call(stream);
                        }
                    }
                }
                catch
                {
                }

                return BlobReader.ReadInt32(17560) != 0;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, path, stream, result);
                throw;
            }
        }

        /// <summary>
        /// Reads the whole stream into one buffer and verifies it. The checked conversion to uint
        /// makes a negative size throw and return the fallback. A read that returns fewer bytes
        /// than the buffer length skips verification and also returns the fallback.
        /// </summary>
        public bool LoadBytes(System.IO.Stream stream)
        {
            System.Byte[] buffer = default;
            System.Boolean result = default;

            try
            {
                try
                {
                    buffer = new byte[checked((uint)SingletonHolder101.Call(stream))];
                    if (SingletonHolder11.Call(stream, buffer, BlobReader.ReadInt32(17564), buffer.Length) == buffer.Length)
                    {
                        result = VerifySignature(buffer);
                        return result;
                    }
                }
                catch
                {
                }

                return BlobReader.ReadInt32(17568) != 0;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, stream, buffer, result);
                throw;
            }
        }


        /// <summary>
        /// Resets both counters and, if the directory check passes, lists the files matched by a
        /// resource prefix joined with pattern. total rises for each file, and accepted rises for
        /// each file that LoadFile accepts. Because the counters are ref, the caller still sees the
        /// partial counts if Holder109 throws.
        /// </summary>
        public void CountMatches(System.String directory, System.String pattern, ref System.Int32 accepted, ref System.Int32 total)
        {
            System.String[] files = default;
            System.String file = default;
            System.String[] fileList = default;
            System.Int32 index = default;

            try
            {
                accepted = BlobReader.ReadInt32(17572);
                total = BlobReader.ReadInt32(17576);

                if (!CacheHolder.Invoke(directory))
                {
                    return;
                }

                files = JobHolder.Invoke(directory, StoreHandleK.Invoke(StringResources.ReadString(18221), pattern));
                fileList = files;
                index = BlobReader.ReadInt32(17580);
                for (; index < fileList.Length; index += BlobReader.ReadInt32(17592))
                {
                    file = fileList[index];
                    total = total + BlobReader.ReadInt32(17584);

                    if (LoadFile(file))
                    {
                        accepted = accepted + BlobReader.ReadInt32(17588);

                        // Holder109 is called only for files that LoadFile accepted, right after
                        // accepted is counted.
                        Holder109.Invoke(file);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, directory, pattern, accepted, total, files, file, fileList, index);
                throw;
            }
        }

        /// <summary>
        /// Writes this store's own XML into a fresh stream, takes its bytes through Holder065 and
        /// verifies them.
        /// </summary>
        public System.Boolean LoadFromResources()
        {
            System.IO.MemoryStream stream = default;
            System.Byte[] data = default;
            System.Boolean result = default;

            try
            {
                // These two checks throw outside the inner try. Their exceptions reach the outer
                // catch and are rethrown to the caller, instead of turning into the fallback value
                // as later failures do.
                if (Source == null)
                {
                    throw StaticHolder94.Invoke(StringResources.ReadString(25876));
                }

                if (CodecUtilities.IsNullOrEmpty(Source.Entropy))
                {
                    throw StaticHolder94.Invoke(StringResources.ReadString(25947));
                }

                try
                {
                    stream = Sentinel142.Invoke();
                    if (WriteXml(stream))
                    {
                        data = Holder065.Call(stream);
                        result = VerifySignature(data);
                        return result;
                    }
                }
                catch
                {
                }

                return BlobReader.ReadInt32(17596) != 0;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, stream, data, result);
                throw;
            }
        }

        /// <summary>
        /// Any failure during verification, including a null array, is swallowed and turned into
        /// the blob fallback value.
        /// </summary>
        public System.Boolean LoadFromByteArray(System.Byte[] data)
        {
            System.Boolean result = default;

            try
            {
                try
                {
                    result = VerifySignature(data);
                    return result;
                }
                catch
                {
                }

                return BlobReader.ReadInt32(17600) != 0;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, data, result);
                throw;
            }
        }

        /// <summary>
        /// Converts the bytes to text and sends it together with Source.Identifier through
        /// Source.SendRequest. Succeeds only when the response, parsed by Holder002, equals the
        /// byte count. For 512 bytes, a response parsing to 512 gives true and 511 gives false.
        /// </summary>
        internal System.Boolean VerifySignature(System.Byte[] data)
        {
            System.String text = default;
            System.String[] keys = default;
            System.String[] values = default;
            System.String response = default;
            System.Int32 count = default;
            System.Boolean result = default;
            System.String[] items = default;

            try
            {
                try
                {
                    text = StaticHolder140.Invoke(data);

                    // Keys and values are built as two separate arrays, each of blob-read size and
                    // filled at blob-read positions, and passed side by side to SendRequest.
                    items = new String[BlobReader.ReadInt32(17604)];
                    items[BlobReader.ReadInt32(17608)] = StringResources.ReadString(26046);
                    items[BlobReader.ReadInt32(17612)] = StringResources.ReadString(18659);
                    keys = items;

                    items = new String[BlobReader.ReadInt32(17616)];
                    items[BlobReader.ReadInt32(17620)] = text;
                    // A null Source throws here inside the inner try, so verification returns the
                    // fallback value instead of propagating the exception.
                    items[BlobReader.ReadInt32(17624)] = Source.Identifier;
                    values = items;

                    response = Source.SendRequest(StringResources.ReadString(26065), keys, values);
                    count = Holder002.Invoke(response);
                    result = count == data.Length;
                    return result;
                }
                catch
                {
                }

                return BlobReader.ReadInt32(17628) != 0;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.Report(ex, this, data, text, keys, values, response, count, result, items);
                throw;
            }
        }
    }
}
