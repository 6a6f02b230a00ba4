namespace Torvavel.MCUConnect
{
    /// <summary>
    /// How the app is connected to a machine, as the status bar shows it.
    /// </summary>
    public enum ConnectionState
    {
        NotConnected,
        Connecting,
        Unpaired,
        Bluetooth,
        Wlan,
        WLAN = Wlan,
        LAN
    }
}
