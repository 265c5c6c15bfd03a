// Stand-in for Stem (audio): ID, the reference to a sound or music item of a bank.
using System;

namespace Stem
{
    /// <summary>
    /// Names a sound of a bank. A class here (callers compare it with null); null counts as None,
    /// as the default of a serialized ID would.
    /// </summary>
    [Serializable]
    public sealed class ID : IEquatable<ID>
    {
        public static readonly ID None = new ID(string.Empty);

        public ID(string name)
        {
            Name = name ?? string.Empty;
        }

        public string Name { get; }

        public bool Equals(ID other)
        {
            return string.Equals(Name, other?.Name ?? string.Empty, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is ID other && Equals(other);
        }

        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(Name);
        }

        public override string ToString()
        {
            return Name;
        }

        public static bool operator ==(ID a, ID b)
        {
            return (a?.Name ?? string.Empty) == (b?.Name ?? string.Empty);
        }

        public static bool operator !=(ID a, ID b)
        {
            return !(a == b);
        }
    }
}
