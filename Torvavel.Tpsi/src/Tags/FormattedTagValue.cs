/*
 * Holds a tag reading as display text, an optional unit, a single-precision number and the tag
 * name, as an immutable record. Ordering is handed to Comparers.TagRegistry, while equality and
 * hashing are written out here over all four fields. The two Equals paths differ on NaN: the typed
 * overload counts two NaN values as equal, but the comparer overload uses == on the floats, and
 * under == NaN equals nothing. Hash and equality cover the same fields, so records that are equal
 * under the typed Equals hash alike.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
namespace Torvavel.Tpsi.Tags
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FormattedTagValue : IEquatable<FormattedTagValue>, IStructuralEquatable, IComparable<FormattedTagValue>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string valueText;
        /// <summary>
        /// F# represents None as null at run time, so a value with no unit holds null here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> unitOption;
        /// <summary>
        /// Equality compares this number exactly, and under == -0.0f equals 0.0f.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal float numericValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string tagName;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string ValueText
        {
            get
            {
                return this.valueText;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpOption<string> Unit
        {
            get
            {
                return this.unitOption;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public float Value
        {
            get
            {
                return this.numericValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string Name
        {
            get
            {
                return this.tagName;
            }
        }

        /// <summary>
        /// Nothing is checked. The text and name may be null, and the text need not match the
        /// number, because equality treats them as separate fields.
        /// </summary>
        public FormattedTagValue(string valueText, FSharpOption<string> unit, float value, string name)
        {
            this.valueText = valueText;
            this.unitOption = unit;
            this.numericValue = value;
            this.tagName = name;
        }

        public override string ToString()
        {
            // %+A prints all four fields by name through F# structured formatting.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FormattedTagValue, string>>(new PrintfFormat<FSharpFunc<FormattedTagValue, string>, Microsoft.FSharp.Core.Unit, string, string, FormattedTagValue>("%+A")).Invoke(this);
        }

        public int CompareTo(FormattedTagValue obj)
        {
            if(this == null)
            {
                return (!(obj == null)) ? -1 : 0;
            }
            else if(obj != null)
            {
                // Comparers.TagRegistry alone decides the order of two non-null values, and its
                // last argument is passed as null.
                return Comparers.TagRegistry.CompareFormattedTagValues(this, obj, null);
            }
            else
            {
                return 1;
            }
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object of another type, while null
            // becomes a null record and yields 1.
            return this.CompareTo((FormattedTagValue) obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            FormattedTagValue other = (FormattedTagValue) obj;
            if(this == null)
            {
                return ((FormattedTagValue) obj != null) ? -1 : 0;
            }
            else if((FormattedTagValue) obj != null)
            {
                // Passes the caller's comparer through, so nested comparisons follow it.
                return Comparers.TagRegistry.CompareFormattedTagValuesWith(comp, this, other, null);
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
            // Fields are folded in reverse of their declared order: name, number, unit, then text.
            // A null string adds 0 instead of a string hash.
            int num = 0;
            int num2 = -1640531527;
            string name = this.tagName;
            int num3 = (name != null) ? EqualityComparer<string>.Default.GetHashCode(name) : 0;
            int num4 = num2 + (num3 + ((num << 6) + (num >> 2)));
            int num5 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<float>(comp, this.numericValue) + ((num4 << 6) + (num4 >> 2)));
            int num6 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.unitOption) + ((num5 << 6) + (num5 >> 2)));
            int num7 = -1640531527;
            string text = this.valueText;
            int num8 = (text != null) ? EqualityComparer<string>.Default.GetHashCode(text) : 0;
            // Shifts on a negative total are arithmetic and the additions wrap, so any int,
            // negative included, can come out.
            return num7 + (num8 + ((num6 << 6) + (num6 >> 2)));
        }

        public override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if(this == null)
            {
                return obj == null;
            }
            FormattedTagValue other = obj as FormattedTagValue;
            if(other != null)
            {
                // Text and unit must match before the number is examined. String equality here is
                // ordinal and case-sensitive, so "5 A" and "5 a" differ.
                if(EqualityComparer<string>.Default.Equals(this.valueText, other.valueText) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.unitOption, other.unitOption))
                {
                    // Plain == on floats, so a NaN number makes this record unequal even to itself
                    // on this path.
                    if(this.numericValue == other.numericValue)
                    {
                        return EqualityComparer<string>.Default.Equals(this.tagName, other.tagName);
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        public bool Equals(FormattedTagValue obj)
        {
            if(this == null)
            {
                return obj == null;
            }
            else if(obj != null)
            {
                if(EqualityComparer<string>.Default.Equals(this.valueText, obj.valueText) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.unitOption, obj.unitOption))
                {
                    // NaN paired with NaN counts as equal here, which keeps a record holding NaN
                    // equal to itself through IEquatable and findable as a key.
                    if((float.IsNaN(this.numericValue) && float.IsNaN(obj.numericValue)) || this.numericValue == obj.numericValue)
                    {
                        return EqualityComparer<string>.Default.Equals(this.tagName, obj.tagName);
                    }
                    return false;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        public override bool Equals(object obj)
        {
            // Null and objects of other types return false without reaching the typed overload.
            FormattedTagValue other = obj as FormattedTagValue;
            if(other != null)
            {
                return this.Equals(other);
            }
            return false;
        }
    }
}
