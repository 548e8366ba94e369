/*
 * Progress wrapper that forwards a report only when it differs from the previous value and always
 * passes the first; reports 0, 0, 5, 5, 7 reach the handler as 0, 5, 7.
 */
namespace ZENLELIX.Core.Utilities.Progress;

public class ChangeOnlyProgress<T> : IProgress<T>
{
    private readonly IProgress<T> _progress;
    private T _lastProgress;
    private bool _firstReport = true;

    public ChangeOnlyProgress(Action<T> handler)
    {
        _progress = new Progress<T>(handler);
    }

    public void Report(T value)
    {
        if (!EqualityComparer<T>.Default.Equals(value, _lastProgress) || _firstReport)
        {
            _progress.Report(value);
        }

        if (_firstReport)
        {
            _firstReport = false;
        }

        _lastProgress = value;
    }
}
