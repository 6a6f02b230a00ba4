using System;
using System.Net;
using System.Threading.Tasks;
using Plugin.NativeBarcodeScanner;
using Xamarin.Forms;

namespace Torvavel.MCUConnect.UI
{
    public class QRIPScanner
    {
        public static async Task<IPAddress> ScanIP()
        {
            var code = await DependencyService.Get<IQRCodeScanner>().ScanCode(true);
            if (!String.IsNullOrWhiteSpace(code))
            {
                try
                {
                    code = code.Trim();
                    // Text without "http" gives index -1, and the ArgumentOutOfRangeException that
                    // follows is reported as a FormatException, like the other parse failures; a
                    // blank scan returns null.
                    int httpIndex = code.IndexOf("http", StringComparison.Ordinal);
                    code = code.Substring(httpIndex);
                    Uri uri = new Uri(code);
                    return IPAddress.Parse(uri.Host);
                }
                catch (UriFormatException e)
                {
                    throw new FormatException(e.Message);
                }
                catch (FormatException e)
                {
                    throw e;
                }
                catch (ArgumentOutOfRangeException e)
                {
                    throw new FormatException(e.Message);
                }
            }
            return null;
        }
    }
}
