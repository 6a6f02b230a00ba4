/*
 * Holds the four values of a welding job in read-only fields and exposes them through get-only
 * properties, so an instance never changes after construction. Equality, hashing and ordering all
 * read the same four fields, which lets instances serve as dictionary keys, set members and sort
 * keys. Ordering is delegated to JobComparers, while equality and hashing are computed here.
 */
using System;
using System.Collections.Generic;
using Comparers;
using U = Microsoft.FSharp.Core.Unit;

namespace Torvavel.Tpsi.Jobs
{
  [System.Serializable]
  [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class JobInfo :
    System.IEquatable<JobInfo>, System.IComparable<JobInfo>, System.IComparable,
    System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int jobNumber;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string jobName;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal System.DateTime modificationTime;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int revision;
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public int number
    {
      get { return this.jobNumber; }
    }
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string name
    {
      get { return this.jobName; }
    }
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public System.DateTime lastModificationDateUTC
    {
      get { return this.modificationTime; }
    }
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public int revisionNumber
    {
      get { return this.revision; }
    }
    /// <summary>
    /// Stores the arguments as given, with no validation, so name may be null; hashing counts a
    /// null name as 0 and equality treats two null names as equal.
    /// </summary>
    public JobInfo(int number, string name, System.DateTime lastModificationDateUTC, int revisionNumber)
    {
      this.jobNumber = number;
      this.jobName = name;
      this.modificationTime = lastModificationDateUTC;
      this.revision = revisionNumber;
    }
    /// <summary>
    /// The "%+A" format prints the record in structured form, listing each field by name.
    /// </summary>
    public override string ToString()
    {
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
          Microsoft.FSharp.Core.FSharpFunc<JobInfo, string>>(
        new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<JobInfo, string>,
                                                 Microsoft.FSharp.Core.Unit,
                                                 string, string, JobInfo>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Delegates the actual ordering to JobComparers.CompareJobInfos, so the field order and rules
    /// used for sorting are decided there.
    /// </summary>
    public int CompareTo(JobInfo obj)
    {
      return this == null
                 ? (obj == null ? 0 : -1)
                 : JobComparers.CompareJobInfos(this, obj, (U)null);
    }
    public int CompareTo(object obj)
    {
      return this.CompareTo((JobInfo)obj);
    }
    /// <summary>
    /// Passes the caller's comparer on to JobComparers, along with both the untyped and the cast
    /// argument, so structural comparisons in nested collections can use custom rules.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
      var that = (JobInfo)obj;
      return this == null
                 ? ((JobInfo)obj) == null ? 0 : -1
                 : JobComparers.CompareJobInfosWithComparer(comp, this, obj, that, (U)null);
    }
    /// <summary>
    /// Mixes the fields in reverse order: revision, then time, then name, then number. Each step
    /// adds the field to a shifted copy of the running value, so the same values in other fields
    /// give different hashes. Arithmetic wraps on overflow rather than throwing.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
      if (this == null)
        return 0;
      int hash = 0;
      // Starting from 0, a revision of 3 gives -1640531527 + 3 = -1640531524.
      hash = -1640531527 + (this.revision + ((hash << 6) + (hash >> 2)));
      hash = -1640531527
             + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<
                 System.DateTime>(comp, this.modificationTime) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527
             + ((this.jobName == null ? 0 : this.jobName.GetHashCode()) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (this.jobNumber + ((hash << 6) + (hash >> 2)));
      return hash;
    }
    /// <summary>
    /// Uses the generic equality comparer, so this hash agrees with the parameterless Equals for
    /// equal records.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return this.GetHashCode(
        Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Compares the number and revision directly and the name with ordinal string equality, but
    /// lets the given comparer decide whether the two times are equal.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
      if (this == null)
        return obj == null;
      else
      {
        var that = obj as JobInfo;
        return that == null
                   ? false
                   : this.jobNumber == that.jobNumber
                     && string.Equals(this.jobName, that.jobName)
                     && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.
                         GenericEqualityWithComparerIntrinsic<System.DateTime>(
                         comp, this.modificationTime, that.modificationTime)
                     && this.revision == that.revision;
      }
    }
    /// <summary>
    /// Uses ER equality for the time, so two values with the same ticks match regardless of the
    /// comparer used elsewhere.
    /// </summary>
    public bool Equals(JobInfo obj)
    {
      return this == null
                 ? obj == null
                 : obj != null
                   && this.jobNumber == obj.jobNumber
                   && string.Equals(this.jobName, obj.jobName)
                   && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
                     this.modificationTime, obj.modificationTime)
                   && this.revision == obj.revision;
    }
    /// <summary>
    /// Returns false for null or for any object that is not a JobInfo.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      var that = obj as JobInfo;
      return that == null ? false : this.Equals(that);
    }
  }
}
