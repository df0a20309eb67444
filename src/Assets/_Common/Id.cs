using System;

namespace Assets._Common
{
    /// <summary>
    /// A data id (item, skill, synergy...) held as its string value. Two ids are equal when their
    /// values are, so ids read from data and from the network compare equal.
    /// </summary>
    [Serializable]
    public class Id : IEquatable<Id>
    {
        public string Value;

        public Id()
        {
        }

        public Id(string value)
        {
            Value = value;
        }

        public bool Equals(Id other)
        {
            return !ReferenceEquals(other, null) && string.Equals(Value, other.Value);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Id);
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : Value.GetHashCode();
        }

        public static bool operator ==(Id a, Id b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            return !ReferenceEquals(a, null) && a.Equals(b);
        }

        public static bool operator !=(Id a, Id b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return Value ?? string.Empty;
        }
    }
}
