/*
 * Chooses a port from a configured pool that no local TCP listener is using at call time. Before
 * scanning, it swaps the entry at the last returned index with the last entry, which moves the
 * previously chosen port to the back of the order. For example, with [5000, 5001, 5002] and last
 * index 1, the pool becomes [5000, 5002, 5001], and the scan starts at 5000. The array passed in
 * is reordered in place.
 */
using FluentResults;

using System.Net.NetworkInformation;

namespace ZENLELIX.Assistant.Auth.Services;

internal class PortProvider : Interfaces.IPortProvider
{
    /// <summary>
    /// Starts at 0, so the first call swaps the first and last pool entries.
    /// </summary>
    private int _lastUsedPortIndex;

    public Result<int> GetFreePort(int[] portPool)
    {
        if (portPool.Length > _lastUsedPortIndex && portPool.Any())
        {
            (portPool[portPool.Length - 1], portPool[_lastUsedPortIndex]) =
                (portPool[_lastUsedPortIndex], portPool[portPool.Length - 1]);
        }

        for (int i = 0; i < portPool.Length; i++)
        {
            if (!IsInUse(portPool[i]))
            {
                _lastUsedPortIndex = i;

                return Result.Ok(portPool[i]);
            }
        }

        return Result.Fail("Could not find free port.");
    }

    /// <summary>
    /// Checks only active TCP listeners on any local address, not established connections.
    /// </summary>
    private bool IsInUse(int port)
    {
        bool isInUse = false;
        var activeListeners = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
        foreach (var endpoint in activeListeners)
        {
            if (endpoint.Port == port)
            {
                isInUse = true;
                break;
            }
        }

        return isInUse;
    }
}
