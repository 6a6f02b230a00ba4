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
        auf
    }
}
