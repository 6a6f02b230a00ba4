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
        almg3
    }
}
