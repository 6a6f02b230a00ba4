/*
 * Holds a labelled array of job values, compared and hashed by content. Equality checks the label
 * with ordinal string comparison first, then the values array element by element through
 * FSharp.Core's structural helpers. The hash mixes the values and then the label with the same
 * fold EditableTpsiJob uses. A job's structural equality and hash reach these methods through its
 * groups array.
 */
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Torvavel.Tpsi.Jobs {
[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
[System.Serializable]
public sealed class EditableTpsiJobValueGroup : System.IEquatable<EditableTpsiJobValueGroup>, System.Collections.IStructuralEquatable {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string groupLabel;

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string GroupName => this.groupLabel;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal EditableTpsiJobValue[] groupValues;

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public EditableTpsiJobValue[] Values => this.groupValues;

    /// <summary>
    /// Keeps references to the label and array without copying, so changing the array later changes
    /// this group's equality and hash.
    /// </summary>
    public EditableTpsiJobValueGroup(string groupName, EditableTpsiJobValue[] values) {
        this.groupLabel = groupName;
        this.groupValues = values;
    }

    public override string ToString() => PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<EditableTpsiJobValueGroup, string>, Microsoft.FSharp.Core.Unit, string, string, EditableTpsiJobValueGroup>("%+A")).Invoke(this);

    /// <summary>
    /// Two steps starting from h = 0: h1 = constant + hash(values), then result = constant +
    /// labelHash + (h1 &lt;&lt; 6) + (h1 &gt;&gt; 2). A null label adds 0, and int overflow wraps.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
        if (this != null) {
            int hashCode = 0;
            hashCode = -1640531527 + (GenericHashWithComparerIntrinsic(comp, this.groupValues) + ((hashCode << 6) + (hashCode >> 2)));
            return -1640531527 + ((!(null == this.groupLabel) ? this.groupLabel.GetHashCode() : 0) + ((hashCode << 6) + (hashCode >> 2)));
        } else {
            return 0;
        }
    }

    /// <summary>
    /// Uses GenericEqualityComparer so the values array hashes by its elements, in step with
    /// Equals.
    /// </summary>
    public sealed override int GetHashCode() => this.GetHashCode(GenericEqualityComparer);

    /// <summary>
    /// The label mismatch is caught before the array walk, and comp is passed on to each value
    /// comparison. A non-group obj gives false.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
        if (this != null) {
            if (obj is EditableTpsiJobValueGroup) {
                EditableTpsiJobValueGroup objTyped = (EditableTpsiJobValueGroup) obj;
                if (System.String.Equals(this.groupLabel, objTyped.groupLabel)) {
                    return GenericEqualityWithComparerIntrinsic(comp, this.groupValues, objTyped.groupValues);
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
    /// Needs a non-null obj with an equal label, then equal values element by element.
    /// </summary>
    public bool Equals(EditableTpsiJobValueGroup obj) {
        if (this != null) {
            if (obj != null) {
                if (System.String.Equals(this.groupLabel, obj.groupLabel)) {
                    return GenericEqualityER(this.groupValues, obj.groupValues);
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
    /// A null or differently typed obj gives false; otherwise the typed Equals decides.
    /// </summary>
    public sealed override bool Equals(object obj) {
        if (obj is EditableTpsiJobValueGroup) {
           EditableTpsiJobValueGroup other = (EditableTpsiJobValueGroup) obj;
            return this.Equals(other);
        } else {
            return false;
        }
    }
}
}
