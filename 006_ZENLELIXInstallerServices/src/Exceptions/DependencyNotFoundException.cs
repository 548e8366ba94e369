/*
 * Exception for a dependency id that cannot be found. Only the single-string constructor sets
 * DependencyId and builds the message from it; the other constructors leave DependencyId null.
 */
using System;

namespace ZENLELIX.Installer.Services.Exceptions
{
	public class DependencyNotFoundException : Exception
	{
		public string DependencyId { get; }

		public DependencyNotFoundException() { }
		public DependencyNotFoundException(string message, Exception inner) : base(message, inner) { }
		public DependencyNotFoundException(string dependencyId) : base("Dependency " + dependencyId + " not found.")
		{
			DependencyId = dependencyId;
		}
	}
}
