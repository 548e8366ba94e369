/*
 * Hides ending the application behind one parameterless Shutdown call.
 */
namespace ZENLELIX.Assistant.UI.Services;

public interface IApplicationShutdownService
{
    void Shutdown();
}
