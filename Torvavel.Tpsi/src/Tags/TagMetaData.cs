/*
 * Pairs two XML strings, one describing tags and one describing constants, as an immutable record
 * with equality, hashing and ordering. The XML is held as text and never parsed. Comparison and
 * equality work on the raw characters, so documents that differ only in whitespace or attribute
 * order count as different. Ordering is ordinal on the tags XML, with the constants XML as
 * tie-breaker. Equality and hashing use the same two strings.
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
    public sealed class TagMetaData : IEquatable<TagMetaData>, IStructuralEquatable, IComparable<TagMetaData>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Stored as plain text, and nothing checks that it is well-formed XML.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string tagsXml;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string constantsXml;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string TagsXml
        {
            get
            {
                return this.tagsXml;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string ConstantsXml
        {
            get
            {
                return this.constantsXml;
            }
        }

        /// <summary>
        /// Both arguments are stored as given. Null is accepted, and ordinal comparison places null
        /// before any string.
        /// </summary>
        public TagMetaData(string tagsXml, string constantsXml)
        {
            this.tagsXml = tagsXml;
            this.constantsXml = constantsXml;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TagMetaData, string>>(new PrintfFormat<FSharpFunc<TagMetaData, string>, Unit, string, string, TagMetaData>("%+A")).Invoke(this);
        }

        public int CompareTo(TagMetaData obj)
        {
            if(this == null)
            {
                return (!(obj == null)) ? -1 : 0;
            }
            else if(obj != null)
            {
                int num;
                IComparer comparer = LanguagePrimitives.GenericComparer;
                // Ordinal comparison goes by UTF-16 code units and ignores culture, so "B" sorts
                // before "a" because 66 < 97. The result can be any magnitude, not only -1, 0 or
                // 1, so callers should test only its sign.
                num = string.CompareOrdinal(this.tagsXml, obj.tagsXml);
                if(num < 0)
                {
                    return num;
                }
                if(num > 0)
                {
                    return num;
                }
                comparer = LanguagePrimitives.GenericComparer;
                // Reached only when the tags XML is equal, so the constants XML breaks the tie.
                return string.CompareOrdinal(this.constantsXml, obj.constantsXml);
            }
            else
            {
                return 1;
            }
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object of another type, while null
            // yields 1.
            return this.CompareTo((TagMetaData) obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            TagMetaData md = (TagMetaData) obj;
            if(this == null)
            {
                return ((TagMetaData) obj != null) ? -1 : 0;
            }
            else if((TagMetaData) obj != null)
            {
                // Uses the same ordinal order as CompareTo(TagMetaData), so both paths sort
                // records alike.
                int num = string.CompareOrdinal(this.tagsXml, md.tagsXml);
                if(num < 0)
                {
                    return num;
                }
                if(num > 0)
                {
                    return num;
                }
                return string.CompareOrdinal(this.constantsXml, md.constantsXml);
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
            // The constants XML is hashed first and the tags XML last, and a null string adds 0.
            int num = 0;
            int num2 = -1640531527;
            string constants = this.constantsXml;
            int num3 = (constants != null) ? EqualityComparer<string>.Default.GetHashCode(constants) : 0;
            int num4 = num2 + (num3 + ((num << 6) + (num >> 2)));
            int num5 = -1640531527;
            string tags = this.tagsXml;
            int num6 = (tags != null) ? EqualityComparer<string>.Default.GetHashCode(tags) : 0;
            return num5 + (num6 + ((num4 << 6) + (num4 >> 2)));
        }

        public override int GetHashCode()
        {
            // The comparer matches the ordinal string hash used inside, so the hash stays
            // consistent with Equals.
            return this.GetHashCode((IEqualityComparer) LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if(this == null)
            {
                return obj == null;
            }
            TagMetaData other = obj as TagMetaData;
            if(other != null)
            {
                // Ordinal, case-sensitive string equality matches the ordinal ordering, so equal
                // records compare as 0 and hash alike.
                return EqualityComparer<string>.Default.Equals(this.tagsXml, other.tagsXml) && EqualityComparer<string>.Default.Equals(this.constantsXml, other.constantsXml);
            }
            return false;
        }

        public bool Equals(TagMetaData obj)
        {
            if(this == null)
            {
                return obj == null;
            }
            else if(obj != null)
            {
                return EqualityComparer<string>.Default.Equals(this.tagsXml, obj.tagsXml) && EqualityComparer<string>.Default.Equals(this.constantsXml, obj.constantsXml);
            }
            else
            {
                return false;
            }
        }

        public override bool Equals(object obj)
        {
            // Null and objects of other types are unequal.
            TagMetaData other = obj as TagMetaData;
            if(other != null)
            {
                return this.Equals(other);
            }
            return false;
        }
    }
}
