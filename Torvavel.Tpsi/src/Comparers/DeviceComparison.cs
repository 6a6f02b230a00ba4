/*
 * Defines sort order, equality and hashing for Pcb and Device values by walking their fields in
 * fixed sequences. Each comparison is lexicographic: it compares one field, returns the first
 * non-zero result and moves to the next field only on a tie, so the field order is the sort order.
 * Device ordering is a chain of three methods. The Extended method covers model through type and
 * passes a non-negative type result to the Rest method. That method covers the arrays and picture,
 * then ends with the Strings method for name and location fields. Methods ending in WithComparer
 * pass a caller-supplied IComparer or IEqualityComparer into the date and array steps, while the
 * plain versions use F# generic comparison or equality with no external comparer.
 */
namespace Comparers {
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Torvavel.Tpsi;
using Torvavel.Tpsi.Devices;

internal static class DeviceComparison
{
  /// <summary>
  /// Orders two Pcb values by name, then articleNumber, then serialNumber, then productionDate,
  /// then the software array, and returns the first non-zero result. For example, boards with equal
  /// names but article numbers "A1" and "B1" get a negative value from the article step, and serial
  /// numbers are never read.
  /// </summary>
  internal static int ComparePcb(Torvavel.Tpsi.Devices.Pcb @this, Torvavel.Tpsi.Devices.Pcb obj, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num;
    // CompareOrdinal compares UTF-16 code units and can return any negative or positive magnitude,
    // not just -1 or 1, so callers must test only the sign. A null string sorts before any
    // non-null string, and two nulls tie.
    num = string.CompareOrdinal(@this.name, obj.name);
    // The nested test amounts to returning num whenever it is non-zero; only an exact tie of zero
    // goes on to the next field.
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.articleNumber, obj.articleNumber);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.serialNumber, obj.serialNumber);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          var genericComparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          // The dates go through the F# generic comparer rather than a string comparison, so they
          // are ordered chronologically.
          int num4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(genericComparer2, @this.productionDate, obj.productionDate);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            var genericComparer3 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            // The software array is the last tie-breaker, so its result is returned as is,
            // including zero when every field matches. Its elements are ordered by the same
            // generic comparer, so the outcome depends on how Software values compare.
            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Software[]>(genericComparer3, @this.software, obj.software);
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  /// <summary>
  /// Uses the same field order and ordinal string handling as ComparePcb, but the date and software
  /// steps use the caller's comp, so a custom IComparer given to a structural comparison reaches
  /// the nested Software elements.
  /// </summary>
  internal static int ComparePcbWithComparer(System.Collections.IComparer comp, Torvavel.Tpsi.Devices.Pcb @this, Torvavel.Tpsi.Devices.Pcb objTemp, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num = string.CompareOrdinal(@this.name, objTemp.name);
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.articleNumber, objTemp.articleNumber);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.serialNumber, objTemp.serialNumber);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          var comp2 = comp;
          // Here comp takes the place of the default generic comparer, so the date result depends
          // on what the caller supplied.
          int num4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(comp2, @this.productionDate, objTemp.productionDate);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            var comp3 = comp;
            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Software[]>(comp3, @this.software, objTemp.software);
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  /// <summary>
  /// Last stage of the plain Device ordering chain: once every earlier field ties, the order is
  /// settled by name, then plant, hall, cell and userItem, each compared ordinally.
  /// </summary>
  internal static int CompareDeviceStrings(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device obj, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num;
    num = string.CompareOrdinal(@this.name, obj.name);
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.plant, obj.plant);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.hall, obj.hall);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          int num4 = string.CompareOrdinal(@this.cell, obj.cell);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            return string.CompareOrdinal(@this.userItem, obj.userItem);
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  /// <summary>
  /// Middle stage of the Device ordering chain, entered from CompareDeviceExtended with n holding
  /// the type comparison already computed there.
  /// </summary>
  internal static int CompareDeviceRest(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device obj, int n, Microsoft.FSharp.Core.Unit unitVar)
  {
    // A positive type result already decides the order. CompareDeviceExtended returns negative
    // results itself and passes only zero or positive ones here, so the else branch runs on a type
    // tie.
    if (n > 0) { return n; }
    else
    {
      var genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      // Child board arrays are compared first, then nested device arrays, then function packages,
      // each with the generic comparer, so nested elements are ordered by the comparison their own
      // type provides.
      int num = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Pcb[]>(genericComparer, @this.pcbs, obj.pcbs);
      if (num >= 0) { if (num > 0) { return num; } else
      {
        var genericComparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        int num2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Device[]>(genericComparer2, @this.devices, obj.devices);
        if (num2 >= 0) { if (num2 > 0) { return num2; } else
        {
          var genericComparer3 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int num3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FunctionPackage[]>(genericComparer3, @this.functionPackages, obj.functionPackages);
          if (num3 >= 0) { if (num3 > 0) { return num3; } else
          {
            int num4;
            num4 = string.CompareOrdinal(@this.picture, obj.picture);
            if (num4 >= 0) { if (num4 > 0) { return num4; } else
            {
              // The name and location strings decide only when every field from model through
              // picture ties, and their result, possibly zero, is the final answer.
              return CompareDeviceStrings(@this, obj, null);
            } } else return num4;
          } } else return num3;
        } } else return num2;
      } } else return num;
    }
  }

  /// <summary>
  /// Entry point of the plain Device ordering, fourteen fields in all. It compares model,
  /// articleNumber, serialNumber, productionDate and type here. Then, through CompareDeviceRest, it
  /// compares pcbs, devices, functionPackages and picture. Finally, through CompareDeviceStrings,
  /// it compares name, plant, hall, cell and userItem.
  /// </summary>
  internal static int CompareDeviceExtended(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device obj, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num;
    num = string.CompareOrdinal(@this.model, obj.model);
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.articleNumber, obj.articleNumber);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.serialNumber, obj.serialNumber);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          var genericComparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int num4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(genericComparer2, @this.productionDate, obj.productionDate);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            int num5 = string.CompareOrdinal(@this.type, obj.type);
            // A negative type result is returned here, while zero or positive goes to
            // CompareDeviceRest. For example, type "A" against "B" gives a negative value and
            // stops here, and "B" against "A" passes a positive value that CompareDeviceRest
            // returns unchanged.
            if (num5 >= 0)
            {
              return CompareDeviceRest(@this, obj, num5, null);
            } else return num5;
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  /// <summary>
  /// Performs the same five-field ordinal tie-break as CompareDeviceStrings and ends the
  /// comparer-aware chain started by CompareDeviceExtendedWithComparer.
  /// </summary>
  internal static int CompareDeviceStringsOrdinal(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device objTemp, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num = string.CompareOrdinal(@this.name, objTemp.name);
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.plant, objTemp.plant);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.hall, objTemp.hall);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          int num4 = string.CompareOrdinal(@this.cell, objTemp.cell);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            return string.CompareOrdinal(@this.userItem, objTemp.userItem);
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  /// <summary>
  /// Comparer-aware twin of CompareDeviceRest, with the same rule for temp and the same field
  /// order, but pcbs, devices and functionPackages are compared with comp so it carries into nested
  /// elements.
  /// </summary>
  internal static int CompareDeviceRestWithComparer(System.Collections.IComparer comp, Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device objTemp, int temp, Microsoft.FSharp.Core.Unit unitVar)
  {
    if (temp > 0) { return temp; }
    else
    {
      var comp2 = comp;
      int num = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Pcb[]>(comp2, @this.pcbs, objTemp.pcbs);
      if (num >= 0) { if (num > 0) { return num; } else
      {
        var comp3 = comp;
        int num2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Device[]>(comp3, @this.devices, objTemp.devices);
        if (num2 >= 0) { if (num2 > 0) { return num2; } else
        {
          var comp4 = comp;
          int num3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FunctionPackage[]>(comp4, @this.functionPackages, objTemp.functionPackages);
          if (num3 >= 0) { if (num3 > 0) { return num3; } else
          {
            int num4 = string.CompareOrdinal(@this.picture, objTemp.picture);
            if (num4 >= 0) { if (num4 > 0) { return num4; } else
            {
              return CompareDeviceStringsOrdinal(@this, objTemp, null);
            } } else return num4;
          } } else return num3;
        } } else return num2;
      } } else return num;
    }
  }

  /// <summary>
  /// Comparer-aware entry point with the same fourteen-field order as CompareDeviceExtended.
  /// Strings still compare ordinally, and comp is used only for productionDate and the arrays.
  /// </summary>
  internal static int CompareDeviceExtendedWithComparer(System.Collections.IComparer comp, Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device objTemp, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num = string.CompareOrdinal(@this.model, objTemp.model);
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.articleNumber, objTemp.articleNumber);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.serialNumber, objTemp.serialNumber);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          var comp2 = comp;
          int num4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(comp2, @this.productionDate, objTemp.productionDate);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            int num5 = string.CompareOrdinal(@this.type, objTemp.type);
            if (num5 >= 0)
            {
              // comp is passed on so the rest stage compares the arrays with it too.
              return CompareDeviceRestWithComparer(comp, @this, objTemp, num5, null);
            } else return num5;
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  /// <summary>
  /// Folds fourteen fields into one hash in the reverse of the comparison order: userItem, cell,
  /// hall, plant, name, picture, functionPackages, devices, pcbs, type, productionDate,
  /// serialNumber, articleNumber, model.
  /// </summary>
  internal static int GetDeviceHash(System.Collections.IEqualityComparer comp, Torvavel.Tpsi.Devices.Device @this, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num = 0;
    // Every field step uses the same mix: num becomes -1640531527 + (fieldHash + (num << 6) + (num
    // >> 2)). Earlier fields are thus spread through later shifts, and reordering fields changes
    // the result. The right shift is arithmetic, so a negative num keeps its sign bits. Starting
    // from num 0 with a null userItem, the first step leaves num at -1640531527.
    int num2 = -1640531527;
    string text = @this.userItem;
    // A null string adds 0 instead of throwing, so two devices with null in the same field hash
    // that field alike.
    int num3; if (text != null)
    {
      num3 = text.GetHashCode();
    } else num3 = 0;
    num = num2 + (num3 + (((num) << 6) + ((num) >> 2)));
    int num4 = -1640531527;
    text = @this.cell;
    int num5;
    if (text != null)
    {
      num5 = text.GetHashCode();
    } else num5 = 0;
    num = num4 + (num5 + (((num) << 6) + ((num) >> 2)));
    int num6 = -1640531527;
    text = @this.hall;
    int num7; if (text != null)
    {
      num7 = text.GetHashCode();
    } else num7 = 0;
    num = num6 + (num7 + (((num) << 6) + ((num) >> 2)));
    int num8 = -1640531527;
    text = @this.plant;
    int num9; if (text != null)
    {
      num9 = text.GetHashCode();
    } else num9 = 0;
    num = num8 + (num9 + (((num) << 6) + ((num) >> 2)));
    int num10 = -1640531527;
    text = @this.name;
    int num11; if (text != null)
    {
      num11 = text.GetHashCode();
    } else num11 = 0;
    num = num10 + (num11 + (((num) << 6) + ((num) >> 2)));
    int num12 = -1640531527;
    text = @this.picture;
    int num13; if (text != null)
    {
      num13 = text.GetHashCode();
    } else num13 = 0;
    num = num12 + (num13 + (((num) << 6) + ((num) >> 2)));
    var comp2 = comp;
    // Array and date fields are hashed through comp, so a custom IEqualityComparer affects them
    // and their nested elements, while string fields always use string.GetHashCode.
    int num14 =
    Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FunctionPackage[]>(comp2, @this.functionPackages);
    num = -1640531527 + (num14 + (((num) << 6) + ((num) >> 2)));
    var comp3 = comp;
    int num15 =
    Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Device[]>(comp3, @this.devices);
    num = -1640531527 + (num15 + (((num) << 6) + ((num) >> 2)));
    var comp4 = comp;
    int num16 =
    Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Pcb[]>(comp4, @this.pcbs);
    num = -1640531527 + (num16 + (((num) << 6) + ((num) >> 2)));
    int num17 = -1640531527;
    text = @this.type;
    int num18;
    if (text != null)
    {
      num18 = text.GetHashCode();
    } else num18 = 0;
    num = num17 + (num18 + (((num) << 6) + ((num) >> 2)));
    var comp5 = comp;
    int num19 =
    Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp5, @this.productionDate);
    num = -1640531527 + (num19 + (((num) << 6) + ((num) >> 2)));
    int num20 = -1640531527;
    text = @this.serialNumber;
    int num21;
    if (text != null)
    {
      num21 = text.GetHashCode();
    } else num21 = 0;
    num = num20 + (num21 + (((num) << 6) + ((num) >> 2)));
    int num22 = -1640531527;
    text = @this.articleNumber;
    int num23; if (text != null)
    {
      num23 = text.GetHashCode();
    } else num23 = 0;
    num = num22 + (num23 + (((num) << 6) + ((num) >> 2)));
    int num24 = -1640531527;
    text = @this.model;
    int num25; if (text != null)
    {
      num25 = text.GetHashCode();
    } else num25 = 0;
    // The result of the model step, the last in the sequence, is returned directly as the hash.
    return num24 + (num25 + (((num) << 6) + ((num) >> 2)));
  }

  /// <summary>
  /// Equality with an external comparer: pcbs, devices and functionPackages are checked through
  /// comp, then picture, name, plant, hall, cell and userItem with ordinal string equality,
  /// stopping with false at the first mismatch.
  /// </summary>
  internal static bool AreDevicesEqualWithComparer(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device that, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
  {
    var comp2 = comp;
    bool flag = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Pcb[]>(comp2, @this.pcbs, that.pcbs);
    if (flag)
    {
      var comp3 = comp;
      bool flag2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Device[]>(comp3, @this.devices, that.devices);
      if (flag2)
      {
        var comp4 = comp;
        bool flag3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FunctionPackage[]>(comp4, @this.functionPackages, that.functionPackages);
        if (flag3)
        {
          // Static string.Equals compares ordinally, treats two nulls as equal and a null against
          // a non-null as unequal.
          bool flag4 = string.Equals(@this.picture, that.picture);
          if (flag4)
          {
            bool flag5 = string.Equals(@this.name, that.name);
            if (flag5)
            {
              bool flag6 = string.Equals(@this.plant, that.plant);
              if (flag6)
              {
                bool flag7 = string.Equals(@this.hall, that.hall);
                if (flag7)
                {
                  bool flag8 = string.Equals(@this.cell, that.cell);
                  if (flag8)
                  {
                    return string.Equals(@this.userItem, that.userItem);
                  } else return false;
                } else return false;
              } else return false;
            } else return false;
          } else return false;
        } else return false;
      } else return false;
    } else return false;
  }

  /// <summary>
  /// Equality without an external comparer: checks type first, then the three arrays with F#
  /// generic equality, then picture, name, plant, hall, cell and userItem, and returns false at the
  /// first difference.
  /// </summary>
  internal static bool AreDevicesEqual(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device obj, Microsoft.FSharp.Core.Unit unitVar)
  {
    bool flag = string.Equals(@this.type, obj.type);
    if (flag)
    {
      // Under F# generic equality, arrays are equal when they have the same length and
      // pairwise-equal elements.
      bool flag2 =
      Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Pcb[]>(@this.pcbs, obj.pcbs);
      if (flag2)
      {
        bool flag3 =
        Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Device[]>(@this.devices, obj.devices);
        if (flag3)
        {
          bool flag4 =
          Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FunctionPackage[]>(@this.functionPackages, obj.functionPackages);
          if (flag4)
          {
            bool flag5 = string.Equals(@this.picture, obj.picture);
            if (flag5)
            {
              bool flag6 = string.Equals(@this.name, obj.name);
              if (flag6)
              {
                bool flag7 = string.Equals(@this.plant, obj.plant);
                if (flag7)
                {
                  bool flag8 = string.Equals(@this.hall, obj.hall);
                  if (flag8)
                  {
                    bool flag9 = string.Equals(@this.cell, obj.cell);
                    if (flag9)
                    {
                      return string.Equals(@this.userItem, obj.userItem);
                    } else return false;
                  } else return false;
                } else return false;
              } else return false;
            } else return false;
          } else return false;
        } else return false;
      } else return false;
    } else return false;
  }
}
}
