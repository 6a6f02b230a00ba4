/*
 * Holds one job revision as an immutable record: a change time, a revision number, optional job
 * contents and a job number. Comparers.JobComparers decides the ordering, while equality and
 * hashing are done here over all four fields. Equality checks the change time, revision number,
 * job and job number in that order and stops at the first mismatch. Hashing folds the same fields
 * in the reverse order.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
namespace Torvavel.Tpsi.Jobs
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class JobRevision : IEquatable<JobRevision>, IStructuralEquatable, IComparable<JobRevision>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DateTime changeStamp;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int revisionSeq;
        /// <summary>
        /// None is held as null at run time, so a revision can carry only its number and time, with
        /// no job contents.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<TpsiJob> jobOption;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int jobNo;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public DateTime changeDateUTC
        {
            get
            {
                return this.changeStamp;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int revisionNumber
        {
            get
            {
                return this.revisionSeq;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<TpsiJob> job
        {
            get
            {
                return this.jobOption;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int jobNumber
        {
            get
            {
                return this.jobNo;
            }
        }

        /// <summary>
        /// The time is stored as given, and its Kind is neither checked nor converted. DateTime
        /// equality compares ticks only, so a Local value and a Utc value with the same ticks count
        /// as equal.
        /// </summary>
        public JobRevision(DateTime changeDateUTC, int revisionNumber, FSharpOption<TpsiJob> job, int jobNumber)
        {
            this.changeStamp = changeDateUTC;
            this.revisionSeq = revisionNumber;
            this.jobOption = job;
            this.jobNo = jobNumber;
        }

        public override string ToString()
        {
            // %+A prints all four fields by name, including the nested job option.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<JobRevision, string>>(new PrintfFormat<FSharpFunc<JobRevision, string>, Unit, string, string, JobRevision>("%+A")).Invoke(this);
        }

        public int CompareTo(JobRevision obj)
        {
            if(this == null)
            {
                return (!(obj == null)) ? -1 : 0;
            }
            // The non-null case goes to Comparers.JobComparers with a null last argument. A null
            // obj is passed along as well instead of being answered here.
            return Comparers.JobComparers.CompareJobRevisions(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object of another type.
            return this.CompareTo((JobRevision) obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            JobRevision revision = (JobRevision) obj;
            if(this == null)
            {
                return ((JobRevision) obj != null) ? -1 : 0;
            }
            // Hands the comparer, the raw object and its cast form to the shared comparison
            // routine.
            return Comparers.JobComparers.CompareJobRevisionsWithComparer(comp, this, obj, revision, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if(this == null)
            {
                return 0;
            }
            // The int fields go into the sum directly as their own hashes. The job option goes
            // through the supplied comparer, so the job's own hashing decides its part.
            int num = 0;
            int num2 = -1640531527 + (this.jobNo + ((num << 6) + (num >> 2)));
            int num3 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<TpsiJob>>(comp, this.jobOption) + ((num2 << 6) + (num2 >> 2)));
            int num4 = -1640531527 + (this.revisionSeq + ((num3 << 6) + (num3 >> 2)));
            return (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, this.changeStamp) + ((num4 << 6) + (num4 >> 2))));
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
            JobRevision other = obj as JobRevision;
            if(other != null)
            {
                // Cheap checks on the time and revision number run before the job contents are
                // compared.
                return ((LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTime>(comp, this.changeStamp, other.changeStamp) && (this.revisionSeq == other.revisionSeq)) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<TpsiJob>>(comp, this.jobOption, other.jobOption)) && (this.jobNo == other.jobNo);
            }
            return false;
        }

        public bool Equals(JobRevision obj)
        {
            if(this != null)
            {
                // ER equality is used for the time and the job, so the job's own equality decides
                // whether two Some values match.
                return (obj != null) && ((LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<DateTime>(this.changeStamp, obj.changeStamp) && (this.revisionSeq == obj.revisionSeq)) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<TpsiJob>>(this.jobOption, obj.jobOption)) && (this.jobNo == obj.jobNo);
            }
            return obj == null;
        }

        public override bool Equals(object obj)
        {
            // Null and objects of other types return false.
            JobRevision other = obj as JobRevision;
            if(other != null)
            {
                return this.Equals(other);
            }
            return false;
        }
    }
}
