/*
 * Maps each Enum_Nahtform value to display data for a form: a text from AppResources, a resource
 * URI for an SVG image with or without dimensions, and, for each of seven input parameters,
 * whether it is shown, its default value and its allowed range. All methods are stateless
 * extension methods that switch on the value, so they can be called in any order. Values not named
 * in a switch fall back to an empty string, null, false, 0 or the range (0, 99). Both image
 * methods clamp the layer count to 1 through 5 before building the file name.
 */
using System;
using TorroVik.Utils.Resources;

namespace TorroVik.Utils.Enums
{
    /// <summary>
    /// Each parameter (Materialdicke, Nahtdicke, Spalt, Öffnungswinkel, Nahtüberhöhung, Steg,
    /// Nahtbreite, Versatz) has an Is…Visible, a Get…DefaultValue and a GetMinMax… method. Changing
    /// one form's rules means editing all three so the default stays inside the range.
    /// </summary>
    public static class Enum_Nahtform_Extensions
    {
        /// <summary>
        /// Returns the AppResources text for each of the eight named members. Any other value, such
        /// as an undefined integer cast to the enum, gets an empty string rather than null, so
        /// callers can bind it without a null check.
        /// </summary>
        public static String ToLocalizationString(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return AppResources.Kehlnaht;
                case Enum_Nahtform.v:
                    return AppResources.VNaht;
                case Enum_Nahtform.ueb:
                    return AppResources.Überlappnaht;
                case Enum_Nahtform.hv:
                    return AppResources.HVNaht;
                case Enum_Nahtform.eck:
                    return AppResources.Ecknaht;
                case Enum_Nahtform.i:
                    return AppResources.INaht;
                case Enum_Nahtform.stir:
                    return AppResources.Stirnflankennaht;
                case Enum_Nahtform.auf:
                    return AppResources.Auftragung;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds a resource URI whose path names an SVG under Images.Nahtformen.mitBemassung and
        /// whose query names the TorroVik.Utils assembly. The layer count lagen goes into the file
        /// name for k, v, ueb, hv and eck. type chooses a "_wig" file only for k, ueb, eck and i.
        /// For example, (k, 3, "wig") gives
        /// "...mitBemassung.k_naht_3_wig.svg?assembly=TorroVik.Utils".
        /// </summary>
        public static String ImageSourceStringmitBemassung(this Enum_Nahtform g, Int32 lagen = 1, String type = "mig")
        {
            // Clamps lagen so that only files numbered 1 to 5 are requested. A lagen of 0 or -2
            // becomes 1, and 7 becomes 5.
            if (lagen < 1) lagen = 1;
            else if (lagen > 5) lagen = 5; 

            switch (g)
            {
                case Enum_Nahtform.k:
                    // This is a plain case-sensitive string comparison, so "WIG" or "Wig" takes
                    // the else branch and gets the file without the "_wig" suffix. The default
                    // "mig" and any other text behave the same way.
                    if (type == "wig")
                        return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.k_naht_{lagen}_wig.svg?assembly=TorroVik.Utils";
                    else
                        return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.k_naht_{lagen}.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.v:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.v_naht_{lagen}.svg?assembly=TorroVik.Utils";
                // ueb uses file names that start with "s_naht", not "ueb".
                case Enum_Nahtform.ueb:
                    if (type == "wig")
                        return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.s_naht_{lagen}_wig.svg?assembly=TorroVik.Utils";
                    else
                        return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.s_naht_{lagen}.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.hv:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.hv_naht_{lagen}.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.eck:
                    if (type == "wig")
                        return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.eck_naht_{lagen}_wig.svg?assembly=TorroVik.Utils";
                    else
                        return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.eck_naht_{lagen}.svg?assembly=TorroVik.Utils";
                // For i, stir and auf the file number is fixed at 1, so lagen has no effect after
                // clamping. stir and auf also have no "_wig" variant.
                case Enum_Nahtform.i:
                    if (type == "wig")
                        return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.i_naht_1_wig.svg?assembly=TorroVik.Utils";
                    else
                        return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.i_naht_1.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.stir:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.stirnflankennaht_1.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.auf:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.mitBemassung.auftragung_1.svg?assembly=TorroVik.Utils";
                // Unlike ToLocalizationString, this fallback returns null, so callers must handle
                // a missing image.
                default:
                    return null;
            }
        }
        /// <summary>
        /// Works like ImageSourceStringmitBemassung but reads from the ohneBemassung folder. It has
        /// no type parameter, so no "_wig" file is ever chosen. lagen is clamped the same way and
        /// used only for k, v, ueb, hv and eck. For example, (ueb, 9) gives
        /// "...ohneBemassung.s_naht_5.svg...".
        /// </summary>
        public static String ImageSourceStringohneBemassung(this Enum_Nahtform g, Int32 lagen = 1)
        {
            // Same clamping as above: values below 1 become 1 and values above 5 become 5.
            if (lagen < 1) lagen = 1;
            else if (lagen > 5) lagen = 5;

            switch (g)
            {
                case Enum_Nahtform.k:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.ohneBemassung.k_naht_{lagen}.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.v:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.ohneBemassung.v_naht_{lagen}.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.ueb:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.ohneBemassung.s_naht_{lagen}.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.hv:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.ohneBemassung.hv_naht_{lagen}.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.eck:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.ohneBemassung.eck_naht_{lagen}.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.i:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.ohneBemassung.i_naht_1.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.stir:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.ohneBemassung.stirnflankennaht_1.svg?assembly=TorroVik.Utils";
                case Enum_Nahtform.auf:
                    return $"resource://TorroVik.Utils.Images.Nahtformen.ohneBemassung.auftragung_1.svg?assembly=TorroVik.Utils";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns true for all eight named members, so the Materialdicke field is hidden only for
        /// values outside the switch.
        /// </summary>
        public static Boolean IsMaterialdickeVisible(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return true;
                case Enum_Nahtform.v:
                    return true;
                case Enum_Nahtform.ueb:
                    return true;
                case Enum_Nahtform.hv:
                    return true;
                case Enum_Nahtform.eck:
                    return true;
                case Enum_Nahtform.i:
                    return true;
                case Enum_Nahtform.stir:
                    return true;
                case Enum_Nahtform.auf:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Default Materialdicke for each form. Every default lies inside that form's range from
        /// GetMinMaxMaterial. For example, v gives 5 within 2–12, and auf gives 8 within 1–19.
        /// </summary>
        public static Double GetMaterialDefaultValue(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return 4;
                case Enum_Nahtform.v:
                    return 5;
                case Enum_Nahtform.ueb:
                    return 2;
                case Enum_Nahtform.hv:
                    return 5;
                case Enum_Nahtform.eck:
                    return 4;
                case Enum_Nahtform.i:
                    return 3;
                case Enum_Nahtform.stir:
                    return 3;
                case Enum_Nahtform.auf:
                    return 8;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Item1 is the lower bound and Item2 the upper bound, as Single values. The bounds differ
        /// by form: for example, i allows 1–6 and stir allows 1–5.
        /// </summary>
        public static Tuple<Single, Single> GetMinMaxMaterial(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return new Tuple<Single, Single>(1, 12);
                case Enum_Nahtform.v:
                    return new Tuple<Single, Single>(2, 12);
                case Enum_Nahtform.ueb:
                    return new Tuple<Single, Single>(1, 12);
                case Enum_Nahtform.hv:
                    return new Tuple<Single, Single>(2, 12);
                case Enum_Nahtform.eck:
                    return new Tuple<Single, Single>(1, 12);
                case Enum_Nahtform.i:
                    return new Tuple<Single, Single>(1,  6);
                case Enum_Nahtform.stir:
                    return new Tuple<Single, Single>(1,  5);
                case Enum_Nahtform.auf:
                    return new Tuple<Single, Single>(1, 19);
                // This wide (0, 99) pair is the shared fallback range used by every GetMinMax
                // method for values without their own case.
                default:
                    return new Tuple<Single, Single>(0, 99);
            }
        }

        /// <summary>
        /// Only k and auf show the Nahtdicke field. The default and range methods below give real
        /// values only for these two.
        /// </summary>
        public static Boolean IsNahtdickeVisible(this Enum_Nahtform g)
        {
            return g == Enum_Nahtform.k || g == Enum_Nahtform.auf;
        }
        /// <summary>
        /// Returns 4 for k (range 1–11) and 3 for auf (range 1–8). Every other form gets 0, a value
        /// that is never used while the field is hidden.
        /// </summary>
        public static Double GetNahtdickeDefaultValue(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return 4;
                case Enum_Nahtform.auf:
                    return 3;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Returns the Nahtdicke bounds for k and auf, and the shared (0, 99) fallback for every
        /// other form.
        /// </summary>
        public static Tuple<Single, Single> GetMinMaxNahtdicke(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return new Tuple<Single, Single>( 1, 11);
                case Enum_Nahtform.auf:
                    return new Tuple<Single, Single>(1,  8);
                default:
                    return new Tuple<Single, Single>(0, 99);
            }
        }

        /// <summary>
        /// Shows the Spalt field for every named member except auf.
        /// </summary>
        public static Boolean IsSpaltVisible(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return true;
                case Enum_Nahtform.v:
                    return true;
                case Enum_Nahtform.ueb:
                    return true;
                case Enum_Nahtform.hv:
                    return true;
                case Enum_Nahtform.eck:
                    return true;
                case Enum_Nahtform.i:
                    return true;
                case Enum_Nahtform.stir:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Only v and hv have a nonzero default of 2. The other forms with a visible Spalt default
        /// to 0, which is their lower bound. v's range starts at 1, so a v entry cannot be set to
        /// 0.
        /// </summary>
        public static Double GetSpaltDefaultValue(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.v:
                    return 2;
                case Enum_Nahtform.hv:
                    return 2;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// auf has no case here and gets the fallback (0, 99), which matches its hidden Spalt
        /// field.
        /// </summary>
        public static Tuple<Single, Single> GetMinMaxSpalt(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return new Tuple<Single, Single>(0, 4);
                case Enum_Nahtform.v:
                    return new Tuple<Single, Single>(1, 5);
                case Enum_Nahtform.ueb:
                    return new Tuple<Single, Single>(0, 4);
                case Enum_Nahtform.hv:
                    return new Tuple<Single, Single>(0, 5);
                case Enum_Nahtform.eck:
                    return new Tuple<Single, Single>(0, 4);
                case Enum_Nahtform.i:
                    return new Tuple<Single, Single>(0, 3);
                case Enum_Nahtform.stir:
                    return new Tuple<Single, Single>(0, 2);
                default:
                    return new Tuple<Single, Single>(0, 99);
            }
        }

        /// <summary>
        /// Only k, v, hv and eck show the Öffnungswinkel field. ueb, i, stir and auf do not.
        /// </summary>
        public static Boolean IsÖffnungswinkelVisible(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return true;
                case Enum_Nahtform.v:
                    return true;
                case Enum_Nahtform.hv:
                    return true;
                case Enum_Nahtform.eck:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Defaults: k and eck 90, v 60, hv 45. Each lies inside its range below, for example 60
        /// within v's 0–90.
        /// </summary>
        public static Double GetÖffnungswinkelDefaultValue(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return 90;
                case Enum_Nahtform.v:
                    return 60;
                case Enum_Nahtform.hv:
                    return 45;
                case Enum_Nahtform.eck:
                    return 90;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// k and eck fall through to one shared case, so both allow 45–135. Changing that range for
        /// one of them means splitting the case labels.
        /// </summary>
        public static Tuple<Single, Single> GetMinMaxÖffnungswinkel(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.v:
                    return new Tuple<Single, Single>(0, 90);
                case Enum_Nahtform.hv:
                    return new Tuple<Single, Single>(0, 60);
                case Enum_Nahtform.k:
                case Enum_Nahtform.eck:
                    return new Tuple<Single, Single>(45, 135);
                default:
                    return new Tuple<Single, Single>(0, 99);
            }
        }

        /// <summary>
        /// Returns true for all eight named members, like IsMaterialdickeVisible.
        /// </summary>
        public static Boolean IsNahtüberhöhungVisible(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return true;
                case Enum_Nahtform.v:
                    return true;
                case Enum_Nahtform.ueb:
                    return true;
                case Enum_Nahtform.hv:
                    return true;
                case Enum_Nahtform.eck:
                    return true;
                case Enum_Nahtform.i:
                    return true;
                case Enum_Nahtform.stir:
                    return true;
                case Enum_Nahtform.auf:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Each default lies inside that form's range below. For example, i gives 3 within 1–12,
        /// and stir gives 4 within 1–5.
        /// </summary>
        public static Double GetNahtüberhöhungDefaultValue(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return 1;
                case Enum_Nahtform.v:
                    return 2;
                case Enum_Nahtform.ueb:
                    return 1;
                case Enum_Nahtform.hv:
                    return 2;
                case Enum_Nahtform.eck:
                    return 2;
                case Enum_Nahtform.i:
                    return 3;
                case Enum_Nahtform.stir:
                    return 4;
                case Enum_Nahtform.auf:
                    return 1;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Most forms allow 0 as the lower bound. i and stir require at least 1, so a reset to 0
        /// would fall below their range.
        /// </summary>
        public static Tuple<Single, Single> GetMinMaxNahtüberhöhung(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.k:
                    return new Tuple<Single, Single>(0, 6);
                case Enum_Nahtform.v:
                    return new Tuple<Single, Single>(0, 5);
                case Enum_Nahtform.ueb:
                    return new Tuple<Single, Single>(0, 5);
                case Enum_Nahtform.hv:
                    return new Tuple<Single, Single>(0, 5);
                case Enum_Nahtform.eck:
                    return new Tuple<Single, Single>(0, 6);
                case Enum_Nahtform.i:
                    return new Tuple<Single, Single>(1, 12);
                case Enum_Nahtform.stir:
                    return new Tuple<Single, Single>(1, 5);
                case Enum_Nahtform.auf:
                    return new Tuple<Single, Single>(0, 4);
                default:
                    return new Tuple<Single, Single>(0, 99);
            }
        }

        /// <summary>
        /// Only v and hv show the Steg field, and GetStegDefaultValue gives 2 to the same two
        /// forms.
        /// </summary>
        public static Boolean IsStegVisible(this Enum_Nahtform g)
        {
            return g == Enum_Nahtform.v || g == Enum_Nahtform.hv;
        }
        /// <summary>
        /// Returns 2 for v and hv and 0 otherwise. Both values lie inside the fixed range of
        /// GetMinMaxSteg.
        /// </summary>
        public static Double GetStegDefaultValue(this Enum_Nahtform g)
        {
            if (g == Enum_Nahtform.v || g == Enum_Nahtform.hv)
                return 2;
            else
                return 0;
        }
        /// <summary>
        /// Returns (0, 99) for every form, because g is not consulted.
        /// </summary>
        public static Tuple<Single, Single> GetMinMaxSteg(this Enum_Nahtform g)
        {
            return new Tuple<Single, Single>(0, 99);
        }

        /// <summary>
        /// Only ueb and i show the Nahtbreite field.
        /// </summary>
        public static Boolean IsNahtbreiteVisible(this Enum_Nahtform g)
        {
            return g == Enum_Nahtform.ueb || g == Enum_Nahtform.i;
        }
        /// <summary>
        /// ueb defaults to 4 and i to 8. Every other form gets 1, which is the lower bound of the
        /// fixed (1, 99) range, so even the fallback default stays valid.
        /// </summary>
        public static Double GetNahtbreiteDefaultValue(this Enum_Nahtform g)
        {
            switch (g)
            {
                case Enum_Nahtform.ueb:
                    return 4;
                case Enum_Nahtform.i: 
                    return 8;
                default:
                    return 1;
            }
        }
        /// <summary>
        /// Returns (1, 99) for every form, whatever g is. It does not use the shared (0, 99)
        /// fallback, so a Nahtbreite of 0 is never within range.
        /// </summary>
        public static Tuple<Single, Single> GetMinMaxNahtbreite(this Enum_Nahtform g)
        {
            return new Tuple<Single, Single>(1, 99);
        }

        /// <summary>
        /// The Versatz field is shown only for auf.
        /// </summary>
        public static Boolean IsVersatzVisible(this Enum_Nahtform g)
        {
            return g == Enum_Nahtform.auf;
        }
        /// <summary>
        /// auf defaults to 8, which lies within its 2–15 range. Other forms get 0, used only while
        /// the field is hidden.
        /// </summary>
        public static Double GetVersatzDefaultValue(this Enum_Nahtform g)
        {
            if (g == Enum_Nahtform.auf)
                return 8;
            else
                return 0;
        }
        /// <summary>
        /// auf gets its own range of 2–15. All other forms get the shared (0, 99) fallback.
        /// </summary>
        public static Tuple<Single, Single> GetMinMaxVersatz(this Enum_Nahtform g)
        {
            if (g == Enum_Nahtform.auf)
                return new Tuple<Single, Single>(2, 15);
            else
                return new Tuple<Single, Single>(0, 99);
        }
    }
}
