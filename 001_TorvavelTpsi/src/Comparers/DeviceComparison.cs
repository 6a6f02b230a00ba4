namespace Comparers {
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Torvavel.Tpsi;
using Torvavel.Tpsi.Devices;

internal static class DeviceComparison
{
  internal static int ComparePcb(Torvavel.Tpsi.Devices.Pcb @this, Torvavel.Tpsi.Devices.Pcb obj, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num;
    num = string.CompareOrdinal(@this.gj, obj.gj);
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.gk, obj.gk);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.gl, obj.gl);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          var genericComparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int num4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(genericComparer2, @this.gm, obj.gm);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            var genericComparer3 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Software[]>(genericComparer3, @this.gn, obj.gn);
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  internal static int ComparePcbWithComparer(System.Collections.IComparer comp, Torvavel.Tpsi.Devices.Pcb @this, Torvavel.Tpsi.Devices.Pcb objTemp, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num = string.CompareOrdinal(@this.gj, objTemp.gj);
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.gk, objTemp.gk);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.gl, objTemp.gl);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          var comp2 = comp;
          int num4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(comp2, @this.gm, objTemp.gm);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            var comp3 = comp;
            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Software[]>(comp3, @this.gn, objTemp.gn);
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  internal static int CompareDeviceStrings(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device obj, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num;
    num = string.CompareOrdinal(@this.gx, obj.gx);
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.gy, obj.gy);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.gz, obj.gz);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          int num4 = string.CompareOrdinal(@this.ha, obj.ha);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            return string.CompareOrdinal(@this.hb, obj.hb);
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  internal static int CompareDeviceRest(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device obj, int n, Microsoft.FSharp.Core.Unit unitVar)
  {
    if (n > 0) { return n; }
    else
    {
      var genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      int num = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Pcb[]>(genericComparer, @this.gt, obj.gt);
      if (num >= 0) { if (num > 0) { return num; } else
      {
        var genericComparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        int num2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Device[]>(genericComparer2, @this.gu, obj.gu);
        if (num2 >= 0) { if (num2 > 0) { return num2; } else
        {
          var genericComparer3 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int num3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FunctionPackage[]>(genericComparer3, @this.gv, obj.gv);
          if (num3 >= 0) { if (num3 > 0) { return num3; } else
          {
            int num4;
            num4 = string.CompareOrdinal(@this.gw, obj.gw);
            if (num4 >= 0) { if (num4 > 0) { return num4; } else
            {
              return CompareDeviceStrings(@this, obj, null);
            } } else return num4;
          } } else return num3;
        } } else return num2;
      } } else return num;
    }
  }

  internal static int CompareDeviceExtended(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device obj, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num;
    num = string.CompareOrdinal(@this.go, obj.go);
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.gp, obj.gp);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.gq, obj.gq);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          var genericComparer2 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          int num4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(genericComparer2, @this.gr, obj.gr);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            int num5 = string.CompareOrdinal(@this.gs, obj.gs);
            if (num5 >= 0)
            {
              return CompareDeviceRest(@this, obj, num5, null);
            } else return num5;
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  internal static int CompareDeviceStringsOrdinal(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device objTemp, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num = string.CompareOrdinal(@this.gx, objTemp.gx);
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.gy, objTemp.gy);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.gz, objTemp.gz);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          int num4 = string.CompareOrdinal(@this.ha, objTemp.ha);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            return string.CompareOrdinal(@this.hb, objTemp.hb);
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  internal static int CompareDeviceRestWithComparer(System.Collections.IComparer comp, Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device objTemp, int temp, Microsoft.FSharp.Core.Unit unitVar)
  {
    if (temp > 0) { return temp; }
    else
    {
      var comp2 = comp;
      int num = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Pcb[]>(comp2, @this.gt, objTemp.gt);
      if (num >= 0) { if (num > 0) { return num; } else
      {
        var comp3 = comp;
        int num2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Device[]>(comp3, @this.gu, objTemp.gu);
        if (num2 >= 0) { if (num2 > 0) { return num2; } else
        {
          var comp4 = comp;
          int num3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FunctionPackage[]>(comp4, @this.gv, objTemp.gv);
          if (num3 >= 0) { if (num3 > 0) { return num3; } else
          {
            int num4 = string.CompareOrdinal(@this.gw, objTemp.gw);
            if (num4 >= 0) { if (num4 > 0) { return num4; } else
            {
              return CompareDeviceStringsOrdinal(@this, objTemp, null);
            } } else return num4;
          } } else return num3;
        } } else return num2;
      } } else return num;
    }
  }

  internal static int CompareDeviceExtendedWithComparer(System.Collections.IComparer comp, Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device objTemp, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num = string.CompareOrdinal(@this.go, objTemp.go);
    if (num >= 0) { if (num > 0) { return num; } else
    {
      int num2 = string.CompareOrdinal(@this.gp, objTemp.gp);
      if (num2 >= 0) { if (num2 > 0) { return num2; } else
      {
        int num3 = string.CompareOrdinal(@this.gq, objTemp.gq);
        if (num3 >= 0) { if (num3 > 0) { return num3; } else
        {
          var comp2 = comp;
          int num4 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<DateTime>(comp2, @this.gr, objTemp.gr);
          if (num4 >= 0) { if (num4 > 0) { return num4; } else
          {
            int num5 = string.CompareOrdinal(@this.gs, objTemp.gs);
            if (num5 >= 0)
            {
              return CompareDeviceRestWithComparer(comp, @this, objTemp, num5, null);
            } else return num5;
          } } else return num4;
        } } else return num3;
      } } else return num2;
    } } else return num;
  }

  internal static int GetDeviceHash(System.Collections.IEqualityComparer comp, Torvavel.Tpsi.Devices.Device @this, Microsoft.FSharp.Core.Unit unitVar)
  {
    int num = 0;
    int num2 = -1640531527;
    string text = @this.hb;
    int num3; if (text != null)
    {
      num3 = text.GetHashCode();
    } else num3 = 0;
    num = num2 + (num3 + (((num) << 6) + ((num) >> 2)));
    int num4 = -1640531527;
    text = @this.ha;
    int num5;
    if (text != null)
    {
      num5 = text.GetHashCode();
    } else num5 = 0;
    num = num4 + (num5 + (((num) << 6) + ((num) >> 2)));
    int num6 = -1640531527;
    text = @this.gz;
    int num7; if (text != null)
    {
      num7 = text.GetHashCode();
    } else num7 = 0;
    num = num6 + (num7 + (((num) << 6) + ((num) >> 2)));
    int num8 = -1640531527;
    text = @this.gy;
    int num9; if (text != null)
    {
      num9 = text.GetHashCode();
    } else num9 = 0;
    num = num8 + (num9 + (((num) << 6) + ((num) >> 2)));
    int num10 = -1640531527;
    text = @this.gx;
    int num11; if (text != null)
    {
      num11 = text.GetHashCode();
    } else num11 = 0;
    num = num10 + (num11 + (((num) << 6) + ((num) >> 2)));
    int num12 = -1640531527;
    text = @this.gw;
    int num13; if (text != null)
    {
      num13 = text.GetHashCode();
    } else num13 = 0;
    num = num12 + (num13 + (((num) << 6) + ((num) >> 2)));
    var comp2 = comp;
    int num14 =
    Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FunctionPackage[]>(comp2, @this.gv);
    num = -1640531527 + (num14 + (((num) << 6) + ((num) >> 2)));
    var comp3 = comp;
    int num15 =
    Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Device[]>(comp3, @this.gu);
    num = -1640531527 + (num15 + (((num) << 6) + ((num) >> 2)));
    var comp4 = comp;
    int num16 =
    Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Pcb[]>(comp4, @this.gt);
    num = -1640531527 + (num16 + (((num) << 6) + ((num) >> 2)));
    int num17 = -1640531527;
    text = @this.gs;
    int num18;
    if (text != null)
    {
      num18 = text.GetHashCode();
    } else num18 = 0;
    num = num17 + (num18 + (((num) << 6) + ((num) >> 2)));
    var comp5 = comp;
    int num19 =
    Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp5, @this.gr);
    num = -1640531527 + (num19 + (((num) << 6) + ((num) >> 2)));
    int num20 = -1640531527;
    text = @this.gq;
    int num21;
    if (text != null)
    {
      num21 = text.GetHashCode();
    } else num21 = 0;
    num = num20 + (num21 + (((num) << 6) + ((num) >> 2)));
    int num22 = -1640531527;
    text = @this.gp;
    int num23; if (text != null)
    {
      num23 = text.GetHashCode();
    } else num23 = 0;
    num = num22 + (num23 + (((num) << 6) + ((num) >> 2)));
    int num24 = -1640531527;
    text = @this.go;
    int num25; if (text != null)
    {
      num25 = text.GetHashCode();
    } else num25 = 0;
    return num24 + (num25 + (((num) << 6) + ((num) >> 2)));
  }

  internal static bool AreDevicesEqualWithComparer(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device that, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
  {
    var comp2 = comp;
    bool flag = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Pcb[]>(comp2, @this.gt, that.gt);
    if (flag)
    {
      var comp3 = comp;
      bool flag2 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Device[]>(comp3, @this.gu, that.gu);
      if (flag2)
      {
        var comp4 = comp;
        bool flag3 = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FunctionPackage[]>(comp4, @this.gv, that.gv);
        if (flag3)
        {
          bool flag4 = string.Equals(@this.gw, that.gw);
          if (flag4)
          {
            bool flag5 = string.Equals(@this.gx, that.gx);
            if (flag5)
            {
              bool flag6 = string.Equals(@this.gy, that.gy);
              if (flag6)
              {
                bool flag7 = string.Equals(@this.gz, that.gz);
                if (flag7)
                {
                  bool flag8 = string.Equals(@this.ha, that.ha);
                  if (flag8)
                  {
                    return string.Equals(@this.hb, that.hb);
                  } else return false;
                } else return false;
              } else return false;
            } else return false;
          } else return false;
        } else return false;
      } else return false;
    } else return false;
  }

  internal static bool AreDevicesEqual(Torvavel.Tpsi.Devices.Device @this, Torvavel.Tpsi.Devices.Device obj, Microsoft.FSharp.Core.Unit unitVar)
  {
    bool flag = string.Equals(@this.gs, obj.gs);
    if (flag)
    {
      bool flag2 =
      Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Pcb[]>(@this.gt, obj.gt);
      if (flag2)
      {
        bool flag3 =
        Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Device[]>(@this.gu, obj.gu);
        if (flag3)
        {
          bool flag4 =
          Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FunctionPackage[]>(@this.gv, obj.gv);
          if (flag4)
          {
            bool flag5 = string.Equals(@this.gw, obj.gw);
            if (flag5)
            {
              bool flag6 = string.Equals(@this.gx, obj.gx);
              if (flag6)
              {
                bool flag7 = string.Equals(@this.gy, obj.gy);
                if (flag7)
                {
                  bool flag8 = string.Equals(@this.gz, obj.gz);
                  if (flag8)
                  {
                    bool flag9 = string.Equals(@this.ha, obj.ha);
                    if (flag9)
                    {
                      return string.Equals(@this.hb, obj.hb);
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
