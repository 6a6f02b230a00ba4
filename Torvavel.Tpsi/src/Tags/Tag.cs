/*
 * Holds one numbered tag paired with a value of any type as an immutable record, with equality,
 * hashing and ordering so tags can serve as dictionary keys or be sorted. Ordering and equality
 * look at the number first and only look at the value when the numbers match. The value goes
 * through F# generic comparison and equality, so ordering tags needs a value type that supports
 * comparison. Hashing folds in the same two fields, so equal tags hash alike.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
namespace Torvavel.Tpsi.Tags
{
    /// <summary>
    /// Both fields are set only in the constructor shown here and are exposed through read-only
    /// properties.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Tag<a> : IEquatable<Tag<a>>, IStructuralEquatable, IComparable<Tag<a>>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int number;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal a tagValue;

        /// <summary>
        /// Field index 0 puts Number first in F# record order, which %+A printing and F# reflection
        /// follow.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int Number
        {
            get
            {
                return this.number;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public a Value
        {
            get
            {
                return this.tagValue;
            }
        }

        /// <summary>
        /// Nothing is validated: zero or negative numbers and a null value of a reference type are
        /// stored as given.
        /// </summary>
        public Tag(int number, a value)
        {
            this.number = number;
            this.tagValue = value;
        }

        public override string ToString()
        {
            // %+A prints the record through F# structured formatting, listing Number and Value by
            // name.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Tag<a>, string>, Unit, string, string, Tag<a>>("%+A")).Invoke(this);
        }

        public int CompareTo(Tag<a> obj)
        {
            if(this == null)
            {
                return (!(obj == null)) ? -1 : 0;
            }
            else if(obj != null)
            {
                int num;
                IComparer comparer;
                int num2 = this.number;
                int rightVal = obj.number;
                // The three-way test avoids subtraction, so a pair such as int.MinValue and 1
                // cannot overflow into the wrong sign.
                if(num2 < rightVal)
                {
                    num = -1;
                }
                else
                {
                    num = (num2 > rightVal) ? 1 : 0;
                }
                int num3 = num;
                if(num3 < 0)
                {
                    return num3;
                }
                if(num3 > 0)
                {
                    return num3;
                }
                // The value only breaks ties, e.g. (3,"b") against (3,"a") is positive, while
                // (2,"z") against (3,"a") returns -1 without the values being looked at.
                comparer = LanguagePrimitives.GenericComparer;
                a leftVal = this.tagValue;
                a a2 = obj.tagValue;
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comparer, leftVal, a2);
            }
            else
            {
                // Any non-null tag sorts after null.
                return 1;
            }
        }

        public int CompareTo(object obj)
        {
            // An object of another type makes the cast throw InvalidCastException, while a null
            // argument becomes a null Tag and yields 1.
            return this.CompareTo((Tag<a>) obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            Tag<a> other = (Tag<a>) obj;
            if(this == null)
            {
                return ((Tag<a>) obj != null) ? -1 : 0;
            }
            else if((Tag<a>) obj != null)
            {
                int num;
                int num2 = this.number;
                int rightVal = other.number;
                if(num2 < rightVal)
                {
                    num = -1;
                }
                else
                {
                    num = (num2 > rightVal) ? 1 : 0;
                }
                int num3 = num;
                if(num3 < 0)
                {
                    return num3;
                }
                if(num3 > 0)
                {
                    return num3;
                }
                a leftVal = this.tagValue;
                a a2 = other.tagValue;
                // Gives the same order as CompareTo(Tag), except that the supplied comparer orders
                // the values, so structural comparison controls nested comparisons.
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comp, leftVal, a2);
            }
            else
            {
                return 1;
            }
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if(this == null)
            {
                return 0;
            }
            // The value is hashed first and the number last. Each step adds a fixed constant, the
            // field hash and the previous total shifted left by 6 and right by 2, and int overflow
            // wraps silently.
            int num = 0;
            int num2 = -1640531527;
            a value = this.tagValue;
            int num3 = num2 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, value) + ((num << 6) + (num >> 2)));
            int num4 = -1640531527;
            int num5 = this.number;
            return num4 + (num5 + ((num3 << 6) + (num3 >> 2)));
        }

        public override int GetHashCode()
        {
            // Uses the F# generic equality comparer so the hash agrees with Equals(Tag).
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if(this == null)
            {
                return obj == null;
            }
            Tag<a> other = obj as Tag<a>;
            if(other != null)
            {
                // Short-circuits: the value is compared only when the numbers match.
                return (this.number == other.number) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, this.tagValue, other.tagValue);
            }
            return false;
        }

        public bool Equals(Tag<a> obj)
        {
            if(this == null)
            {
                return obj == null;
            }
            else if(obj != null)
            {
                // ER equality counts a NaN value as equal to itself, so a tag holding NaN equals
                // its own copy and can still be found as a key.
                return (this.number == obj.number) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a>(this.tagValue, obj.tagValue);
            }
            else
            {
                return false;
            }
        }

        public override bool Equals(object obj)
        {
            // Null and objects of any other type are unequal.
            Tag<a> other = obj as Tag<a>;
            if(other != null)
            {
                return this.Equals(other);
            }
            return false;
        }
    }
}
