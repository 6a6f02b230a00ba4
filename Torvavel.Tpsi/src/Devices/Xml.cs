/*
 * Turns an XML text into an array of Device records using the FSharp.Data runtime helpers.
 * getAllDevices reads the root and hands each device child to ParseDevice. ParseDevice reads the
 * device's own text fields and builds its pcb entries with ParsePcb, which builds its sw entries
 * with ParseSoftware. It also builds licences with ParseFunctionPackage and calls itself on nested
 * device children, so the result mirrors the XML nesting. Optional elements fall back to fixed
 * defaults, while required ones go through GetNonOptionalValue, which fails when the value is
 * absent.
 */
using FSharp.Data.Runtime;
using FSharp.Data.Runtime.BaseTypes;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.Operators;
using System;
using System.IO;

namespace Torvavel.Tpsi.Devices
{
  public static partial class Xml
  {
    /// <summary>The text of a productiondate element as a date; none, or text that is no date, gives DateTime.MinValue.</summary>
    internal static DateTime getProductionDate(FSharpOption<XmlElement> productionDate)
    {
      // Parsing with the invariant culture makes the result independent of the machine's regional
      // settings.
      return productionDate != null && DateTime.TryParse(productionDate.Value.XElement.Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date)
        ? date : DateTime.MinValue;
    }

    /// <summary>A licence (lic element): its id attribute, and its text as the name.</summary>
    internal static FunctionPackage ParseFunctionPackage(XmlElement lic)
    {
      // XElement.Value joins the text of all descendants, so the name includes any text in nested
      // elements of lic.
      return new FunctionPackage(lic.XElement.Attribute("id")?.Value ?? "", lic.XElement.Value);
    }

    /// <summary>
    /// Builds a Software entry from a name and a combined version string. The name is required; the
    /// version and buildversion elements are optional.
    /// </summary>
    internal static Software ParseSoftware(XmlElement software)
    {
      string item;
      var matchValue = XmlRuntime.TryGetValue(XmlRuntime.GetChild(software, "name"));
      item = TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(matchValue), matchValue);
      string item2;
      XmlElement versionElement = XmlRuntime.GetChild(software, "version");
      // A missing version value becomes "", so the combined version can start directly with the
      // build suffix.
      item2 = DefaultArg<string>(TextRuntime.ConvertString(XmlRuntime.TryGetValue(versionElement)), "");
      FSharpOption<string> matchValue2;
      // The matchValue variable is reused here to hold the optional buildversion text.
      matchValue = XmlRuntime.ConvertOptional<string>(software, "buildversion", t =>
      {
        var value = XmlRuntime.TryGetValue(t);
        return TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(value), value);
      });
      string bbVer;
      if (matchValue != null)
      {
        matchValue2 = matchValue;
        var str = matchValue2.Value;
        // Formats ".%s", which puts a dot before the build number. For example, version 2.1 with
        // buildversion 7 gives "2.1.7", and buildversion 7 without a version gives ".7".
        bbVer = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<string, string>>(FSharpFunc<string, string>.FromConverter(x => x), new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(".%s")).Invoke(str);
      }
      else
      {
        // Without buildversion, no dot is added, so version 2.1 stays "2.1".
        bbVer = "";
      }
      var bbVer2 = bbVer;
      return new Software(item, item2 + bbVer2);
    }

    /// <summary>
    /// Builds a Pcb from a required name, an article number, an optional serial number, a
    /// production date and its sw children.
    /// </summary>
    internal static Pcb ParsePcb(XmlElement pcb)
    {
      var matchValue = XmlRuntime.TryGetValue(XmlRuntime.GetChild(pcb, "name"));
      string item = TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(matchValue), matchValue);
      // The article number comes from torvavelnumber when that element is present, and from
      // ordernumber otherwise.
      matchValue = XmlRuntime.ConvertOptional<string>(pcb, "torvavelnumber", t =>
      {
        var value = XmlRuntime.TryGetValue(t);
        return TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(value), value);
      });
      FSharpOption<string> matchValue2;
      string item2;
      if (matchValue != null)
      {
        item2 = matchValue.Value;
      }
      else
      {
        matchValue2 = XmlRuntime.ConvertOptional<string>(pcb, "ordernumber", t =>
        {
          var value = XmlRuntime.TryGetValue(t);
          return TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(value), value);
        });
        if (matchValue2 == null)
        {
          // A pcb with neither torvavelnumber nor ordernumber cannot be parsed, and this exception
          // ends the whole getAllDevices call.
          throw new Exception("No ArticleNumber found!");
        }
        item2 = matchValue2.Value;
      }
      matchValue = XmlRuntime.ConvertOptional<string>(pcb, "serialnumber", t =>
      {
        var value = XmlRuntime.TryGetValue(t);
        return TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(value), value);
      });
      // A missing serial number becomes "".
      string item3 = DefaultArg<string>(matchValue, "");
      // A missing or unparsable productiondate becomes DateTime.MinValue through
      // getProductionDate.
      DateTime productionDate = getProductionDate(XmlRuntime.ConvertOptional<XmlElement>(pcb, "productiondate", t => t));
      XmlElement[] source = XmlRuntime.ConvertArray<XmlElement>(pcb, "sw", t => t);
      if (source == null)
        throw new ArgumentNullException("array");
      var source2 = new Software[source.Length];
      int num = 0;
      // Each sw element is parsed in document order into the slot with the same index.
      while (num < source2.Length)
      {
        source2[num] = ParseSoftware(source[num]);
        num++;
      }
      return new Pcb(item, item2, item3, productionDate, source2);
    }

    /// <summary>
    /// Builds one Device and, through the recursive call on device children, every device nested
    /// below it.
    /// </summary>
    internal static Device ParseDevice(XmlElement device)
    {
      // Name, torvavelnumber, serialnumber and pict default to "" when absent. Type defaults to
      // "unknown type" instead.
      string item = DefaultArg<string>(XmlRuntime.ConvertOptional<string>(device, "name", t =>
      {
        var value = XmlRuntime.TryGetValue(t);
        return TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(value), value);
      }), "");
      string item2 = DefaultArg<string>(XmlRuntime.ConvertOptional<string>(device, "torvavelnumber", t =>
      {
        var value = XmlRuntime.TryGetValue(t);
        return TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(value), value);
      }), "");
      string serialNumber = DefaultArg<string>(XmlRuntime.ConvertOptional<string>(device, "serialnumber", t =>
      {
        var value = XmlRuntime.TryGetValue(t);
        return TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(value), value);
      }), "");
      DateTime productionDate = getProductionDate(XmlRuntime.ConvertOptional<XmlElement>(device, "productiondate", t => t));
      string item4 = DefaultArg<string>(XmlRuntime.ConvertOptional<string>(device, "type", t =>
      {
        var value = XmlRuntime.TryGetValue(t);
        return TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(value), value);
      }), "unknown type");
      Pcb[] array;
      XmlElement[] source = XmlRuntime.ConvertArray<XmlElement>(device, "pcb", t => t);
      if (source == null)
        throw new ArgumentNullException("array");
      var source2 = new Pcb[source.Length];
      int num = 0;
      while (num < source2.Length)
      {
        source2[num] = ParsePcb(source[num]);
        num++;
      }
      array = source2;
      FunctionPackage[] array2;
      // When the licenses element is absent, the device gets an empty licence array rather than
      // null. When it is present, its lic children are parsed in order.
      var matchValue = XmlRuntime.ConvertOptional<XmlElement>(device, "licenses", t => t);
      FSharpOption<XmlElement> matchValue2;
      XmlElement licenses;
      if (matchValue == null)
      {
        array2 = new FunctionPackage[0];
      }
      else
      {
        matchValue2 = matchValue;
        licenses = matchValue2.Value;
        source = XmlRuntime.ConvertArray<XmlElement>(licenses, "lic", t => t);
        if (source == null)
          throw new ArgumentNullException("array");
        FunctionPackage[] array3;
        var source3 = new FunctionPackage[source.Length];
        num = 0;
        while (num < source3.Length)
        {
          source3[num] = ParseFunctionPackage(source[num]);
          num++;
        }
        array3 = source3;
        array2 = array3;
      }
      FunctionPackage[] array4 = array2;
      // Recursion on the device children is how nested devices get parsed, and it ends at devices
      // with no device child.
      source = XmlRuntime.ConvertArray<XmlElement>(device, "device", t => t);
      if (source == null)
        throw new ArgumentNullException("array");
      Device[] array5;
      var source4 = new Device[source.Length];
      num = 0;
      while (num < source4.Length)
      {
        source4[num] = ParseDevice(source[num]);
        num++;
      }
      array5 = source4;
      string item3 = DefaultArg<string>(XmlRuntime.ConvertOptional<string>(device, "pict", t =>
      {
        var value = XmlRuntime.TryGetValue(t);
        return TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(value), value);
      }), "");
      // When a location is present, all five of its children (name, plant, hall, cell, useritem1)
      // are required. When the location is absent, all five fields become "".
      matchValue = XmlRuntime.ConvertOptional<XmlElement>(device, "location", t => t);
      Tuple<string, string, string, string, string> tuple4;
      FSharpOption<XmlElement> matchValue3;
      XmlElement item7;
      FSharpOption<string> matchValue4;
      string item5;
      string item8;
      if (matchValue == null)
      {
        // The tuple holds the values in the order name, plant, hall, cell, useritem1.
        tuple4 = new Tuple<string, string, string, string, string>("", "", "", "", "");
      }
      else
      {
        matchValue3 = matchValue;
        item7 = matchValue3.Value;
        matchValue4 = XmlRuntime.TryGetValue(XmlRuntime.GetChild(item7, "name"));
        item5 = TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(matchValue4), matchValue4);
        matchValue4 = XmlRuntime.TryGetValue(XmlRuntime.GetChild(item7, "plant"));
        string item9 = TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(matchValue4), matchValue4);
        matchValue4 = XmlRuntime.TryGetValue(XmlRuntime.GetChild(item7, "hall"));
        item8 = TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(matchValue4), matchValue4);
        matchValue4 = XmlRuntime.TryGetValue(XmlRuntime.GetChild(item7, "cell"));
        string item10 = TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(matchValue4), matchValue4);
        matchValue4 = XmlRuntime.TryGetValue(XmlRuntime.GetChild(item7, "useritem1"));
        tuple4 = new Tuple<string, string, string, string, string>(item5, item9, item8, item10, TextRuntime.GetNonOptionalValue<string>("Value", TextRuntime.ConvertString(matchValue4), matchValue4));
      }
      var tuple3 = tuple4;
      string item11 = tuple3.Item5;
      var item13 = tuple3.Item2;
      var item6 = tuple3.Item1;
      var item12 = tuple3.Item3;
      var item14 = tuple3.Item4;
      // Device.New takes the child devices before the licences, the reverse of the order in which
      // they are parsed. It then takes pict and the location fields in tuple order.
      return Device.New(item, item2, serialNumber, productionDate, item4, array, array5, array4, item3, item6, item13, item12, item14, item11);
    }

    /// <summary>
    /// Only direct device children of the root are passed in here; deeper devices are reached
    /// through ParseDevice. Malformed XML or any failing element stops the whole call, so no
    /// partial array is returned.
    /// </summary>
    public static Device[] getAllDevices(string xml)
    {
      XmlElement root = XmlElement.Create(new StringReader(xml));
      XmlElement[] source = XmlRuntime.ConvertArray<XmlElement>(root, "device", t => t);
      if (source == null)
        throw new ArgumentNullException("array");
      var source2 = new Device[source.Length];
      int num = 0;
      while (num < source2.Length)
      {
        // Devices keep the order in which they appear in the XML.
        source2[num] = ParseDevice(source[num]);
        num++;
      }
      return source2;
    }
  }
}
