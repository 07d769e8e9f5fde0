/*
 * Declares three enumerations: AccessFlags, a uint bit set with single-bit members plus some named
 * combinations; Options, an int enum whose members are separate powers of two; and LookupMode,
 * three sequential values.
 */
using System;

namespace App
{
	[Flags]
	internal enum AccessFlags : uint
	{
		/// <summary>
		/// Zero has no bits set, so HasFlag(None) returns true for every value; compare with == to
		/// test for None.
		/// </summary>
		None = 0u,
		Read = 1u,
		Write = 2u,
		Execute = 4u,
		/// <summary>
		/// Combines Write (2) and Execute (4): 2 | 4 = 6.
		/// </summary>
		WriteAndExecute = 6u,
		Delete = 8u,
		Create = 16u,
		Append = 32u,
		Share = 64u,
		Hidden = 128u,
		System = 256u,
		Archive = 512u,
		Temporary = 1024u,
		Compressed = 2048u,
		Encrypted = 4096u,
		Offline = 8192u,
		Sparse = 16384u,
		ReparsePoint = 32768u,
		Normal = 65536u,
		Indexed = 131072u,
		Pinned = 262144u,
		Cached = 524288u,
		Locked = 1048576u,
		Mapped = 2097152u,
		Buffered = 4194304u,
		Pooled = 8388608u,
		Shadowed = 16777216u,
		Mirrored = 33554432u,
		Replicated = 67108864u,
		Versioned = 134217728u,
		Tagged = 268435456u,
		Flagged = 536870912u,
		Reserved = 1073741824u,
		Sealed = 2147483648u,
		/// <summary>
		/// Profile members set several bits at once; test them with (value &amp; ProfileA) ==
		/// ProfileA so that every bit is required.
		/// </summary>
		ProfileA = 36352u,
		ProfileB = 302182720u,
		ProfileC = 641728512u,
		ProfileD = 33685760u
	}

	/// <summary>
	/// Members run from bit 0 to bit 30, but without the Flags attribute ToString prints a combined
	/// value as a number, not member names.
	/// </summary>
	internal enum Options
	{
		None = 0,
		Option1 = 1,
		Option2 = 2,
		Option3 = 4,
		Option4 = 8,
		Option5 = 16,
		Option6 = 32,
		Option7 = 64,
		Option8 = 128,
		Option9 = 256,
		Option10 = 512,
		Option11 = 1024,
		Option12 = 2048,
		Option13 = 4096,
		Option14 = 8192,
		Option15 = 16384,
		Option16 = 32768,
		Option17 = 65536,
		Option18 = 131072,
		Option19 = 262144,
		Option20 = 524288,
		Option21 = 1048576,
		Option22 = 2097152,
		Option23 = 4194304,
		Option24 = 8388608,
		Option25 = 16777216,
		Option26 = 33554432,
		Option27 = 67108864,
		Option28 = 134217728,
		Option29 = 268435456,
		Option30 = 536870912,
		Option31 = 1073741824
	}

	/// <summary>
	/// Values are sequential rather than bits, so they are not meant to be combined.
	/// </summary>
	internal enum LookupMode
	{
		Default = 0,
		Alternate = 1,
		Extended = 2
	}
}
