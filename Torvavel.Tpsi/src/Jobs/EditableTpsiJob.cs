/*
 * Holds one job's name, number, value groups and change rules, and gives it equality and hashing
 * by content. Equality checks the name with ordinal string comparison, then the number, then the
 * groups, then the rules, and stops at the first difference. The groups and rules are compared
 * with FSharp.Core's structural helpers. The hash folds the same four fields in reverse order, so
 * equal jobs hash alike. ToString prints the whole record through the "%+A" format.
 */
using System.Collections.Generic;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Torvavel.Tpsi.Jobs {
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
[System.Serializable]
public sealed class EditableTpsiJob : System.IEquatable<EditableTpsiJob>, System.Collections.IStructuralEquatable {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string jobName;

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Name => this.jobName;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int jobNumber;

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public int Number => this.jobNumber;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal EditableTpsiJobValueGroup[] jobGroups;

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public EditableTpsiJobValueGroup[] Groups => this.jobGroups;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal IReadOnlyDictionary<int, Torvavel.Tpsi.Jobs.TpsiJobValueChangeRule[]> jobChangeRules;

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public IReadOnlyDictionary<int, Torvavel.Tpsi.Jobs.TpsiJobValueChangeRule[]> ChangeRules => this.jobChangeRules;

    /// <summary>
    /// Stores the arguments as given, with no null checks and no copies, so later changes to the
    /// passed arrays or dictionary show up in this job and in its hash.
    /// </summary>
    public EditableTpsiJob(string name, int number, EditableTpsiJobValueGroup[] groups, IReadOnlyDictionary<int, Torvavel.Tpsi.Jobs.TpsiJobValueChangeRule[]> changeRules) {
        this.jobName = name;
        this.jobNumber = number;
        this.jobGroups = groups;
        this.jobChangeRules = changeRules;
    }

    /// <summary>
    /// The "%+A" format prints the record with its field names, including the nested groups; a new
    /// format object is built on each call.
    /// </summary>
    public override string ToString() => PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<EditableTpsiJob, string>, Microsoft.FSharp.Core.Unit, string, string, EditableTpsiJob>("%+A")).Invoke(this);

    /// <summary>
    /// Each step adds the constant, the field's hash and (h &lt;&lt; 6) + (h &gt;&gt; 2) of the
    /// running value h, and int overflow wraps. Starting from h = 0, the first step gives the
    /// constant plus the rules' hash. The arrays and dictionary are hashed by their contents
    /// through comp, and a null name adds 0.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
        if (this != null) {
            int hashCode = 0;
            hashCode = -1640531527 + (GenericHashWithComparerIntrinsic(comp, this.jobChangeRules) + ((hashCode << 6) + (hashCode >> 2)));
            hashCode = -1640531527 + (GenericHashWithComparerIntrinsic(comp, this.jobGroups) + ((hashCode << 6) + (hashCode >> 2)));
            hashCode = -1640531527 + (this.jobNumber + ((hashCode << 6) + (hashCode >> 2)));
            return -1640531527 + ((!(null == this.jobName) ? this.jobName.GetHashCode() : 0) + ((hashCode << 6) + (hashCode >> 2)));
        } else {
            return 0;
        }
    }

    /// <summary>
    /// GenericEqualityComparer makes the arrays and nested records hash by content, which keeps
    /// this hash in step with Equals.
    /// </summary>
    public sealed override int GetHashCode() => this.GetHashCode(GenericEqualityComparer);

    /// <summary>
    /// Passes comp down to the groups and rules, so nested values are compared with the same
    /// comparer. An obj of any other type gives false.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
        if (this != null) {
            if (obj is EditableTpsiJob) {
                EditableTpsiJob objTyped = (EditableTpsiJob) obj;
                if (System.String.Equals(this.jobName, objTyped.jobName)) {
                    if (this.jobNumber == objTyped.jobNumber) {
                        if (GenericEqualityWithComparerIntrinsic(comp, this.jobGroups, objTyped.jobGroups)) {
                            return GenericEqualityWithComparerIntrinsic(comp, this.jobChangeRules, objTyped.jobChangeRules);
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            } else {
                return false;
            }
        } else {
            return (obj == null);
        }
    }

    /// <summary>
    /// Tries the cheap name and number checks before walking the arrays and the dictionary. A null
    /// obj gives false.
    /// </summary>
    public bool Equals(EditableTpsiJob obj) {
        if (this != null) {
            if (obj != null) {
                if (System.String.Equals(this.jobName, obj.jobName)) {
                    if (this.jobNumber == obj.jobNumber) {
                        if (GenericEqualityER(this.jobGroups, obj.jobGroups)) {
                            return GenericEqualityER(this.jobChangeRules, obj.jobChangeRules);
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
            } else {
                return false;
            }
        } else {
            return (obj == null);
        }
    }

    /// <summary>
    /// Anything that is not an EditableTpsiJob, null included, is unequal; otherwise the typed
    /// Equals decides.
    /// </summary>
    public sealed override bool Equals(object obj) {
        if (obj is EditableTpsiJob) {
           EditableTpsiJob other = (EditableTpsiJob) obj;
            return this.Equals(other);
        } else {
            return false;
        }
    }
}
}
