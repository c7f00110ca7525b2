/*
 * Supplies DefaultSettings.ListOfSettings as an in-memory configuration provider, so those keys
 * are read like those of any other source. A new provider is created each time the builder builds.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Memory;
using WatchfulModels.Settings;

namespace WatchfulAppMaui.Configurations
{
    public class DefaultConfigurationsSource : IConfigurationSource
    {
        public IConfigurationProvider Build(IConfigurationBuilder builder)
        {
            return (new MemoryConfigurationProvider(new MemoryConfigurationSource()
            {
                InitialData = DefaultSettings.ListOfSettings
            }));
        }
    }


}
