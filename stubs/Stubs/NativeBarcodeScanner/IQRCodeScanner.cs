// Stand-in for the Plugin.NativeBarcodeScanner package (not served here): only the members the code calls.
using System.Threading.Tasks;

namespace Plugin.NativeBarcodeScanner
{
    public interface IQRCodeScanner
    {
        Task<string> ScanCode(bool useFrontCamera);
    }
}
