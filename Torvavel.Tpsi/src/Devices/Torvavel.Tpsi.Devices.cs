/*
 * Defines four immutable value records that nest: a Device holds arrays of Pcb, FunctionPackage
 * and child Device items, and each Pcb holds an array of Software. Every record implements
 * equality, ordering and hashing over its field values. Two separately built instances with the
 * same data are therefore equal, sort together and share a hash bucket. FunctionPackage and
 * Software do all of this inline over two strings. Pcb checks equality and hashes inline but hands
 * ordering to Comparers.DeviceComparison, and Device also hands it hashing and the last step of
 * equality. All fields are set once at construction, but the arrays stay shared with the caller.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;

namespace Torvavel.Tpsi.Devices
{
    /// <summary>
    /// Pairs an id with a name. Equality, ordering and hashing use both strings, and ordering looks
    /// at id first.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable()]
    public sealed class FunctionPackage : IEquatable<FunctionPackage>, IStructuralEquatable, IComparable<FunctionPackage>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields are hidden from the debugger so only the Id and Name properties show.
        /// They are readonly and set only in the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string name;
        /// <summary>
        /// The index marks Id as the record's first field for FSharp.Core reflection and %A
        /// printing. Renumbering changes the field order in both.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id
        {
            get
            {
                return id;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Name
        {
            get
            {
                return name;
            }
        }
        /// <summary>
        /// Stores both values as given. Null is accepted, and every comparison and hash below copes
        /// with it.
        /// </summary>
        public FunctionPackage(string id, string name)
        {
            this.id = id;
            this.name = name;
        }
        public override string ToString()
        {
            // Formats through FSharp.Core's structured printf with %+A, giving text that lists the
            // record's field values rather than just the type name. A new format object is built
            // on every call.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FunctionPackage, string>>(new PrintfFormat<FSharpFunc<FunctionPackage, string>, Unit, string, string, FunctionPackage>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Orders by id, then by name, both by ordinal character codes, so the order is
        /// case-sensitive and culture-independent: "B" sorts before "a" because 66 &lt; 97. For ids
        /// "FP1" and "FP1" with names "Alpha" and "Beta", the id step gives 0 and the name step
        /// gives a negative value. The result is the raw value from string.CompareOrdinal, not just
        /// -1, 0 or 1, so callers should test only its sign.
        /// </summary>
        public int CompareTo(FunctionPackage obj)
        {
            if (((object)this) != null)
            {
                if (obj != null)
                {
                    int a0;
                    // string.CompareOrdinal puts a null string before any non-null one and treats
                    // two nulls as equal.
                    a0 = string.CompareOrdinal(this.id, obj.id);
                    // Any nonzero id result settles the order, and name only breaks ties.
                    if (a0 < 0)
                    {
                        return a0;
                    }
                    else if (a0 > 0)
                    {
                        return a0;
                    }
                    else
                    {
                        return string.CompareOrdinal(this.name, obj.name);
                    }
                }
                else
                {
                    // A non-null instance sorts after null.
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is not a FunctionPackage. A null obj
            // casts to null and so yields 1.
            return this.CompareTo((FunctionPackage)obj);
        }
        /// <summary>
        /// IStructuralComparable entry point, reached when FSharp.Core compares containers such as
        /// arrays that hold this record. It repeats the id-then-name ordinal ordering of
        /// CompareTo(FunctionPackage), so both paths agree.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            FunctionPackage objTemp = (FunctionPackage)obj;
            if (((object)this) != null)
            {
                if ((FunctionPackage)obj != null)
                {
                    int a0;
                    a0 = string.CompareOrdinal(this.id, objTemp.id);
                    if (a0 < 0)
                    {
                        return a0;
                    }
                    else if (a0 > 0)
                    {
                        return a0;
                    }
                    else
                    {
                        return string.CompareOrdinal(this.name, objTemp.name);
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if ((FunctionPackage)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Mixes the field hashes in reverse field order, name first and id last, with the step h =
        /// -1640531527 + (fieldHash + (h &lt;&lt; 6) + (h &gt;&gt; 2)). A null field contributes 0.
        /// The shifts make the result depend on field order, so swapping the id and name values
        /// gives a different hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (((object)this) != null)
            {
                int hashCode0 = 0;
                // Starting from 0, this first step reduces to -1640531527 plus the name's hash, or
                // exactly -1640531527 when name is null.
                hashCode0 = -1640531527 + ((this.name == null ? 0 : this.name.GetHashCode()) + ((hashCode0 << 6) + (hashCode0 >> 2)));
                hashCode0 = -1640531527 + ((this.id == null ? 0 : this.id.GetHashCode()) + ((hashCode0 << 6) + (hashCode0 >> 2)));
                return hashCode0;
            }
            else
            {
                return 0;
            }
        }
        public override sealed int GetHashCode()
        {
            // Routes through the comparer-taking overload with FSharp.Core's generic equality
            // comparer, so both hashing paths give the same value. Dictionary, HashSet and F#
            // collections therefore all bucket an instance the same way.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Returns false for null or any other type. Otherwise it returns true only when id and
        /// name both match by ordinal, case-sensitive string.Equals, where two nulls count as
        /// equal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (((object)this) != null)
            {
                FunctionPackage objTemp = obj as FunctionPackage;
                if (objTemp != null)
                {
                    // Ordinal and case-sensitive: "fp1" and "FP1" are different ids.
                    if (string.Equals(this.id, objTemp.id))
                    {
                        return string.Equals(this.name, objTemp.name);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }
        /// <summary>
        /// Builds the same object as the constructor. As a static method it can be passed where a
        /// Func&lt;string, string, FunctionPackage&gt; is expected.
        /// </summary>
        public static FunctionPackage New(string id, string name)
        {
            return new Torvavel.Tpsi.Devices.FunctionPackage(id, name);
        }
        /// <summary>
        /// Agrees with CompareTo, because ordinal string.Equals and string.CompareOrdinal report
        /// equality for exactly the same pairs, nulls included. Equals is therefore true exactly
        /// when CompareTo returns 0.
        /// </summary>
        public bool Equals(FunctionPackage obj)
        {
            if (((object)this) != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.id, obj.id))
                    {
                        return string.Equals(this.name, obj.name);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }
        public override sealed bool Equals(object obj)
        {
            // The as-cast yields null for a null obj or any non-FunctionPackage, which gives
            // false. Otherwise it defers to the typed Equals.
            FunctionPackage objTemp = obj as FunctionPackage;
            if (objTemp != null)
            {
                return this.Equals(objTemp);
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Names a piece of software and its version as two strings. Versions compare ordinally as
    /// text, so "10.0" sorts before "9.0" because '1' &lt; '9', and "1.0" differs from "1.00".
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable()]
    public sealed class Software : IEquatable<Software>, IStructuralEquatable, IComparable<Software>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string version;
        /// <summary>
        /// Name is field 0 and Version is field 1 for FSharp.Core reflection and printing.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Name
        {
            get
            {
                return name;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Version
        {
            get
            {
                return version;
            }
        }
        public Software(string name, string version)
        {
            this.name = name;
            this.version = version;
        }
        public override string ToString()
        {
            // Same structured %+A formatting as FunctionPackage, listing Name and Version.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Software, string>>(new PrintfFormat<FSharpFunc<Software, string>, Unit, string, string, Software>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Orders by name, then version, both ordinal. Ties in name fall through to version, so a
        /// list sorted this way keeps all versions of one software next to each other.
        /// </summary>
        public int CompareTo(Software obj)
        {
            if (((object)this) != null)
            {
                if (obj != null)
                {
                    int a0;
                    // A null name sorts before any non-null name.
                    a0 = string.CompareOrdinal(this.name, obj.name);
                    if (a0 < 0)
                    {
                        return a0;
                    }
                    else if (a0 > 0)
                    {
                        return a0;
                    }
                    else
                    {
                        return string.CompareOrdinal(this.version, obj.version);
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        public int CompareTo(object obj)
        {
            // Throws InvalidCastException for objects that are not Software. A null obj becomes a
            // null Software and yields 1.
            return this.CompareTo((Software)obj);
        }
        /// <summary>
        /// Structural comparison path with the same name-then-version ordinal order as the typed
        /// CompareTo.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Software objTemp = (Software)obj;
            if (((object)this) != null)
            {
                if ((Software)obj != null)
                {
                    int a0;
                    a0 = string.CompareOrdinal(this.name, objTemp.name);
                    if (a0 < 0)
                    {
                        return a0;
                    }
                    else if (a0 > 0)
                    {
                        return a0;
                    }
                    else
                    {
                        return string.CompareOrdinal(this.version, objTemp.version);
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if ((Software)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Same mixing step as FunctionPackage, applied to version first and name last. With both
        /// fields null, the first step leaves -1640531527 and the second folds that value's shifts
        /// into the result.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (((object)this) != null)
            {
                int hashCode0 = 0;
                hashCode0 = -1640531527 + ((this.version == null ? 0 : this.version.GetHashCode()) + ((hashCode0 << 6) + (hashCode0 >> 2)));
                hashCode0 = -1640531527 + ((this.name == null ? 0 : this.name.GetHashCode()) + ((hashCode0 << 6) + (hashCode0 >> 2)));
                return hashCode0;
            }
            else
            {
                return 0;
            }
        }
        public override sealed int GetHashCode()
        {
            // Uses FSharp.Core's generic equality comparer so this hash matches the
            // IStructuralEquatable one.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// False for null or non-Software objects. Otherwise true only when name and version both
        /// match ordinally.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (((object)this) != null)
            {
                Software objTemp = obj as Software;
                if (objTemp != null)
                {
                    if (string.Equals(this.name, objTemp.name))
                    {
                        return string.Equals(this.version, objTemp.version);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }
        /// <summary>
        /// True only when name and version both match ordinally. A Software and a null reference
        /// are never equal.
        /// </summary>
        public bool Equals(Software obj)
        {
            if (((object)this) != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.name, obj.name))
                    {
                        return string.Equals(this.version, obj.version);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }
        public override sealed bool Equals(object obj)
        {
            // Null and non-Software objects give false. Other objects go to the typed Equals.
            Software objTemp = obj as Software;
            if (objTemp != null)
            {
                return this.Equals(objTemp);
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Describes one circuit board: name, article and serial numbers, production date, and the
    /// software on it. Equality and hashing are done here over all five fields, while ordering is
    /// handed to Comparers.DeviceComparison.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable()]
    public sealed class Pcb : IEquatable<Pcb>, IStructuralEquatable, IComparable<Pcb>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string articleNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string serialNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly DateTime productionDate;
        /// <summary>
        /// The constructor stores the caller's array itself, and the Software property returns that
        /// same array. Writing into it later changes this board's equality and hash, so keep it
        /// unchanged while the board sits in a hashed or sorted collection.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Software[] software;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Name
        {
            get
            {
                return name;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Articlenumber
        {
            get
            {
                return articleNumber;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Serialnumber
        {
            get
            {
                return serialNumber;
            }
        }
        /// <summary>
        /// ProductionDate is field 3. DateTime is a struct, so it is held and compared by value.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public DateTime ProductionDate
        {
            get
            {
                return productionDate;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public Software[] Software
        {
            get
            {
                return software;
            }
        }
        /// <summary>
        /// Takes every field in declaration order. Nothing is checked, so strings and the software
        /// array may be null.
        /// </summary>
        public Pcb(string name, string articlenumber, string serialnumber, DateTime productionDate, Software[] software)
        {
            this.name = name;
            this.articleNumber = articlenumber;
            this.serialNumber = serialnumber;
            this.productionDate = productionDate;
            this.software = software;
        }
        public override string ToString()
        {
            // The %+A text includes the nested Software entries, so it grows with the array.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Pcb, string>>(new PrintfFormat<FSharpFunc<Pcb, string>, Unit, string, string, Pcb>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Null cases are settled here. The ordering of two non-null boards comes from
        /// Comparers.DeviceComparison.ComparePcb, called with null as its third argument.
        /// </summary>
        public int CompareTo(Pcb obj)
        {
            if (((object)this) != null)
            {
                if (obj != null)
                {
                    return Comparers.DeviceComparison.ComparePcb(this, obj, null);
                }
                else
                {
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        public int CompareTo(object obj)
        {
            return this.CompareTo((Pcb)obj);
        }
        /// <summary>
        /// Structural comparison path that passes the caller's comparer on to
        /// ComparePcbWithComparer after the same null handling.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Pcb objTemp = (Pcb)obj;
            if (((object)this) != null)
            {
                if ((Pcb)obj != null)
                {
                    return Comparers.DeviceComparison.ComparePcbWithComparer(comp, this, objTemp, null);
                }
                else
                {
                    return 1;
                }
            }
            else if ((Pcb)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Mixes five fields, software first and name last. The software array and the date go
        /// through FSharp.Core's generic hash with the given comparer, which hashes an array by its
        /// elements rather than by reference. Two distinct arrays holding equal Software values
        /// therefore hash alike. The strings use their own GetHashCode, with null mapped to 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (((object)this) != null)
            {
                int hashCode0 = 0;
                // Starting from 0, h becomes -1640531527 plus the array's hash.
                hashCode0 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Software[]>(comp, this.software) + ((hashCode0 << 6) + (hashCode0 >> 2)));
                hashCode0 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, this.productionDate) + ((hashCode0 << 6) + (hashCode0 >> 2)));
                hashCode0 = -1640531527 + ((this.serialNumber == null ? 0 : this.serialNumber.GetHashCode()) + ((hashCode0 << 6) + (hashCode0 >> 2)));
                hashCode0 = -1640531527 + ((this.articleNumber == null ? 0 : this.articleNumber.GetHashCode()) + ((hashCode0 << 6) + (hashCode0 >> 2)));
                hashCode0 = -1640531527 + ((this.name == null ? 0 : this.name.GetHashCode()) + ((hashCode0 << 6) + (hashCode0 >> 2)));
                return hashCode0;
            }
            else
            {
                return 0;
            }
        }
        public override sealed int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Checks the three strings ordinally, then the date, then the software arrays, stopping at
        /// the first mismatch. The comparer is passed into the date and array checks, so the arrays
        /// are compared element by element using Software's own equality.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (((object)this) != null)
            {
                Pcb objTemp = obj as Pcb;
                if (objTemp != null)
                {
                    if (string.Equals(this.name, objTemp.name))
                    {
                        if (string.Equals(this.articleNumber, objTemp.articleNumber))
                        {
                            if (string.Equals(this.serialNumber, objTemp.serialNumber))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTime>(comp, this.productionDate, objTemp.productionDate))
                                {
                                    // Arrays of different length are unequal, and two null arrays
                                    // count as equal.
                                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Software[]>(comp, this.software, objTemp.software);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }
        /// <summary>
        /// Same field order and short-circuit as the comparer overload, but uses FSharp.Core's ER
        /// equality without a caller-supplied comparer. Software arrays are still compared element
        /// by element.
        /// </summary>
        public bool Equals(Pcb obj)
        {
            if (((object)this) != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.name, obj.name))
                    {
                        if (string.Equals(this.articleNumber, obj.articleNumber))
                        {
                            if (string.Equals(this.serialNumber, obj.serialNumber))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<DateTime>(this.productionDate, obj.productionDate))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Software[]>(this.software, obj.software);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }
        public override sealed bool Equals(object obj)
        {
            // Null and non-Pcb objects give false. Other objects go to the typed Equals.
            Pcb objTemp = obj as Pcb;
            if (objTemp != null)
            {
                return this.Equals(objTemp);
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Describes a device through identity fields (model, article and serial numbers, production
    /// date, type), its boards, child devices and function packages, plus picture, name, plant,
    /// hall, cell and user item strings. Ordering, hashing and the final step of equality are
    /// handed to Comparers.DeviceComparison.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable()]
    public sealed class Device : IEquatable<Device>, IStructuralEquatable, IComparable<Device>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string model;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string articleNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string serialNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly DateTime productionDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string type;
        /// <summary>
        /// pcbs, devices and functionPackages are stored as the caller's arrays, not copies, and
        /// their getters return the same arrays. Edits to their contents change how this device
        /// compares and hashes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Pcb[] pcbs;
        /// <summary>
        /// Holds further Device instances, so one Device can carry a whole tree of sub-devices.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Device[] devices;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FunctionPackage[] functionPackages;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string picture;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string plant;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string hall;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string cell;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string userItem;
        /// <summary>
        /// Indexes 0 to 13 fix the field order that FSharp.Core reflection and %A printing use.
        /// They match the constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Model
        {
            get
            {
                return model;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Articlenumber
        {
            get
            {
                return articleNumber;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Serialnumber
        {
            get
            {
                return serialNumber;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public DateTime ProductionDate
        {
            get
            {
                return productionDate;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string Type
        {
            get
            {
                return type;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public Pcb[] Pcbs
        {
            get
            {
                return pcbs;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public Device[] Devices
        {
            get
            {
                return devices;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FunctionPackage[] FunctionPackages
        {
            get
            {
                return functionPackages;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public string Picture
        {
            get
            {
                return picture;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public string Name
        {
            get
            {
                return name;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public string Plant
        {
            get
            {
                return plant;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public string Hall
        {
            get
            {
                return hall;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public string Cell
        {
            get
            {
                return cell;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public string UserItem
        {
            get
            {
                return userItem;
            }
        }
        /// <summary>
        /// Parameters follow field order 0 to 13. Nothing is validated, so any string or array may
        /// be null.
        /// </summary>
        public Device(string model, string articlenumber, string serialnumber, DateTime productionDate, string type, Pcb[] pcbs, Device[] devices, FunctionPackage[] functionPackages, string picture, string name, string plant, string hall, string cell, string userItem)
        {
            this.model = model;
            this.articleNumber = articlenumber;
            this.serialNumber = serialnumber;
            this.productionDate = productionDate;
            this.type = type;
            this.pcbs = pcbs;
            this.devices = devices;
            this.functionPackages = functionPackages;
            this.picture = picture;
            this.name = name;
            this.plant = plant;
            this.hall = hall;
            this.cell = cell;
            this.userItem = userItem;
        }
        public override string ToString()
        {
            // With nested boards, software, function packages and child devices, the %+A text
            // covers the whole tree and can be long.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Device, string>>(new PrintfFormat<FSharpFunc<Device, string>, Unit, string, string, Device>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Null cases are settled here. The order of two non-null devices comes from
        /// CompareDeviceExtended, so no single field in this class determines it.
        /// </summary>
        public int CompareTo(Device obj)
        {
            if (((object)this) != null)
            {
                if (obj != null)
                {
                    return Comparers.DeviceComparison.CompareDeviceExtended(this, obj, null);
                }
                else
                {
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        public int CompareTo(object obj)
        {
            // Throws InvalidCastException for non-Device objects. A null obj yields 1.
            return this.CompareTo((Device)obj);
        }
        /// <summary>
        /// Passes the caller's comparer to CompareDeviceExtendedWithComparer after the same null
        /// handling as the typed overload.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Device objTemp = (Device)obj;
            if (((object)this) != null)
            {
                if ((Device)obj != null)
                {
                    return Comparers.DeviceComparison.CompareDeviceExtendedWithComparer(comp, this, objTemp, null);
                }
                else
                {
                    return 1;
                }
            }
            else if ((Device)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// The hash comes entirely from GetDeviceHash with the given comparer. Equals and this hash
        /// must keep agreeing, so changing which fields one of them covers needs the same change in
        /// the other.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (((object)this) != null)
            {
                return Comparers.DeviceComparison.GetDeviceHash(comp, this, null);
            }
            else
            {
                return 0;
            }
        }
        public override sealed int GetHashCode()
        {
            // Uses FSharp.Core's generic equality comparer, matching the default comparer that F#
            // collections pass.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Checks model, article number and serial number ordinally, then production date, then
        /// type, stopping at the first mismatch. Only when all five match does
        /// AreDevicesEqualWithComparer decide, using the caller's comparer. Devices whose strings
        /// differ only in case are unequal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (((object)this) != null)
            {
                Device objTemp = obj as Device;
                if (objTemp != null)
                {
                    if (string.Equals(this.model, objTemp.model))
                    {
                        if (string.Equals(this.articleNumber, objTemp.articleNumber))
                        {
                            if (string.Equals(this.serialNumber, objTemp.serialNumber))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTime>(comp, this.productionDate, objTemp.productionDate))
                                {
                                    if (string.Equals(this.type, objTemp.type))
                                    {
                                        return Comparers.DeviceComparison.AreDevicesEqualWithComparer(this, objTemp, comp, null);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }
        /// <summary>
        /// Static factory with the constructor's parameters, returning a new Device. It can be
        /// passed as a delegate where a constructor cannot.
        /// </summary>
        public static Device New(string model, string articleNumber, string serialNumber, DateTime productionDate, string type, Pcb[] pcbs, Device[] devices, FunctionPackage[] functionPackages, string picture, string name, string plant, string hall, string cell, string userItem)
        {
            return new Torvavel.Tpsi.Devices.Device(model, articleNumber, serialNumber, productionDate, type, pcbs, devices, functionPackages, picture, name, plant, hall, cell, userItem);
        }
        /// <summary>
        /// Checks model, article and serial numbers and production date here, then leaves the
        /// decision to AreDevicesEqual. A null argument is never equal to this instance.
        /// </summary>
        public bool Equals(Device obj)
        {
            if (((object)this) != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.model, obj.model))
                    {
                        if (string.Equals(this.articleNumber, obj.articleNumber))
                        {
                            if (string.Equals(this.serialNumber, obj.serialNumber))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<DateTime>(this.productionDate, obj.productionDate))
                                {
                                    return Comparers.DeviceComparison.AreDevicesEqual(this, obj, null);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }
        public override sealed bool Equals(object obj)
        {
            // Returns false for null and non-Device objects, and otherwise uses the typed Equals.
            // Two Devices found equal here should also share a GetHashCode result.
            Device objTemp = obj as Device;
            if (objTemp != null)
            {
                return this.Equals(objTemp);
            }
            else
            {
                return false;
            }
        }
    }
}
