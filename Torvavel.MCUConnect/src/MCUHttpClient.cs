/*
 * The HTTP client for requests to a machine's own web server.
 */
using System.Net.Http;

namespace Torvavel.MCUConnect
{
    public static class MCUHttpClient
    {
        public static HttpClient NewHttpClient() => new HttpClient();
    }
}
