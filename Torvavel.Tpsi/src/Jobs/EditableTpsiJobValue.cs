/*
 * Defines serializable data carriers for editable job values and for rules that govern how a value
 * may change. EditableTpsiJobValue holds the name, integer id and read-only flag shared by every
 * value kind. Its subclasses add an enum selection, a number with unit, format and enum map, or a
 * plain string. TpsiJobValueChangeRule holds only the id of its target value, and its subclasses
 * add a fixed step, a format pattern, a range, or interpolation reference points. Each type is
 * filled once through its constructor and exposes read-only properties over internal fields, and
 * RefPoint adds structural equality, hashing and ordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Torvavel.Tpsi.Jobs
{
    /// <summary>
    /// Base of the editable value kinds; name, id and read-only flag are stored as given, with no
    /// null or range check.
    /// </summary>
    [Serializable]
    public class EditableTpsiJobValue
    {
        internal string ValueName;
        internal int ValueKey;
        internal bool ReadOnlyFlag;

        public EditableTpsiJobValue(string name, int valueId, bool isReadOnly)
        {
            ValueName = name;
            ValueKey = valueId;
            ReadOnlyFlag = isReadOnly;
        }

        public string Name => ValueName;
        public int ValueId => ValueKey;
        public bool IsReadOnly => ReadOnlyFlag;
    }

    [Serializable]
    public class EnumEditableTpsiJobValue : EditableTpsiJobValue
    {
        /// <summary>
        /// The map reference is stored as passed, not copied, so later changes by the caller show
        /// through EnumValues; SelectedEnumId is not checked against it.
        /// </summary>
        internal IReadOnlyDictionary<string, string> EnumValueMap;
        internal string SelectedEnumId;

        public EnumEditableTpsiJobValue(string name, int valueId, bool isReadOnly, IReadOnlyDictionary<string, string> enumValues, string selectedId)
            : base(name, valueId, isReadOnly)
        {
            EnumValueMap = enumValues;
            SelectedEnumId = selectedId;
        }

        public IReadOnlyDictionary<string, string> EnumValues => EnumValueMap;
        public string SelectedId => SelectedEnumId;
    }

    [Serializable]
    public class NumericEnumEditableTpsiJobValue : EditableTpsiJobValue
    {
        /// <summary>
        /// Holds a number alongside a chosen enum text, unit, format string and enum map, all
        /// stored as given and none validated against the others.
        /// </summary>
        internal float NumericAmount;
        internal string SelectedEnumText;
        internal string UnitSymbol;
        internal string FormatString;
        internal IReadOnlyDictionary<string, string> EnumLookup;

        public NumericEnumEditableTpsiJobValue(string name, int valueId, bool isReadOnly, float numericValue, string selectedEnumValue, string unit, string valueFormat, IReadOnlyDictionary<string, string> enumValues)
            : base(name, valueId, isReadOnly)
        {
            NumericAmount = numericValue;
            SelectedEnumText = selectedEnumValue;
            UnitSymbol = unit;
            FormatString = valueFormat;
            EnumLookup = enumValues;
        }

        public float NumericValue => NumericAmount;
        public string SelectedEnumValue => SelectedEnumText;
        public string Unit => UnitSymbol;
        public string ValueFormat => FormatString;
        public IReadOnlyDictionary<string, string> EnumValues => EnumLookup;
    }

    [Serializable]
    public class StringEditableTpsiJobValue : EditableTpsiJobValue
    {
        internal string TextValue;

        public StringEditableTpsiJobValue(string name, int valueId, bool isReadOnly, string stringValue)
            : base(name, valueId, isReadOnly)
        {
            TextValue = stringValue;
        }

        public string StringValue => TextValue;
    }

    [Serializable]
    public class TpsiJobValueChangeRule
    {
        /// <summary>
        /// A rule refers to its target only through this integer id and holds no reference to a
        /// value object.
        /// </summary>
        internal int TargetValueId;

        public TpsiJobValueChangeRule(int id)
        {
            TargetValueId = id;
        }

        public int ValueId => TargetValueId;
    }

    /// <summary>
    /// Represents a change rule by which the value's increment is changed with a fixed step.
    /// </summary>
    /// <param name="minValue">The miniumum value</param>
    /// <param name="maxValue">The max value</param>
    /// <param name="step">The step-width length</param>
    [Serializable]
    public class FixedStepChangeRule : TpsiJobValueChangeRule
    {
        /// <summary>
        /// Bounds and step are stored as given; nothing here checks that the minimum is below the
        /// maximum or that the step is positive.
        /// </summary>
        internal float LowerBound;
        internal float UpperBound;
        internal float StepSize;

        public FixedStepChangeRule(int valueId, float minValue, float maxValue, float step)
            : base(valueId)
        {
            LowerBound = minValue;
            UpperBound = maxValue;
            StepSize = step;
        }

        public float MinValue => LowerBound;
        public float MaxValue => UpperBound;
        public float Step => StepSize;
    }

    [Serializable]
    public class FormatChangeRule : TpsiJobValueChangeRule
    {
        internal string FormatPattern;

        public FormatChangeRule(int valueId, string format)
            : base(valueId)
        {
            FormatPattern = format;
        }

        public string Format => FormatPattern;
    }

    [Serializable]
    public class RangeConstraintChangeRule : TpsiJobValueChangeRule
    {
        /// <summary>
        /// Same bound pair as FixedStepChangeRule without a step width; neither bound is validated.
        /// </summary>
        internal float LowerBound;
        internal float UpperBound;

        public RangeConstraintChangeRule(int valueId, float minValue, float maxValue)
            : base(valueId)
        {
            LowerBound = minValue;
            UpperBound = maxValue;
        }

        public float MinValue => LowerBound;
        public float MaxValue => UpperBound;
    }

    /// <summary>
    /// Represents a reference point for a linear interpolation.
    /// </summary>
    [Serializable]
    public sealed class RefPoint<T> : IEquatable<RefPoint<T>>, IStructuralEquatable, IComparable<RefPoint<T>>, IComparable, IStructuralComparable
    {
        internal T XValue;
        internal T YValue;

        public T X => XValue;
        public T Y => YValue;

        public RefPoint(T x, T y)
        {
            XValue = x;
            YValue = y;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<RefPoint<T>, string>, Unit, string, string, RefPoint<T>>("%+A")).Invoke(this);
        }

        public int CompareTo(RefPoint<T> obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            // A null argument casts to a null RefPoint and, through the overloads, ends up
            // returning 1.
            return CompareTo((RefPoint<T>)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // Orders by X first and consults Y only on a tie, both through the supplied comparer,
            // so (1, 5) sorts before (2, 0) and (1, 0) before (1, 5). A null argument ranks this
            // point higher, while an object of another type makes the cast throw
            // InvalidCastException.
            var other = (RefPoint<T>)obj;
            if (other == null)
                return 1;
            int result = LanguagePrimitives.GenericComparisonWithComparer(comp, XValue, other.XValue);
            if (result != 0)
                return result;
            return LanguagePrimitives.GenericComparisonWithComparer(comp, YValue, other.YValue);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Mixes Y first, then X, into a running hash: each step adds the element hash plus the
            // previous hash shifted left by 6 and right by 2 to a fixed constant. Starting from 0,
            // the first step yields the constant plus Y's hash.
            hash = -1640531527 + (LanguagePrimitives.GenericHashWithComparer(comp, YValue) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.GenericHashWithComparer(comp, XValue) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as RefPoint<T>;
            if (other == null)
                return false;
            return LanguagePrimitives.GenericEqualityWithComparer(comp, XValue, other.XValue)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, YValue, other.YValue);
        }

        public bool Equals(RefPoint<T> obj)
        {
            if (obj == null)
                return false;
            // Uses F# ER equality, under which a float NaN equals itself, whereas the overload
            // above defers to whatever comparer is passed in.
            return LanguagePrimitives.GenericEqualityER(XValue, obj.XValue)
                && LanguagePrimitives.GenericEqualityER(YValue, obj.YValue);
        }

        public override bool Equals(object obj)
        {
            var other = obj as RefPoint<T>;
            return other != null && Equals(other);
        }
    }

    [Serializable]
    public class InterpolationChangeRule : TpsiJobValueChangeRule
    {
        /// <summary>
        /// The caller's array is kept as is, not copied or sorted here; RefPoint's X-then-Y
        /// ordering lets callers sort it with Array.Sort.
        /// </summary>
        internal RefPoint<float>[] ReferencePoints;

        public InterpolationChangeRule(int valueId, RefPoint<float>[] refPoints)
            : base(valueId)
        {
            ReferencePoints = refPoints;
        }

        public RefPoint<float>[] RefPoints => ReferencePoints;
    }
}
