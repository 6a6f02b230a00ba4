/*
 * A contract with one method returning a string, supplied by implementations.
 */
using System;

namespace TorroVik.Utils.DendecyServices
{
    public interface IBaseUrl
    {
        String Get();
    }
}
