using ZENLELIX.Assistant.Settings;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Http.Logging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Globalization;
using System.Web;

namespace ZENLELIX.Assistant.Utilities.Extensions
{
	/// <summary>
	/// Contains extension methods for HttpClientBuilder to configure advanced logging for requests with credential parameters
	/// </summary>
	public static class HttpClientBuilderExtensions
	{
		/// <summary> Ensures that the URL passed to the HttpClient is masked before being logged to ensure that API Keys aren't in the logs </summary>
		/// <param name="builder">The HttpClientBuilder to apply confidential logging to</param>
		public static IHttpClientBuilder ConfigureConfidentialLogging(this IHttpClientBuilder builder)
		{
			// remove standard client logging
			IHttpClientBuilder removeLogger = builder.RemoveAllLoggers();

			// replace with our confidential client logger
			builder.Services.TryAddScoped<HttpClientConfidentialLogger>();
			// RemoveAllLoggers runs first, so the default handler logs, which would print the
			// unmasked address, are dropped before this logger is added.
			return removeLogger.AddLogger<HttpClientConfidentialLogger>();
		}
	}

	/// <summary> Logs [API Route] with masked Query Parameter values </summary>
	/// <remarks> Primary class constructor </remarks>
	/// <param name="_logger">The logger</param>
	/// <param name="_settings">Options for confidential values</param>
	public class HttpClientConfidentialLogger(
		ILogger<HttpClientConfidentialLogger> _logger,
		IOptions<HttpConfidentialClientLoggerSettings> _settings
	) : IHttpClientLogger
	{
		private ILogger<HttpClientConfidentialLogger> _logger = _logger;
		private IOptions<HttpConfidentialClientLoggerSettings> _settings = _settings;
		private const string CONFIDENTIAL_MASK = "***";

		/// <summary> Change the log message to hide the confidential parameters in the query string </summary>
		public object? LogRequestStart(HttpRequestMessage request)
		{
			// RequestUri is dereferenced with "!" in HideUriParameters, so a request without an
			// address throws here even though the prefix uses "?.".
			_logger.LogInformation(
				$"Sending '{request.Method}' to '{request.RequestUri?.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped)} {HideUriParameters(request.RequestUri!)}'"
			);
			// No per-request context is needed, since the stop and failure calls rebuild their
			// messages from the request and elapsed time.
			return null;
		}

		/// <summary> No changes needed for response logging </summary>
		public void LogRequestStop(
			object? context,
			HttpRequestMessage request,
			HttpResponseMessage response,
			TimeSpan elapsed
		) =>
			_logger.LogInformation(
				$"Received '{response.StatusCode}' after {elapsed.TotalMilliseconds.ToString("F1", CultureInfo.InvariantCulture)}ms"
			);

		/// <summary> Change the log message to hide the confidential parameters in the query string </summary>
		public void LogRequestFailed(
			object? context,
			HttpRequestMessage request,
			HttpResponseMessage? response,
			Exception exception,
			TimeSpan elapsed
		) =>
			_logger.LogError(
				exception,
				$"Request to '{request.RequestUri?.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped)} {HideUriParameters(request.RequestUri!)}' failed after {elapsed.TotalMilliseconds.ToString("F1", CultureInfo.InvariantCulture)}ms"
			);

		/// <summary> Change the values in the query string to the value <see cref="CONFIDENTIAL_MASK"/>,
		/// a specific pre-determined set of Url parameters specified by <see cref="_settings"/> </summary>
		/// <returns>The new uri, ready for logging</returns>
		private string HideUriParameters(Uri uri)
		{
			// ParseQueryString decodes the values and its ToString re-encodes them, so masked
			// output may differ in encoding from the sent query, e.g. "k=abc" with "k" configured
			// becomes "k=***".
			var query = System.Web.HttpUtility.ParseQueryString(uri.Query);

			foreach (string parameterName in _settings.Value.ConfidentialUriParameters)
			{
				// Only parameters present in the request are masked, so absent names never get
				// added; the indexer lookup follows NameValueCollection's case-insensitive key
				// rules.
				if (query[parameterName] != null)
					query[parameterName] = CONFIDENTIAL_MASK;
			}

			// The builder starts from the full original address, so the logged string repeats
			// scheme and host after the separately logged prefix; only the query values change,
			// path and fragment stay as sent.
			var newUri = new UriBuilder(uri)
			{
				Query = query.ToString()
			};
			return newUri.ToString();
		}
	}
}
