/*
 * Packs a version into one uint: Major in bits 0-3, Minor in bits 4-15 and Patch in bits 16-31.
 * Each setter masks its value to fit, so a Major of 17 is stored as 1. Ordering compares Major,
 * then Minor, then Patch, and equality compares the packed bits.
 */
namespace PriraVio.Utility
{
	public struct Version
	{
		public uint Flags { get; private set; }
		public uint Major
		{
			get { return Flags & 15; }
			set
			{
				Flags &= ~(uint)15;
				value &= 15;
				Flags |= value;
			}
		}
		public uint Minor
		{
			// Shift binds tighter than &, so this masks with 4095 << 4 before shifting down.
			get { return (Flags & 4095 << 4) >> 4; }
			set
			{
				Flags &= ~(uint)(4095 << 4);
				value &= 4095;
				Flags |= value << 4;
			}
		}
		public uint Patch
		{
			get { return (Flags & (uint)65535 << 16) >> 16; }
			set
			{
				Flags &= ~((uint)65535 << 16);
				value &= 65535;
				Flags |= value << 16;
			}
		}

		public Version(uint major, uint minor, uint patch)
		{
			Flags = 0;
			Major = major;
			Minor = minor;
			Patch = patch;
		}

		public Version(uint flags)
		{
			Flags = flags;
		}

		public override string ToString()
		{
			return $"v.{Major}.{Minor}.{Patch}";
		}

		public bool SameVersion(Version version)
		{
			return Major == version.Major && Minor == version.Minor;
		}
		public bool CompatibleVersion(Version version)
		{
			// True when this version is at least as new as the given one by Major and Minor; Patch
			// is ignored.
			return Major > version.Major || Major == version.Major && Minor >= version.Minor;
		}

		public static bool operator <(Version a, Version b)
		{
			return b > a;
		}
		public static bool operator <=(Version a, Version b)
		{
			return b > a || b == a;
		}
		public static bool operator >(Version a, Version b)
		{
			return a.Major > b.Major || a.Major == b.Major && (a.Minor > b.Minor || a.Minor == b.Minor && a.Patch > b.Patch);
		}
		public static bool operator >=(Version a, Version b)
		{
			return a > b || a == b;
		}
		public static bool operator ==(Version a, Version b)
		{
			return a.Flags == b.Flags;
		}
		public static bool operator !=(Version a, Version b)
		{
			return a.Flags != b.Flags;
		}
	}
}
