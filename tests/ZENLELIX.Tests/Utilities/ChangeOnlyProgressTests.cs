/*
 * Checks that ChangeOnlyProgress forwards a value only when it differs from the report before it.
 */
using System.Collections.Concurrent;
using ZENLELIX.Core.Utilities.Progress;
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.Utilities;

public class ChangeOnlyProgressTests
{
    [Fact]
    public async Task Passes_the_first_report_and_then_only_changes()
    {
        var received = new ConcurrentQueue<int>();
        IProgress<int> progress = new ChangeOnlyProgress<int>(received.Enqueue);

        // Expected survivors: 0 (first), 5, 9, then 5 again, since it differs from 9; repeated
        // values are dropped.
        foreach (var value in new[] { 0, 0, 5, 5, 5, 9, 5 })
        {
            progress.Report(value);
        }

        // Reports are posted to the thread pool, so they may arrive in any order.
        await Poll.UntilAsync(() => received.Count >= 4, TimeSpan.FromSeconds(10));
        // Waits a little longer so a surplus report would still land and fail the check.
        await Task.Delay(100);
        // Order() sorts, so arrival order does not matter.
        Assert.Equal([0, 5, 5, 9], received.Order());
    }
}
