/*
 * Exception for an application that is not installed. The single-string constructor sets
 * ApplicationName and builds a message such as "Application X is not installed."; the other
 * constructors leave ApplicationName null.
 */
using System;

namespace ZENLELIX.Installer.Services.Exceptions
{
	public class InstalledApplicationNotFoundException : Exception
	{
		public string ApplicationName { get; }

		public InstalledApplicationNotFoundException() { }
		public InstalledApplicationNotFoundException(string message, Exception inner) : base(message, inner) { }
		public InstalledApplicationNotFoundException(string applicationName) : base("Application " + applicationName + " is not installed.")
		{
			ApplicationName = applicationName;
		}
	}
}
