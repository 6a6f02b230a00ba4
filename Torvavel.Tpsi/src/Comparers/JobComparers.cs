namespace Comparers {
using System;
using Torvavel.Tpsi.Jobs;

/// <summary>
/// Orders job infos as an F# record compares: number, then name (ordinal), then the last
/// modification time, then the revision.
/// </summary>
internal static class JobComparers
{
  internal static int CompareJobInfos(JobInfo @this, JobInfo obj, Microsoft.FSharp.Core.Unit unitVar)
  {
    return CompareJobInfosWithComparer(Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this, obj, obj, unitVar);
  }

  internal static int CompareJobInfosWithComparer(System.Collections.IComparer comp, JobInfo @this, object objTemp, JobInfo obj, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num = @this.jobNumber.CompareTo(obj.jobNumber);
    if (num != 0) return num;
    num = string.CompareOrdinal(@this.jobName, obj.jobName);
    if (num != 0) return num;
    num = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(comp, @this.modificationTime, obj.modificationTime);
    if (num != 0) return num;
    return @this.revision.CompareTo(obj.revision);
  }
}
}
