/*
 * Debug output of the connection code.
 */
namespace Torvavel.MCUConnect
{
    public static class MCUDebug
    {
        public static void WriteLine(string message) => System.Diagnostics.Debug.WriteLine(message);
    }
}
