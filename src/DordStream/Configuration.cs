/*
 * Configuration contract with string settings looked up by key, plus the host environment for the
 * content root path.
 */
using Microsoft.Extensions.Hosting;

namespace DordStream.Configuration
{
    public interface IConfiguration
    {
        string this[string key] { get; }
        IHostEnvironment HostEnvironment { get; }
    }
}
