/*
 * Gives each Enum_Grundmaterial member its localized display name from AppResources.
 */
using System;
using TorroVik.Utils.Resources;

namespace TorroVik.Utils.Enums
{
    public static class Enum_Grundmaterial_Extensions
    {
        public static String ToLocalizationString(this Enum_Grundmaterial g)
        {
            switch (g)
            {
                case Enum_Grundmaterial.fe:
                    return AppResources.Stahl;
                case Enum_Grundmaterial.fe_t85:
                    return AppResources.Stahl_t85;
                case Enum_Grundmaterial.crni:
                    return AppResources.CrNi;
                case Enum_Grundmaterial.al:
                    return AppResources.Aluminium;
                case Enum_Grundmaterial.unknown:
                    return AppResources.Unknown_Material;
                case Enum_Grundmaterial.almg3:
                    return AppResources.Almg3;
            }

            // Any value outside the six cases, such as an undefined integer cast to the enum,
            // yields an empty string instead of throwing.
            return "";
        }
    }
}
