/*
 * Defines a serializable job list made of a stamp integer and an array of entries, each entry
 * carrying a number, name and revision. Both types compare, hash and test equality over all their
 * fields, with the entry array handled by F# generic helpers, so two lists with equal stamps and
 * element-wise equal entries are equal and share a hash. Ordering puts the stamp first, and each
 * entry orders by number, then name, then revision.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Torvavel.Tpsi.Jobs
{
    [Serializable]
    public sealed class JobList : IEquatable<JobList>, IStructuralEquatable, IComparable<JobList>, IComparable, IStructuralComparable
    {
        internal int StampValue;
        /// <summary>
        /// The array reference is kept as passed, so the caller can still change its elements after
        /// construction, which changes this list's equality and hash.
        /// </summary>
        internal JobListEntry[] JobEntries;

        public int Stamp => StampValue;
        public JobListEntry[] Jobs => JobEntries;

        public JobList(int stamp, JobListEntry[] jobs)
        {
            StampValue = stamp;
            JobEntries = jobs;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<JobList, string>, Unit, string, string, JobList>("%+A")).Invoke(this);
        }

        public int CompareTo(JobList obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((JobList)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (JobList)obj;
            if (other == null)
                return 1;
            // The stamp decides first, and the entry arrays are compared through the supplied
            // comparer only when stamps match, so a list with stamp 3 sorts before one with stamp
            // 4 whatever their entries.
            int result = StampValue.CompareTo(other.StampValue);
            if (result != 0)
                return result;
            return LanguagePrimitives.GenericComparisonWithComparer(comp, JobEntries, other.JobEntries);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Hashes the entry array first and mixes the stamp in last, using the same
            // shift-and-add step as the entries' own hash.
            hash = -1640531527 + (LanguagePrimitives.GenericHashWithComparer(comp, JobEntries) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (StampValue + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as JobList;
            if (other == null)
                return false;
            // The stamp is checked first, so the arrays are walked only when stamps match.
            return StampValue == other.StampValue
                && LanguagePrimitives.GenericEqualityWithComparer(comp, JobEntries, other.JobEntries);
        }

        public bool Equals(JobList obj)
        {
            if (obj == null)
                return false;
            return StampValue == obj.StampValue
                && LanguagePrimitives.GenericEqualityER(JobEntries, obj.JobEntries);
        }

        public override bool Equals(object obj)
        {
            var other = obj as JobList;
            return other != null && Equals(other);
        }
    }

    [Serializable]
    public sealed class JobListEntry : IEquatable<JobListEntry>, IStructuralEquatable, IComparable<JobListEntry>, IComparable, IStructuralComparable
    {
        internal int EntryNumber;
        internal string EntryName;
        internal int EntryRevision;

        public int Number => EntryNumber;
        public string Name => EntryName;
        public int Revision => EntryRevision;

        public JobListEntry(int number, string name, int revision)
        {
            EntryNumber = number;
            EntryName = name;
            EntryRevision = revision;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<JobListEntry, string>, Unit, string, string, JobListEntry>("%+A")).Invoke(this);
        }

        public int CompareTo(JobListEntry obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((JobListEntry)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (JobListEntry)obj;
            if (other == null)
                return 1;
            // Entry (1, "A", 2) sorts before (1, "B", 0): numbers tie, the ordinal name comparison
            // decides, and the revision is never reached. Ordinal comparison goes by character
            // codes, so "Z" sorts before "a", and a null name sorts before any non-null one.
            int result = EntryNumber.CompareTo(other.EntryNumber);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(EntryName, other.EntryName);
            if (result != 0)
                return result;
            return EntryRevision.CompareTo(other.EntryRevision);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // With revision 2 the first step gives the constant plus 2, since both shifts of the
            // starting 0 are 0; a null name adds 0 instead of a string hash. The comparer argument
            // is not used, so this matches the parameterless GetHashCode.
            hash = -1640531527 + (EntryRevision + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((EntryName != null ? EntryName.GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (EntryNumber + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Defers to the typed overload, so the comparer plays no part and any object that is
            // not an entry yields false.
            return Equals(obj as JobListEntry);
        }

        public bool Equals(JobListEntry obj)
        {
            if (obj == null)
                return false;
            return EntryNumber == obj.EntryNumber
                && string.Equals(EntryName, obj.EntryName)
                && EntryRevision == obj.EntryRevision;
        }

        public override bool Equals(object obj)
        {
            var other = obj as JobListEntry;
            return other != null && Equals(other);
        }
    }
}
