/*
 * Builds and checks licence codes, probes and writes registry keys, and asks a server about
 * activation, licence status and trial time for one licence record. The key names for the registry
 * probes come from Nonce, which EnsureInitialized derives from Endpoint on first use. When
 * VerifyChecksum accepts a code it sets Payload, and ReadProperties later parses Payload as XML.
 * Save and Load keep the licence code under the key that StorageKey names, while ReadStoredBytes
 * and WriteStoredBytes use that key's default value. Many methods catch every exception and return
 * false or null instead.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace App;

internal sealed partial class ActivationRecord
{
	internal string DecryptPayload()
	{
		// Passes primaryKey and Entropy through the same Join and TakeEvenIndexedBytes pair that
		// VerifyChecksum uses to derive its checksum. The result and primaryKey are then
		// concatenated, base64-encoded and split into chunks with a separator string. Any
		// exception gives null.
		try
		{
			byte[][] parts = new byte[BlobReader.ReadInt32(12680)][];
			parts[BlobReader.ReadInt32(12684)] = primaryKey;
			parts[BlobReader.ReadInt32(12688)] = Entropy;
			byte[] data = ByteJoiner.Join(parts, (uint)BlobReader.ReadInt32(12692));
			data = CodecUtilities.TakeEvenIndexedBytes(data);
			parts = new byte[BlobReader.ReadInt32(12696)][];
			parts[BlobReader.ReadInt32(12700)] = data;
			parts[BlobReader.ReadInt32(12704)] = primaryKey;
			byte[] combined = CodecUtilities.ConcatenateArrays(parts);
			string text = CodecUtilities.EncodeBase64(combined);
			text = CodecUtilities.ChunkWithSeparator(text, StringResources.ReadString(17392), BlobReader.ReadInt32(12708));
			return text;
		}
		catch
		{
		}
		return null;
	}

	internal bool VerifyChecksum(string encoded)
	{
		// Without Entropy (set only by NotesText) the checksum is keyed by nothing and any code
		// built from a digest of its own payload would pass, so none is accepted.
		if (CodecUtilities.IsNullOrEmpty(Entropy))
		{
			return false;
		}
		try
		{
			// If the decoded data is shorter than 16 bytes, the payload array gets a negative size
			// and throws OverflowException, which the catch turns into false. For example, 40
			// bytes give a 16-byte checksum buffer and a 24-byte payload buffer.
			byte[] data = CodecUtilities.DecodeBase64(encoded);
			byte[] checksum = new byte[16];
			SharedHolder46.Call(data, 0, checksum, 0, 16);
			byte[] payload = new byte[data.Length - 16];
			SharedHolder46.Call(data, 16, payload, 0, payload.Length);
			// The third slot is passed to Join still null.
			byte[][] parts = new byte[3][];
			parts[0] = payload;
			parts[1] = Entropy;
			byte[] key = ByteJoiner.Join(parts, 3u);
			key = CodecUtilities.TakeEvenIndexedBytes(key);
			// The record's state changes only on a match; a failed check leaves Payload and the
			// other fields as they were.
			if (CodecUtilities.SegmentsEqual(checksum, 0, key, 0, checksum.Length))
			{
				Payload = payload;
				Endpoint = string.Empty;
				Details = ActivationError.None;
				LicenseInfo = StepKind.Registered;
				return true;
			}
			return false;
		}
		catch
		{
		}
		return false;
	}

	private void EnsureInitialized()
	{
		// Nonce is computed once; a later change to Endpoint does not recompute it, so the
		// registry key names keep the first value.
		if (Nonce != null)
		{
			return;
		}
		Nonce = CodecUtilities.ComputeHashString(Endpoint, true);
	}

	internal bool IsRegisteredInRegistry()
	{
		EnsureInitialized();
		// ClassesRoot is tried first, then CurrentUser. An exception in one hive is swallowed, so
		// the other hive is still checked.
		try
		{
			RegistryKey classesKey = RegistryOpener.Invoke(Registry.ClassesRoot, StoreHandleK.Call(StringResources.ReadString(19774), Nonce));
			if (classesKey != null)
			{
				StaticHolder1052.Invoke(classesKey);
				return true;
			}
		}
		catch
		{
		}
		try
		{
			RegistryKey userKey = RegistryOpener.Invoke(Registry.CurrentUser, StoreHandleK.Call(StringResources.ReadString(19787), Nonce));
			if (userKey != null)
			{
				StaticHolder1052.Invoke(userKey);
				return true;
			}
		}
		catch
		{
		}
		return false;
	}

	internal bool IsRegisteredViaAlternate()
	{
		EnsureInitialized();
		// Follows the same two-hive order as IsRegisteredInRegistry but opens keys through
		// SingletonHolder132.
		try
		{
			RegistryKey classesKey = SingletonHolder132.Invoke(Registry.ClassesRoot, StoreHandleK.Call(StringResources.ReadString(19774), Nonce));
			if (classesKey != null)
			{
				StaticHolder1052.Invoke(classesKey);
				return true;
			}
		}
		catch
		{
		}
		try
		{
			RegistryKey userKey = SingletonHolder132.Invoke(Registry.CurrentUser, StoreHandleK.Call(StringResources.ReadString(19787), Nonce));
			if (userKey != null)
			{
				StaticHolder1052.Invoke(userKey);
				return true;
			}
		}
		catch
		{
		}
		return false;
	}

	public bool IsPresentInRegistry()
	{
		EnsureInitialized();
		bool inClassesRoot = false;
		bool inCurrentUser = false;
		// A hive counts as present when the call completes without throwing; its return value is
		// ignored. Both hives are always tried, and the result is true if either call succeeds.
		try
		{
			ProfileHolder.Invoke(Registry.ClassesRoot, StoreHandleK.Call(StringResources.ReadString(19774), Nonce), true);
			inClassesRoot = true;
		}
		catch
		{
		}
		try
		{
			ProfileHolder.Invoke(Registry.CurrentUser, StoreHandleK.Call(StringResources.ReadString(19787), Nonce), true);
			inCurrentUser = true;
		}
		catch
		{
		}
		if (!inClassesRoot)
		{
			return inCurrentUser;
		}
		return true;
	}

	public Exception GetLicenseError()
	{
		Exception error = null;
		try
		{
			string[] names = new string[BlobReader.ReadInt32(12840)];
			names[BlobReader.ReadInt32(12844)] = StringResources.ReadString(18659);
			string[] values = new string[BlobReader.ReadInt32(12848)];
			values[BlobReader.ReadInt32(12852)] = Identifier;
			string response = SendRequest(StringResources.ReadString(19834), names, values);
			// An empty response sets an error here, but the checks below still run on the same
			// response and decide the final value.
			if (CodecUtilities.IsNullOrEmpty(response))
			{
				error = StaticHolder1062.Call(StringResources.ReadString(19871));
			}
			if (SingletonHolder083.Call(response, StringResources.ReadString(7064)))
			{
				error = StaticHolder1062.Call(StringResources.ReadString(19871));
			}
			else if (SingletonHolder083.Call(response, StringResources.ReadString(7055)))
			{
				error = null;
			}
			else
			{
				// Any other response text becomes the message of the returned exception.
				error = StaticHolder1062.Call(response);
			}
		}
		catch (Exception ex)
		{
			error = ex;
		}
		return error;
	}

	public bool TryActivate()
	{
		string[] names = null;
		string[] values = null;
		string response = null;
		try
		{
			names = new string[3]
			{
				StringResources.ReadString(18601),
				StringResources.ReadString(18624),
				StringResources.ReadString(18659)
			};
			values = new string[3]
			{
				EncryptString(Endpoint),
				StaticHolder140.Call(Serialize()),
				Identifier
			};
			// TryActivateOnline repeats this request and differs only in the request name string.
			// The reply is decrypted, and SharedHolder14 decides the result.
			response = SendRequest(StringResources.ReadString(19898), names, values);
			if (!CodecUtilities.IsNullOrEmpty(response))
			{
				response = DecryptString(response);
				if (!CodecUtilities.IsNullOrEmpty(response))
				{
					return SharedHolder14.Call(response);
				}
			}
		}
		catch
		{
		}
		return false;
	}

	public bool TryActivateOnline()
	{
		string[] names = null;
		string[] values = null;
		string response = null;
		try
		{
			names = new string[3]
			{
				StringResources.ReadString(18601),
				StringResources.ReadString(18624),
				StringResources.ReadString(18659)
			};
			values = new string[3]
			{
				EncryptString(Endpoint),
				StaticHolder140.Call(Serialize()),
				Identifier
			};
			response = SendRequest(StringResources.ReadString(19925), names, values);
			if (!CodecUtilities.IsNullOrEmpty(response))
			{
				response = DecryptString(response);
				if (!CodecUtilities.IsNullOrEmpty(response))
				{
					return SharedHolder14.Call(response);
				}
			}
		}
		catch
		{
		}
		return false;
	}

	private bool IsWithinTrialPeriod()
	{
		string[] names = null;
		string[] values = null;
		try
		{
			names = new string[1] { StringResources.ReadString(18659) };
			values = new string[1] { Identifier };
			string response = SendRequest(StringResources.ReadString(19954), names, values);
			if (!CodecUtilities.IsNullOrEmpty(response))
			{
				response = DecryptString(response);
				if (!CodecUtilities.IsNullOrEmpty(response))
				{
					long longValue = SingletonHolder94.Call(response);
					DateTime dateTime = Sentinel058.Call(longValue);
					TimeSpan timeSpan = DateSubtractor.Call(dateTime, SingletonHolder048.Call());
					// True only when the value derived from the span is at or below 720.0.
					// Failures are recorded in ErrorTable under TrialPeriod, and the method
					// returns false.
					if (StaticHolder087.Call(ValueHolderGolf.Call(ref timeSpan)) <= 720.0)
					{
						return true;
					}
				}
			}
		}
		catch (Exception exception)
		{
			Holder075.Invoke(ErrorTable, ActivationError.TrialPeriod, exception);
		}
		return false;
	}

	public string IdentifierValue
	{
		get
		{
			return Identifier;
		}
		set
		{
			Identifier = value;
			// Null is stored as an empty string, so readers of Identifier never see null from this
			// setter.
			if (Identifier == null)
			{
				Identifier = string.Empty;
			}
		}
	}

	protected internal byte[] ReadStoredBytes()
	{
		RegistryKey registryKey = OpenStorageKey(false);
		try
		{
			if (registryKey != null)
			{
				// A null value name reads the key's default value; a non-byte[] value yields null.
				object value = StaticHolder1403.Invoke(registryKey, null);
				return value as byte[];
			}
			return null;
		}
		finally
		{
			if (registryKey != null)
			{
				SharedHolder71.Invoke(registryKey);
			}
		}
	}

	protected internal void WriteStoredBytes(byte[] data)
	{
		RegistryKey registryKey = OpenStorageKey(true);
		try
		{
			if (registryKey != null)
			{
				StaticHolder075.Invoke(registryKey, null, data);
			}
		}
		finally
		{
			if (registryKey != null)
			{
				SharedHolder71.Invoke(registryKey);
			}
		}
	}

	/// <summary>
	/// Opens the registry key that StorageKey names; name receives the value name that ends the
	/// path. Null when the path cannot be opened.
	/// </summary>
	private RegistryKey OpenStorageKey(bool create, ref string name)
	{
		RegistryKey root = null;
		// With create set to false, a missing path gives null, and callers then return false or
		// null.
		if (TrySplitRegistryPath(ref root, ref name, StorageKey, create))
		{
			return root;
		}
		return null;
	}

	private RegistryKey OpenStorageKey(bool create)
	{
		string name = null;
		return OpenStorageKey(create, ref name);
	}

	/// <summary>
	/// Stores the licence code under the value that StorageKey names (the usage bytes of
	/// WriteStoredBytes use the key's default value).
	/// </summary>
	public bool Save()
	{
		string name = null;
		RegistryKey registryKey = OpenStorageKey(true, ref name);
		if (registryKey == null)
		{
			return false;
		}
		try
		{
			StaticHolder075.Invoke(registryKey, name, Endpoint ?? string.Empty);
			return true;
		}
		finally
		{
			SharedHolder71.Invoke(registryKey);
		}
	}

	/// <summary>
	/// Reads back the licence code that Save stored and sets it, which validates it. False when
	/// nothing is stored.
	/// </summary>
	public bool Load()
	{
		string name = null;
		string code = null;
		RegistryKey registryKey = OpenStorageKey(false, ref name);
		if (registryKey == null)
		{
			return false;
		}
		try
		{
			code = StaticHolder1403.Invoke(registryKey, name) as string;
		}
		finally
		{
			SharedHolder71.Invoke(registryKey);
		}
		// The result reports only that a string was stored, not whether setting LicenseCode
		// accepted it.
		if (code == null)
		{
			return false;
		}
		LicenseCode = code;
		return true;
	}

	/// <summary>
	/// The attributes of the first element named section in the XML that Payload holds.
	/// </summary>
	internal Hashtable ReadProperties(string section)
	{
		// Payload must be set, as VerifyChecksum does, because a null array makes the MemoryStream
		// constructor throw.
		XmlNode document = XmlNode.ReadNode(XmlReader.Create(new MemoryStream(Payload)));
		ArrayList nodes = document.GetChildrenNamed(section);
		// When the top level has no match, the search goes one level down through ChildByName. If
		// neither level matches, an empty table is returned.
		if (nodes.Count == 0 && document.ChildByName != null)
		{
			nodes = document.ChildByName.GetChildrenNamed(section);
		}
		if (nodes.Count == 0)
		{
			return new Hashtable();
		}
		return ((XmlNode)nodes[0]).EnsureAttributes;
	}
}
