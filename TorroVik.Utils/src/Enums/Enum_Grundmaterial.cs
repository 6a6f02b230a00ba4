namespace TorroVik.Utils.Enums
{
    public enum Enum_Grundmaterial
    {
        fe,
        fe_t85,
        crni,
        al,
        unknown,
        custom,
        almg3,
        Cu,
        Niedriglegiert,
        Sonstige_HSS,
        None,
        matToScan,

        // Other names that the wizards use for the same materials
        Stahl = fe,
        T85 = fe_t85,
        CrNi = crni,
        Alu = al,
        Unbekannt = unknown,
        Individuell = custom,
        Sonstiges = custom
    }
}
