/*
 * Turns an ActivationRecord into one byte array in two passes over the same fields. The first pass
 * decides which fields go out, sets the matching bits in Flags and adds each field's size to a
 * running length; length-prefixed text fields and the assembly block are built here, ahead of
 * time. The second pass allocates a buffer of exactly that length and copies the fields in, in a
 * fixed order, starting with Flags itself. The masks, sizes and offsets all come from
 * BlobReader.ReadInt32, so the two passes stay in step only if each size added in the first
 * matches the offset advance in the second. On any exception the locals are handed to
 * ExceptionLogger and the exception is rethrown.
 */
using System;
using System.IO;

#pragma warning disable 0436, 0618

namespace App
{
    internal sealed partial class ActivationRecord
    {
        /// <summary>
        /// Gives back the encoded record and changes this instance along the way: Flags gains a bit
        /// for each field present, Host is rebuilt, and SignatureBytes is filled in the first time.
        /// It may call itself once to get the bytes that feed SignatureBytes.
        /// </summary>
        internal byte[] Serialize()
        {
            // All locals are declared and nulled before the try so the catch block can log each
            // one, whichever step failed.
            byte[] checksumBlock = null;
            int length = 0;
            AccessFlags savedFlags = default(AccessFlags);
            byte[] unsignedData = null, checksumBytes = null, checksumLength = null, assemblyBlock = null;
            MemoryStream stream = null;
            BinaryWriter writer = null;
            byte[] publicKeyToken = null, aliasBlock = null, aliasBytes = null, aliasLength = null;
            byte[] productBlock = null, productBytes = null, productLength = null, buffer = null;
            int offset = 0;
            byte[] chunk = null;
            try
            {
                checksumBlock = null;
                // The starting length covers the fixed header that the second pass writes at the
                // buffer's start offset. Every later block adds to it only the bytes that its
                // matching write block will copy.
                length = BlobReader.ReadInt32(11064);
                // Each test masks Flags and compares the result with a value read from the blob. A
                // block runs only when that field is marked present; it then sets a bit and adds
                // the field's fixed size.
                if (((int)Flags & BlobReader.ReadInt32(11068)) != BlobReader.ReadInt32(11072))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11076));
                    length += BlobReader.ReadInt32(11080);
                }
                // This block runs only when one masked test is unequal and a second is equal. It
                // builds SignatureBytes from a serialization of the record with Flags changed for
                // the occasion.
                if (((int)Flags & BlobReader.ReadInt32(11084)) != BlobReader.ReadInt32(11088) &&
                    ((int)Flags & BlobReader.ReadInt32(11092)) == BlobReader.ReadInt32(11096))
                {
                    // Flags is kept so it can be restored after the nested Serialize call, which
                    // runs under the rewritten Flags from the next three lines.
                    savedFlags = Flags;
                    Flags = (AccessFlags)((int)Flags & BlobReader.ReadInt32(11100));
                    Flags = (AccessFlags)((int)Flags & BlobReader.ReadInt32(11104));
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11108));
                    if (SignatureBytes == null)
                    {
                        unsignedData = Serialize();
                        // The stored bytes are Entropy followed by the nested result, so their
                        // length grows with the whole record.
                        SignatureBytes = ByteJoiner.Join(Entropy, unsignedData);
                    }
                    Flags = (AccessFlags)((int)savedFlags | BlobReader.ReadInt32(11112));
                    length += SignatureBytes.Length;
                }
                if (((int)Flags & BlobReader.ReadInt32(11116)) != BlobReader.ReadInt32(11120))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11124));
                    length += BlobReader.ReadInt32(11128);
                }
                if (((int)Flags & BlobReader.ReadInt32(11132)) != BlobReader.ReadInt32(11136))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11140));
                    length += BlobReader.ReadInt32(11144);
                }
                if (((int)Flags & BlobReader.ReadInt32(11148)) != BlobReader.ReadInt32(11152))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11156));
                    length += PublicKey.Length + BlobReader.ReadInt32(11160);
                }
                if (((int)Flags & BlobReader.ReadInt32(11164)) != BlobReader.ReadInt32(11168))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11172));
                    // Checksum text is encoded with the same StaticHolder1393 instance type used
                    // for Alias and ProductId, then given a ushort length prefix.
                    checksumBytes = SharedHolder20.Invoke(StaticHolder1393.Create(), Checksum);
                    // The cast to ushort is unchecked, so a byte count above 65535 wraps in the
                    // prefix, while the block itself still holds every byte.
                    checksumLength = StaticHolder0732.Create((ushort)checksumBytes.Length);
                    // checked makes an overflowing size throw OverflowException, which goes to the
                    // catch block, instead of making a short array.
                    checksumBlock = new byte[checked(checksumBytes.Length + BlobReader.ReadInt32(11176))];
                    SocketHolder.Invoke(checksumLength, checksumBlock, BlobReader.ReadInt32(11180));
                    SocketHolder.Invoke(checksumBytes, checksumBlock, BlobReader.ReadInt32(11184));
                    length += checksumBlock.Length;
                }
                if (((int)Flags & BlobReader.ReadInt32(11188)) != BlobReader.ReadInt32(11192))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11196));
                    length += BlobReader.ReadInt32(11200);
                }
                if (((int)Flags & BlobReader.ReadInt32(11204)) != BlobReader.ReadInt32(11208))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11212));
                    length += BlobReader.ReadInt32(11216);
                }
                if (((int)Flags & BlobReader.ReadInt32(11220)) != BlobReader.ReadInt32(11224))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11228));
                    length += BlobReader.ReadInt32(11232);
                }
                if (((int)Flags & BlobReader.ReadInt32(11236)) != BlobReader.ReadInt32(11240))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11244));
                    length += BlobReader.ReadInt32(11248);
                }
                if (((int)Flags & BlobReader.ReadInt32(11252)) != BlobReader.ReadInt32(11256))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11260));
                    length += BlobReader.ReadInt32(11264);
                }
                if (((int)Flags & BlobReader.ReadInt32(11268)) != BlobReader.ReadInt32(11272))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11276));
                    length += BlobReader.ReadInt32(11280);
                }
                if (((int)Flags & BlobReader.ReadInt32(11284)) != BlobReader.ReadInt32(11288))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11292));
                    length += BlobReader.ReadInt32(11296);
                }
                if (((int)Flags & BlobReader.ReadInt32(11300)) != BlobReader.ReadInt32(11304))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11308));
                    length += BlobReader.ReadInt32(11312);
                }
                assemblyBlock = null;
                // Builds the assembly block: a Host byte saying which parts of AssemblyIdentity
                // follow, then those parts, in the same order as the bit tests.
                if (((int)Flags & BlobReader.ReadInt32(11316)) != BlobReader.ReadInt32(11320))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11324));
                    // Host starts from a read value and gains bits below. When AssemblyIdentity is
                    // null it keeps that value, so only its own bits decide what gets written
                    // after the Host byte.
                    Host = (LicenseHost)BlobReader.ReadInt32(11328);
                    if (AssemblyIdentity != null)
                    {
                        // The name-like part is written only when it is non-empty.
                        if (!CodecUtilities.IsNullOrEmpty(DeckHolder.Invoke(AssemblyIdentity)))
                        {
                            Host = (LicenseHost)((int)Host | BlobReader.ReadInt32(11332));
                        }
                        // Each of the four numbers from SingletonHolder099 is marked only when it
                        // lies in a half-open range [lower, upper). For example, with a range of
                        // [0, 65535) a value of -1 or 65535 is left out of Host and never written.
                        if (StaticHolder008.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)) < BlobReader.ReadInt32(11336))
                        {
                            if (StaticHolder008.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)) >= BlobReader.ReadInt32(11340))
                            {
                                Host = (LicenseHost)((int)Host | BlobReader.ReadInt32(11344));
                            }
                        }
                        if (Holder025.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)) < BlobReader.ReadInt32(11348))
                        {
                            if (Holder025.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)) >= BlobReader.ReadInt32(11352))
                            {
                                Host = (LicenseHost)((int)Host | BlobReader.ReadInt32(11356));
                            }
                        }
                        if (SentinelHolderDelta.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)) < BlobReader.ReadInt32(11360))
                        {
                            if (SentinelHolderDelta.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)) >= BlobReader.ReadInt32(11364))
                            {
                                Host = (LicenseHost)((int)Host | BlobReader.ReadInt32(11368));
                            }
                        }
                        if (SingletonHolder106.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)) < BlobReader.ReadInt32(11372))
                        {
                            if (SingletonHolder106.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)) >= BlobReader.ReadInt32(11376))
                            {
                                Host = (LicenseHost)((int)Host | BlobReader.ReadInt32(11380));
                            }
                        }
                        if (!CodecUtilities.IsNullOrEmpty(StaticHolder044.Invoke(AssemblyIdentity)))
                        {
                            Host = (LicenseHost)((int)Host | BlobReader.ReadInt32(11384));
                        }
                    }
                    stream = Sentinel142.Create();
                    writer = Sentinel080.Create(stream, StaticHolder1393.Create());
                    // The Host byte comes first so that a reader knows which of the fields below
                    // follow it.
                    StaticHolder0502.Invoke(writer, (byte)Host);
                    if (((int)Host & BlobReader.ReadInt32(11388)) != 0)
                    {
                        SingletonHolder102.Invoke(writer, DeckHolder.Invoke(AssemblyIdentity));
                    }
                    if (((int)Host & BlobReader.ReadInt32(11392)) != 0)
                    {
                        SharedHolder104.Invoke(writer, StaticHolder008.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)));
                    }
                    if (((int)Host & BlobReader.ReadInt32(11396)) != 0)
                    {
                        SharedHolder104.Invoke(writer, Holder025.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)));
                    }
                    if (((int)Host & BlobReader.ReadInt32(11400)) != 0)
                    {
                        SharedHolder104.Invoke(writer, SentinelHolderDelta.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)));
                    }
                    if (((int)Host & BlobReader.ReadInt32(11404)) != 0)
                    {
                        SharedHolder104.Invoke(writer, SingletonHolder106.Invoke(SingletonHolder099.Invoke(AssemblyIdentity)));
                    }
                    if (((int)Host & BlobReader.ReadInt32(11408)) != 0)
                    {
                        publicKeyToken = StaticHolder044.Invoke(AssemblyIdentity);
                        if (publicKeyToken == null)
                        {
                            // A missing token is written as a zero-filled array of a read size, so
                            // the field keeps a fixed width whenever its bit is set.
                            publicKeyToken = new byte[BlobReader.ReadInt32(11412)];
                        }
                        Sentinel014.Invoke(writer, publicKeyToken);
                    }
                    // The block's bytes are taken from the stream before the writer is released,
                    // and its length joins the total.
                    assemblyBlock = Holder065.Invoke(stream);
                    length += assemblyBlock.Length;
                    ReleaseHolder.Invoke(writer);
                }
                aliasBlock = null;
                if (((int)Flags & BlobReader.ReadInt32(11416)) != BlobReader.ReadInt32(11420))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11424));
                    aliasBytes = SharedHolder20.Invoke(StaticHolder1393.Create(), Alias);
                    aliasLength = StaticHolder0732.Create((ushort)aliasBytes.Length);
                    aliasBlock = new byte[checked(aliasBytes.Length + BlobReader.ReadInt32(11428))];
                    SocketHolder.Invoke(aliasLength, aliasBlock, BlobReader.ReadInt32(11432));
                    SocketHolder.Invoke(aliasBytes, aliasBlock, BlobReader.ReadInt32(11436));
                    length += aliasBlock.Length;
                }
                if (((int)Flags & BlobReader.ReadInt32(11440)) != BlobReader.ReadInt32(11444))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11448));
                    length += Payload.Length + BlobReader.ReadInt32(11452);
                }
                if (((int)Flags & BlobReader.ReadInt32(11456)) != BlobReader.ReadInt32(11460))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11464));
                    length += BlobReader.ReadInt32(11468);
                }
                productBlock = null;
                if (((int)Flags & BlobReader.ReadInt32(11472)) != BlobReader.ReadInt32(11476))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11480));
                    productBytes = SharedHolder20.Invoke(StaticHolder1393.Create(), ProductId);
                    productLength = StaticHolder0732.Create((ushort)productBytes.Length);
                    productBlock = new byte[checked(productBytes.Length + BlobReader.ReadInt32(11484))];
                    SocketHolder.Invoke(productLength, productBlock, BlobReader.ReadInt32(11488));
                    SocketHolder.Invoke(productBytes, productBlock, BlobReader.ReadInt32(11492));
                    length += productBlock.Length;
                }
                if (((int)Flags & BlobReader.ReadInt32(11496)) != BlobReader.ReadInt32(11500))
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11504));
                    length += BlobReader.ReadInt32(11508);
                }
                // Source and Features are sent only when non-zero. The else branches AND the bit
                // out, so a value that was set earlier and later cleared drops out of Flags on the
                // next call.
                if (Source != 0)
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11512));
                    length += BlobReader.ReadInt32(11516);
                }
                else
                {
                    Flags = (AccessFlags)((int)Flags & BlobReader.ReadInt32(11520));
                }
                if (Features != 0)
                {
                    Flags = (AccessFlags)((int)Flags | BlobReader.ReadInt32(11524));
                    length += BlobReader.ReadInt32(11528);
                }
                else
                {
                    Flags = (AccessFlags)((int)Flags & BlobReader.ReadInt32(11532));
                }
                if (((int)Features & BlobReader.ReadInt32(11536)) != 0)
                {
                    length += BlobReader.ReadInt32(11540);
                }
                // Any field written below that the first pass did not count would overrun this
                // exact-size buffer and throw.
                buffer = new byte[checked(length)];
                offset = BlobReader.ReadInt32(11544);
                // Flags is written after every bit is settled, so the header describes exactly the
                // fields that follow.
                chunk = StaticHolder51.Create((uint)Flags);
                SocketHolder.Invoke(chunk, buffer, offset);
                // Each fixed-size write moves offset by a read constant, which must equal the size
                // of the chunk just copied.
                offset += BlobReader.ReadInt32(11548);
                if (((int)Flags & BlobReader.ReadInt32(11552)) != BlobReader.ReadInt32(11556))
                {
                    chunk = SingletonHolder1002.Create((int)Header);
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11560);
                }
                if (((int)Flags & BlobReader.ReadInt32(11564)) != BlobReader.ReadInt32(11568))
                {
                    // Dates pass through Holder054 and then CameraHolder to become the bytes
                    // copied in. ExpiresOn, Duration and lastCheck take the same path.
                    chunk = CameraHolder.Create(Holder054.Create(ref IssuedOn));
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11572);
                }
                if (((int)Flags & BlobReader.ReadInt32(11576)) != BlobReader.ReadInt32(11580))
                {
                    chunk = CameraHolder.Create(Holder054.Create(ref ExpiresOn));
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11584);
                }
                if (((int)Flags & BlobReader.ReadInt32(11588)) != BlobReader.ReadInt32(11592))
                {
                    // The key length is cast to short before the key bytes. The first pass counted
                    // PublicKey.Length plus this prefix.
                    chunk = StaticHolder0212.Create((short)PublicKey.Length);
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11596);
                    SocketHolder.Invoke(PublicKey, buffer, offset);
                    offset += PublicKey.Length;
                }
                if (((int)Flags & BlobReader.ReadInt32(11600)) != BlobReader.ReadInt32(11604))
                {
                    chunk = StaticHolder0212.Create(TrialDays);
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11608);
                }
                if (((int)Flags & BlobReader.ReadInt32(11612)) != BlobReader.ReadInt32(11616))
                {
                    chunk = StaticHolder0212.Create(GraceDays);
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11620);
                }
                if (((int)Flags & BlobReader.ReadInt32(11624)) != BlobReader.ReadInt32(11628))
                {
                    chunk = StaticHolder0212.Create(MinDepth);
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11632);
                }
                if (((int)Flags & BlobReader.ReadInt32(11636)) != BlobReader.ReadInt32(11640))
                {
                    chunk = StaticHolder0212.Create(MaxVersion);
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11644);
                }
                if (((int)Flags & BlobReader.ReadInt32(11648)) != BlobReader.ReadInt32(11652))
                {
                    // SampleSize takes one byte, so only its low 8 bits are kept.
                    buffer[offset] = (byte)SampleSize;
                    offset += BlobReader.ReadInt32(11656);
                }
                if (((int)Flags & BlobReader.ReadInt32(11660)) != BlobReader.ReadInt32(11664))
                {
                    chunk = StaticHolder0212.Create(LevelCount);
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11668);
                }
                if (((int)Flags & BlobReader.ReadInt32(11672)) != BlobReader.ReadInt32(11676))
                {
                    chunk = StaticHolder0212.Create(MaxItems);
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11680);
                }
                if (((int)Flags & BlobReader.ReadInt32(11684)) != BlobReader.ReadInt32(11688))
                {
                    chunk = StaticHolder0212.Create(DayCount);
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11692);
                }
                if (((int)Flags & BlobReader.ReadInt32(11696)) != BlobReader.ReadInt32(11700))
                {
                    // Blocks prepared in the first pass are copied whole, and offset moves by
                    // their real length rather than by a constant.
                    SocketHolder.Invoke(checksumBlock, buffer, offset);
                    offset += checksumBlock.Length;
                }
                // Even when the flag bit is set, SignatureBytes is copied only if it is non-null
                // and longer than a read bound; otherwise the room counted for it stays
                // zero-filled.
                if (((int)Flags & BlobReader.ReadInt32(11704)) != BlobReader.ReadInt32(11708) &&
                    SignatureBytes != null && SignatureBytes.Length > BlobReader.ReadInt32(11712))
                {
                    SocketHolder.Invoke(SignatureBytes, buffer, offset);
                    offset += SignatureBytes.Length;
                }
                if (((int)Flags & BlobReader.ReadInt32(11716)) != BlobReader.ReadInt32(11720))
                {
                    // The assembly, alias and product blocks are non-null only if their first-pass
                    // branch ran, so these bit tests must match the ones that built them.
                    SocketHolder.Invoke(assemblyBlock, buffer, offset);
                    offset += assemblyBlock.Length;
                }
                if (((int)Flags & BlobReader.ReadInt32(11724)) != BlobReader.ReadInt32(11728))
                {
                    SocketHolder.Invoke(aliasBlock, buffer, offset);
                    offset += aliasBlock.Length;
                }
                if (((int)Flags & BlobReader.ReadInt32(11732)) != BlobReader.ReadInt32(11736))
                {
                    buffer[offset] = (byte)Payload.Length;
                    offset += BlobReader.ReadInt32(11740);
                    SocketHolder.Invoke(Payload, buffer, offset);
                    offset += Payload.Length;
                }
                if (((int)Flags & BlobReader.ReadInt32(11744)) != BlobReader.ReadInt32(11748))
                {
                    chunk = CameraHolder.Create(ValueHolderDelta.Create(ref Duration));
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11752);
                }
                if (((int)Flags & BlobReader.ReadInt32(11756)) != BlobReader.ReadInt32(11760))
                {
                    SocketHolder.Invoke(productBlock, buffer, offset);
                    offset += productBlock.Length;
                }
                if (((int)Flags & BlobReader.ReadInt32(11764)) != BlobReader.ReadInt32(11768))
                {
                    chunk = SingletonHolder1002.Create(AttemptCount);
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11772);
                }
                if (((int)Flags & BlobReader.ReadInt32(11776)) != BlobReader.ReadInt32(11780))
                {
                    buffer[offset] = (byte)Source;
                    offset += BlobReader.ReadInt32(11784);
                }
                if (((int)Flags & BlobReader.ReadInt32(11788)) != BlobReader.ReadInt32(11792))
                {
                    buffer[offset] = (byte)Features;
                    offset += BlobReader.ReadInt32(11796);
                }
                if (((int)Features & BlobReader.ReadInt32(11800)) != 0)
                {
                    chunk = CameraHolder.Create(Holder054.Create(ref lastCheck));
                    SocketHolder.Invoke(chunk, buffer, offset);
                    offset += BlobReader.ReadInt32(11804);
                }
                // When the passes agree, offset now equals buffer.Length.
                return buffer;
            }
            catch (Exception cw)
            {
                // Collects the instance and every local, whether filled in or still at its
                // starting value, by read slot indexes for the log.
                object[] state = new object[BlobReader.ReadInt32(11808)];
                state[BlobReader.ReadInt32(11812)] = this;
                state[BlobReader.ReadInt32(11816)] = checksumBlock;
                state[BlobReader.ReadInt32(11820)] = length;
                state[BlobReader.ReadInt32(11824)] = savedFlags;
                state[BlobReader.ReadInt32(11828)] = unsignedData;
                state[BlobReader.ReadInt32(11832)] = checksumBytes;
                state[BlobReader.ReadInt32(11836)] = checksumLength;
                state[BlobReader.ReadInt32(11840)] = assemblyBlock;
                state[BlobReader.ReadInt32(11844)] = stream;
                state[BlobReader.ReadInt32(11848)] = writer;
                state[BlobReader.ReadInt32(11852)] = publicKeyToken;
                state[BlobReader.ReadInt32(11856)] = aliasBlock;
                state[BlobReader.ReadInt32(11860)] = aliasBytes;
                state[BlobReader.ReadInt32(11864)] = aliasLength;
                state[BlobReader.ReadInt32(11868)] = productBlock;
                state[BlobReader.ReadInt32(11872)] = productBytes;
                state[BlobReader.ReadInt32(11876)] = productLength;
                state[BlobReader.ReadInt32(11880)] = buffer;
                state[BlobReader.ReadInt32(11884)] = offset;
                state[BlobReader.ReadInt32(11888)] = chunk;
                // ExceptionLogger receives the exception together with the captured state.
                ExceptionLogger.Log(cw, state);
                // The bare throw rethrows the original exception with its stack trace intact, so
                // callers still see the failure.
                throw;
            }
        }
    }
}
