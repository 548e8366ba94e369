/*
 * Adds a named resilience handler to an HttpClient registration, with retry behavior taken from
 * the HttpRetryStrategyOptions bound in DI.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http.Resilience;
using Microsoft.Extensions.Options;
using Polly;

namespace ZENLELIX.Core.Infrastructure.Resiliance;

public static class IHttpClientBuilderExtensions
{
    public static IHttpClientBuilder AddRetryPolicy(this IHttpClientBuilder builder)
    {
        builder.AddResilienceHandler("config-based-retry-pipeline",
            (pipelineBuilder, context) =>
            {
                // Resolved from the client's service provider when the pipeline is built. With no
                // configuration registered for these options, the retry uses their default values.
                var policyOptions= context.ServiceProvider.GetRequiredService<IOptions<HttpRetryStrategyOptions>>().Value;
                pipelineBuilder.AddRetry(policyOptions);
               
            });

        return builder;
    }
}
