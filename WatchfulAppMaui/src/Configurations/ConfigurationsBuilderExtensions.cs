/*
 * Builds the sources added so far, then appends the in-memory default settings source and returns
 * the builder for chaining.
 */
using Microsoft.Extensions.Configuration;

namespace WatchfulAppMaui.Configurations
{
    public static class ConfigurationsBuilderExtensions
    {
        public static IConfigurationBuilder AddConfiguration(this IConfigurationBuilder builder)
        {
            builder.Build();

            return builder.Add(new DefaultConfigurationsSource());
        }
    }
}
