/*
 * Declares choosing a port from a given candidate pool, returned as a Result.
 */
using FluentResults;

namespace ZENLELIX.Assistant.Auth.Interfaces
{
    public interface IPortProvider
    {
        Result<int> GetFreePort(int[] portPool);
    }
}
