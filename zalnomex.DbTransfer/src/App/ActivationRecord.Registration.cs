/*
 * Handles the registration side of ActivationRecord: lazily filled company and address text, the
 * notes value that keys encryption, string protection, registry path parsing and access checks.
 * CompanyName and AddressText fall back to ResolveKeyPath and DecodeSecret when their fields are
 * empty. The NotesText setter resets Details and LicenseInfo, derives Entropy from the new value
 * and then re-runs TryActivate2. EncryptString and DecryptString branch on protectionLevel in the
 * same way and must stay paired. The Validate overloads pass the checking to a MainForm, while
 * CheckAccess and IsMachineScope may trigger activation first.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace App
{
	internal sealed partial class ActivationRecord
	{
		/// <summary>
		/// Passes the value from Sentinel086 through a chain of helpers and joins it with a
		/// resource string; any exception is swallowed and an empty string is returned.
		/// </summary>
		private string ResolveKeyPath()
		{
			string text = null;
			string text2 = null;
			try
			{
				text = Sentinel086.Invoke();
				text2 = StaticHolder1373.Invoke(text);
				text = StaticHolder1303.Invoke(text);
				text = Holder114.Invoke(text, StoreHandleK.Invoke(text2, StringResources.ReadString(19275)));
				return text;
			}
			catch
			{
			}
			return string.Empty;
		}

		/// <summary>
		/// Hashes Notes and places the hash between two resource strings, so the result changes
		/// whenever NotesText is set to something new; failures give an empty string.
		/// </summary>
		private string DecodeSecret()
		{
			string text = null;
			try
			{
				text = CodecUtilities.ComputeHashString(this.Notes);
				text = ZoneHolder.Invoke(StringResources.ReadString(19292), text, StringResources.ReadString(19315));
				return text;
			}
			catch
			{
			}
			return string.Empty;
		}

		public string CompanyName
		{
			get
			{
				// Recomputes on every read while the field is null or Holder108.Call returns zero
				// for it, so an empty result from ResolveKeyPath is retried on the next read.
				if (this.Company == null || Holder108.Call(this.Company) == 0)
				{
					this.Company = this.ResolveKeyPath();
				}
				return this.Company;
			}
			set
			{
				this.Company = value;
			}
		}

		public string ContactName
		{
			get
			{
				return this.Contact;
			}
			set
			{
				this.Contact = value;
			}
		}

		[MethodImpl(MethodImplOptions.PreserveSig)]
		public bool Validate(string val1, string val2)
		{
			// Supplies a default DisplayMode read from BlobReader.
			return this.Validate(val1, val2, (DisplayMode)BlobReader.ReadInt32(12196));
		}

		[MethodImpl(MethodImplOptions.PreserveSig)]
		public bool Validate(string val1, string val2, DisplayMode scope)
		{
			// Builds a new MainForm for each call, giving it this record and the inputs; the
			// result is whatever RunValidation returns.
			MainForm form = new MainForm(this);
			form.UserName = val1;
			form.SerialNumber = val2;
			form.Mode = scope;
			return form.RunValidation();
		}

		[MethodImpl(MethodImplOptions.PreserveSig)]
		public bool Validate(MainForm form)
		{
			return form.RunValidation();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Refresh()
		{
			this.get_UsageRecord().Refresh();
		}

		[MethodImpl(MethodImplOptions.PreserveSig)]
		public bool IsMachineScope()
		{
			// Runs activation first so that LicenseInfo and Flags are current; the return value of
			// TryActivate2 is ignored here.
			this.TryActivate2();
			if ((int)this.LicenseInfo != BlobReader.ReadInt32(12200))
			{
				return BlobReader.ReadInt32(12204) != 0;
			}
			return ((((int)this.Flags & BlobReader.ReadInt32(12208)) == BlobReader.ReadInt32(12212)) ? 1 : 0) == BlobReader.ReadInt32(12216);
		}

		[MethodImpl(MethodImplOptions.PreserveSig)]
		public bool IsPersistent()
		{
			if ((int)this.Details != 0)
			{
				return BlobReader.ReadInt32(12220) != 0;
			}
			return ((((int)this.Details & BlobReader.ReadInt32(12224)) == BlobReader.ReadInt32(12228)) ? 1 : 0) == BlobReader.ReadInt32(12232);
		}

		public ViewKind ProtectionLevel
		{
			get
			{
				return this.protectionLevel;
			}
			set
			{
				this.protectionLevel = value;
			}
		}

		[MethodImpl(MethodImplOptions.PreserveSig)]
		public string EncryptString(string data)
		{
			byte[] plain = null;
			byte[] digest = null;
			byte[] cipher = null;
			byte[][] parts = null;
			// The pass-through level returns the input unchanged, including null, before the empty
			// check runs.
			if ((int)this.protectionLevel == BlobReader.ReadInt32(12236))
			{
				return data;
			}
			if (CodecUtilities.IsNullOrEmpty(data))
			{
				return string.Empty;
			}
			// DecryptString decodes with the same StaticHolder004 object, so the two methods must
			// use matching conversions.
			plain = SharedHolder20.Call(StaticHolder004.Invoke(), data);
			if ((int)this.protectionLevel == 0)
			{
				// Level zero stores a digest of the plaintext next to the Entropy-keyed ciphertext
				// and joins them into one array. DecryptString splits that array at a fixed
				// offset, so the digest length must match that split point.
				digest = ByteJoiner.Compute(plain, (uint)BlobReader.ReadInt32(12240));
				cipher = CipherHelper.Encrypt(plain, this.Entropy);
				parts = new byte[BlobReader.ReadInt32(12244)][];
				parts[BlobReader.ReadInt32(12248)] = digest;
				parts[BlobReader.ReadInt32(12252)] = cipher;
				byte[] bytes = CodecUtilities.ConcatenateArrays(parts);
				return StaticHolder140.Invoke(bytes);
			}
			// Every other level only complements the bytes; doing this twice restores the original
			// bytes, and DecryptString relies on that.
			CodecUtilities.ComplementBytes(plain);
			return StaticHolder140.Invoke(plain);
		}

		[MethodImpl(MethodImplOptions.PreserveSig)]
		public string DecryptString(string data)
		{
			string result = null;
			byte[] bytes = null;
			byte[] digest = null;
			byte[] cipher = null;
			byte[] plain = null;
			byte[] check = null;
			if ((int)this.protectionLevel == BlobReader.ReadInt32(12256))
			{
				return data;
			}
			if (CodecUtilities.IsNullOrEmpty(data))
			{
				return string.Empty;
			}
			result = null;
			bytes = StaticHolder1113.Invoke(data);
			if ((int)this.protectionLevel == 0)
			{
				// Splits the digest from the ciphertext, decrypts, recomputes the digest and
				// compares the segments. On a mismatch result stays null, so callers get null
				// rather than an empty string.
				CodecUtilities.SplitBytesAt(bytes, out digest, out cipher, BlobReader.ReadInt32(12260));
				plain = CipherHelper.Decrypt(cipher, this.Entropy);
				check = ByteJoiner.Compute(plain, (uint)BlobReader.ReadInt32(12264));
				if (CodecUtilities.SegmentsEqual(digest, BlobReader.ReadInt32(12268), check, BlobReader.ReadInt32(12272), BlobReader.ReadInt32(12276)))
				{
					result = SingletonHolder009.Call(StaticHolder004.Invoke(), plain, BlobReader.ReadInt32(12280), plain.Length);
				}
				return result;
			}
			CodecUtilities.ComplementBytes(bytes);
			return SingletonHolder009.Call(StaticHolder004.Invoke(), bytes, BlobReader.ReadInt32(12284), bytes.Length);
		}

		/// <summary>
		/// Looks for the first separator and fails if it is absent. A second separator splits off
		/// the trailing part into kstr, or kstr is empty if there is none. The leading hive name is
		/// then matched against two spellings for each root and that prefix is stripped. root is
		/// replaced by the subkey that is created or opened. Exceptions fall through to the result
		/// read from BlobReader.
		/// </summary>
		private bool TrySplitRegistryPath(ref RegistryKey root, ref string kstr, string path, bool create)
		{
			int num = 0;
			int num2 = 0;
			try
			{
				num = SingletonHolder012.Call(path, (char)BlobReader.ReadInt32(12128));
				if (num == BlobReader.ReadInt32(12132))
				{
					return BlobReader.ReadInt32(12136) != 0;
				}
				num2 = SingletonHolder012.Call(path, (char)BlobReader.ReadInt32(12140));
				if (num2 == BlobReader.ReadInt32(12144))
				{
					kstr = string.Empty;
				}
				else
				{
					kstr = CheckoutHolder.Call(path, num2 + BlobReader.ReadInt32(12148));
					path = Holder045.Call(path, BlobReader.ReadInt32(12152), num2);
				}
				if (StringEquality.Call(path, StringResources.ReadString(19346)) || StringEquality.Call(path, StringResources.ReadString(19355)))
				{
					root = Registry.LocalMachine;
					path = CheckoutHolder.Call(path, BlobReader.ReadInt32(12156));
				}
				else if (StringEquality.Call(path, StringResources.ReadString(19392)) || StringEquality.Call(path, StringResources.ReadString(19401)))
				{
					root = Registry.ClassesRoot;
					path = CheckoutHolder.Call(path, BlobReader.ReadInt32(12160));
				}
				else if (StringEquality.Call(path, StringResources.ReadString(19436)) || StringEquality.Call(path, StringResources.ReadString(19445)))
				{
					root = Registry.CurrentUser;
					path = CheckoutHolder.Call(path, BlobReader.ReadInt32(12164));
				}
				else if (StringEquality.Call(path, StringResources.ReadString(19480)) || StringEquality.Call(path, StringResources.ReadString(19487)))
				{
					root = Registry.Users;
					path = CheckoutHolder.Call(path, BlobReader.ReadInt32(12168));
				}
				else
				{
					return BlobReader.ReadInt32(12172) != 0;
				}
				if (create)
				{
					root = SingletonHolder132.Call(root, path);
				}
				else
				{
					root = StaticHolder83.Call(root, path, BlobReader.ReadInt32(12176) != 0);
				}
				// Success depends only on whether opening or creating the subkey returned null.
				return ((root == null) ? 1 : 0) == BlobReader.ReadInt32(12180);
			}
			catch
			{
			}
			return BlobReader.ReadInt32(12184) != 0;
		}

		public string AddressText
		{
			get
			{
				if (this.Address == null || Holder108.Call(this.Address) == 0)
				{
					this.Address = this.DecodeSecret();
				}
				return this.Address;
			}
			set
			{
				this.Address = value;
			}
		}

		public string NotesText
		{
			get
			{
				return this.Notes;
			}
			set
			{
				// Rejects an empty value with an exception before any state changes.
				if (CodecUtilities.IsNullOrEmpty(value))
				{
					throw SharedHolder28.Invoke(StringResources.ReadString(19508));
				}
				// Details and LicenseInfo are reset before Refresh2, so the later TryActivate2
				// starts from a known state.
				this.Details = (ActivationError)BlobReader.ReadInt32(12188);
				this.LicenseInfo = (StepKind)BlobReader.ReadInt32(12192);
				this.Refresh2();
				try
				{
					if (value == null)
					{
						value = string.Empty;
					}
					value = SingletonHolder067.Call(value);
					byte[] array = StaticHolder1113.Invoke(value);
					// Entropy and Notes are replaced only when the decoded bytes are non-empty;
					// otherwise the previous Notes value is kept.
					if (!CodecUtilities.IsNullOrEmpty(array))
					{
						this.Entropy = array;
						this.Notes = value;
					}
					// If activation fails, Reset is called; if an exception is thrown, only
					// Entropy is cleared, and Notes may already hold the new value.
					if (!this.TryActivate2())
					{
						this.Reset();
					}
				}
				catch
				{
					this.Entropy = null;
				}
			}
		}

		/// <summary>
		/// Returns a result read from BlobReader for null input, for a length that differs from the
		/// expected one, and for input that fails Base64 decoding.
		/// </summary>
		internal static bool IsValidKeyPath(string path)
		{
			byte[] bytes = null;
			if (path == null)
			{
				return BlobReader.ReadInt32(12288) != 0;
			}
			if (Holder108.Call(path) != BlobReader.ReadInt32(12292))
			{
				return BlobReader.ReadInt32(12296) != 0;
			}
			bytes = CodecUtilities.DecodeBase64(path);
			if (bytes == null)
			{
				return BlobReader.ReadInt32(12300) != 0;
			}
			return BlobReader.ReadInt32(12304) != 0;
		}

		public static bool CheckKeyPath(string path)
		{
			return ActivationRecord.IsValidKeyPath(path);
		}

		[MethodImpl(MethodImplOptions.PreserveSig)]
		public bool CheckAccess(Options required, bool exactMatch)
		{
			// Tries activation only when the record is not yet initialized, and returns a fixed
			// result if that attempt fails.
			if (!this.Initialized && !this.TryActivate2())
			{
				return BlobReader.ReadInt32(12308) != 0;
			}
			if ((int)this.Header == 0)
			{
				return BlobReader.ReadInt32(12312) != 0;
			}
			// When Header has none of the required bits, exactMatch compares the two enum values
			// as integers; otherwise a value from BlobReader decides.
			if ((this.Header & required) == 0)
			{
				if (exactMatch)
				{
					return (int)this.Header > (int)required;
				}
				return BlobReader.ReadInt32(12316) != 0;
			}
			return BlobReader.ReadInt32(12320) != 0;
		}

		[MethodImpl(MethodImplOptions.PreserveSig)]
		public bool CheckFlags(int value)
		{
			// Treats the raw int as Options and takes the exactMatch setting from BlobReader.
			return this.CheckAccess((Options)value, BlobReader.ReadInt32(12324) != 0);
		}
	}
}
