/*
 * Lists seam forms. The first twelve members take the values 0 to 11, and the later names are
 * aliases sharing those values, so Kehlnaht_PD equals k, which is 1. Because the aliases share
 * values, ToString or Enum.GetName on such a value may return any of its names.
 */
namespace TorroVik.Utils.Enums
{
    public enum Enum_Nahtform
    {
        none,
        k,
        v,
        ueb,
        hv,
        eck,
        i,
        stir,
        auf,
        Stumpf,
        Plug,
        UBevelled,

        // Other names that the wizards use for the same seam forms
        None = none,
        Undefined = none,
        Kehlnaht = k,
        Kehlnaht_PA = k,
        Kehlnaht_PD = k,
        Kehlnaht_PF = k,
        Kehlnaht_3W = k,
        Fillet = k,
        VNaht = v,
        VStumpf = v,
        VBevelled = v,
        Überlapp = ueb,
        Überlappnaht = ueb,
        HVNaht = hv,
        HVnaht = hv,
        HV1 = hv,
        Ecknaht = eck,
        INaht = i,
        Inaht = i,
        Square = i,
        Stirnflanken = stir,
        Stirnflankennaht = stir,
        Auftragung = auf,
        Oberfläche = auf
    }
}
