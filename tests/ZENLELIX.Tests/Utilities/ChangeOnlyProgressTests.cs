using System.Collections.Concurrent;
using ZENLELIX.Core.Utilities.Progress;

namespace ZENLELIX.Tests.Utilities;

public class ChangeOnlyProgressTests
{
    [Fact]
    public async Task Passes_the_first_report_and_then_only_changes()
    {
        var received = new ConcurrentQueue<int>();
        IProgress<int> progress = new ChangeOnlyProgress<int>(received.Enqueue);

        foreach (var value in new[] { 0, 0, 5, 5, 5, 9, 5 })
        {
            progress.Report(value);
        }

        // Reports are posted to the thread pool, so they may arrive in any order.
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (received.Count < 4 && DateTime.UtcNow < deadline)
        {
            await Task.Delay(20);
        }
        await Task.Delay(100);
        Assert.Equal([0, 5, 5, 9], received.Order());
    }
}
