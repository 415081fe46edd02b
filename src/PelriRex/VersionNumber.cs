/*
 * Represents an add-on version as a major and minor number plus a flag telling whether the package
 * bundles its externals. Parse builds instances from dotted text, and ToString renders them
 * plainly or with an externals marker. Every comparison, operator and Equals funnels into the
 * private instance Compare. It orders plain numbers when the externals flags match, and otherwise
 * ranks by major number, then known flags above unknown and WITH above WITHOUT. Instances are
 * immutable.
 */
using System;

namespace PelriRex
{
  public class VersionNumber : IComparable, IFormattable
  {
    #region Constants
    private const string UNKNOWN_EXTERNALS_STR = "?";
    private const string WITH_EXTERNALS_STR = "+";
    private const string WITHOUT_EXTERNALS_STR = "-";
    #endregion

    #region Enumerations
    public enum ExternalsType
    {
      WITH = 0,
      WITHOUT = 1,
      UNKNOWN = 2
    };

    public enum StabilityType
    {
      STABLE = 0,
      UNSTABLE = 1,
      UNKNOWN = 2
    };
    #endregion

    #region Fields
    private readonly int _Major;
    private readonly int _Minor;
    private readonly ExternalsType _Externals = ExternalsType.UNKNOWN;

    /// <summary>
    /// Indexed by the ExternalsType value, so the array order must follow the enum order: WITH,
    /// WITHOUT, UNKNOWN.
    /// </summary>
    static readonly string[] EXT_STRS = { WITH_EXTERNALS_STR, WITHOUT_EXTERNALS_STR, UNKNOWN_EXTERNALS_STR };
    #endregion

    #region Static Methods
    public static readonly VersionNumber NO_VERSION = new VersionNumber(0, 0);

    private enum compare
    {
      LESSER = 0x00,
      GREATER = 0x01,
      EQUAL = 0x02
    }

    private static compare Compare(int v1, int v2)
    {
      if (v1 > v2)
        return compare.GREATER;
      else if (v1 < v2)
        return compare.LESSER;
      else
        return compare.EQUAL;
    }
    #endregion

    #region Operators
    public static bool operator ==(VersionNumber a, VersionNumber b)
    {
      // Two nulls are equal; a null b counts as lesser.
      return object.ReferenceEquals(a, null) ? object.ReferenceEquals(b, null) : a.Compare(b) == compare.EQUAL;
    }

    public static bool operator >(VersionNumber a, VersionNumber b)
    {
      return a.Compare(b) == compare.GREATER;
    }

    public static bool operator !=(VersionNumber a, VersionNumber b)
    {
      return !(a == b);
    }

    public static bool operator <(VersionNumber a, VersionNumber b)
    {
      return a.Compare(b) == compare.LESSER;
    }
    #endregion

    #region Properties
    public ExternalsType Externals
    {
      get
      {
        return _Externals;
      }
    }

    public int Major
    {
      get
      {
        return _Major;
      }
    }

    public int Minor
    {
      get
      {
        return _Minor;
      }
    }
    #endregion

    #region Constructor
    public VersionNumber(ExternalsType Externals, int Major, int Minor)
    {
      _Major = Major;
      _Minor = Minor;
      _Externals = Externals;
    }
    public VersionNumber(int Major) : this(ExternalsType.UNKNOWN, Major, 0) { }
    public VersionNumber(int Major, int Minor) : this(ExternalsType.UNKNOWN, Major, Minor) { }
    #endregion

    #region Public Methods
    public int CompareTo(object obj)
    {
      VersionNumber with = obj as VersionNumber;
      // Anything that is not a VersionNumber, including null, sorts before this instance.
      if (!object.ReferenceEquals(with, null))
      {
        compare v = Compare(with);
        if (v == compare.GREATER)
          return 1;
        else if (v == compare.LESSER)
          return -1;
        else
          return 0;
      }
      else
        return 1;
    }

    public string ToString(string format, IFormatProvider fp)
    {
      if (format == null)
      {
        // A zero minor is dropped, so 3.0 prints as 3.
        if (_Minor > 0)
        {
          return string.Format("{0}.{1}", _Major, _Minor);
        }
        else
        {
          return string.Format("{0}", _Major);
        }
      }
      else if (format == "e")
      {
        // A zero major, as in NO_VERSION, renders as n/a in both marker formats.
        if (_Major == 0)
        {
          return "n/a";
        }
        if (_Minor > 0)
        {
          // For 3.2 with WITHOUT externals this yields -3.2.
          return string.Format("{2}{0}.{1}", _Major, _Minor, EXT_STRS[(int)_Externals]);
        }
        else
        {
          return string.Format("{1}{0}", _Major, EXT_STRS[(int)_Externals]);
        }
      }
      else if (format == "E")
      {
        if (_Major == 0)
        {
          return "n/a";
        }
        if (_Minor > 0)
        {
          // Uses the enum name, giving for example WITH Externals 3.2.
          return string.Format("{2} Externals {0}.{1}", _Major, _Minor, _Externals);
        }
        else
        {
          return string.Format("{1} Externals {0}", _Major, _Externals);
        }
      }
      else
      {
        throw (new FormatException(string.Format("Invalid format string: '{0}'.", format)));
      }
    }

    public override bool Equals(object o)
    {
      VersionNumber with = o as VersionNumber;
      // Equal only when the externals flags match, because the mixed-flag path of Compare never
      // returns EQUAL.
      return !object.ReferenceEquals(with, null) && (Compare(with) == compare.EQUAL);
    }

    public override int GetHashCode()
    {
      // Packs externals into bits 30 and up, major from bit 14 and minor in the low bits; for
      // example WITHOUT 5.3 gives 1073741824 + 81920 + 3.
      return (int)_Externals << 30 | _Major << 14 | _Minor;
    }

    public static VersionNumber Parse(string s)
    {
      return Parse(s, ExternalsType.UNKNOWN);
    }


    public static VersionNumber Parse(string s, ExternalsType ext)
    {
      int minor = 0;
      int major = 0;
      char[] separators = { '.' };
      // Only the first two dot-separated parts are used, so 2.5.1 parses as 2.5; a non-numeric or
      // empty part makes int.Parse throw FormatException.
      string[] split = s.Split(separators);
      if (split.GetLength(0) > 0)
      {
        int i = split.GetLowerBound(0);
        major = int.Parse(split[i]);

        if (split.GetLength(0) > 1)
        {
          minor = int.Parse(split[++i]);
        }
      }
      return new VersionNumber(ext, major, minor);
    }

    public override string ToString()
    {
      return ToString(null, null);
    }
    #endregion

    #region Logic
    private compare Compare(VersionNumber with)
    {
      if (object.ReferenceEquals(with, null))
        return compare.GREATER;
      if (_Externals == with._Externals)
        return CompareNumber(with);

      // Mixed flags compare majors only, so minors are ignored: 3.9 UNKNOWN against 3.1 WITH
      // reaches the tie-break below.
      compare v = Compare(_Major, with._Major);
      if (v == compare.EQUAL)
      {
        // On a major tie the version with a known flag ranks higher, and WITH ranks above WITHOUT;
        // for example 3.1 WITH against 3.9 UNKNOWN gives GREATER.
        if (with._Externals == ExternalsType.UNKNOWN)
        {
          v = compare.GREATER;
        }
        else if (_Externals == ExternalsType.UNKNOWN)
        {
          v = compare.LESSER;
        }
        else
        {
          v = _Externals == ExternalsType.WITH ? compare.GREATER : compare.LESSER;
        }
      }

      return v;
    }

    private compare CompareNumber(VersionNumber with)
    {
      compare v = Compare(_Major, with._Major);
      if (v == compare.EQUAL)
      {
        v = Compare(_Minor, with._Minor);
      }
      return v;
    }
    #endregion
  }
}
