/*
 * Lets an optional configuration source override a bound options class after all normal
 * configuration has run.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace ZENLELIX.Assistant.UI.Extensions
{
    internal static class ServiceCollectionExtensions
    {
        /// <summary>
        /// A null source returns the collection untouched. Otherwise PostConfigure runs after every
        /// Configure action for T, so the override values win.
        /// </summary>
        public static IServiceCollection OverrideConfigurationSection<T>(this IServiceCollection serviceCollection,
            IConfiguration overrideConfiguration, string overrideSectionName) where T : class =>
            overrideConfiguration is null
                ? serviceCollection
                : serviceCollection.PostConfigure<T>(options =>
                {
                    var overrideSection = overrideConfiguration.GetSection(overrideSectionName);
                    
                    // A missing section leaves the options as already configured, and Bind only
                    // overwrites keys the section contains.
                    if (!overrideSection.Exists())
                    {
                        return;
                    }

                    overrideSection.Bind(options);
                });
    }
}
