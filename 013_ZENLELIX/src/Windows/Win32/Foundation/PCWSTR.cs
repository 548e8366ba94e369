/*
 * Wraps a raw pointer to a null-terminated UTF-16 string so native calls can take it as a typed
 * value. Equality and hashing compare the pointer address, not the characters. Length scans for
 * the terminator on every read.
 */
namespace Windows.Win32.Foundation;

[global::System.Diagnostics.DebuggerDisplay("{" + nameof(DebuggerDisplay) + "}")]
internal readonly struct PCWSTR : global::System.IEquatable<PCWSTR>
{
    internal readonly unsafe char* Value;

    internal unsafe PCWSTR(char* value)
    {
        this.Value = value;
    }

    public static unsafe explicit operator char*(PCWSTR value) => value.Value;

    /// <summary>
    /// Any char* converts silently and nothing is copied, so the wrapper lives only as long as the
    /// memory it points to.
    /// </summary>
    public static unsafe implicit operator PCWSTR(char* value) => new PCWSTR(value);

    /// <inheritdoc/>
    public unsafe bool Equals(PCWSTR other) => this.Value == other.Value;

    /// <inheritdoc/>
    public override bool Equals([global::System.Diagnostics.CodeAnalysis.NotNullWhen(true)] object? obj) => obj is PCWSTR other && this.Equals(other);

    /// <inheritdoc/>
    public override unsafe int GetHashCode() => unchecked((int)this.Value);

    /// <summary>
    /// Gets the number of characters up to the first null character.
    /// </summary>
    internal unsafe int Length
    {
        get
        {
            var ptr = this.Value;
            // A null pointer counts as length zero instead of being dereferenced.
            if (ptr is null)
            {
                return 0;
            }

            while (*ptr != 0)
            {
                ptr++;
            }

            // For "ab" followed by a terminator, the loop stops two characters in and returns 2;
            // checked throws OverflowException past int range.
            return checked((int)(ptr - this.Value));
        }
    }

    public override unsafe string? ToString() => this.Value is not null ? new string(this.Value) : null;

    /// <summary>
    /// Unlike ToString, this views the native memory without copying; a null pointer gives an empty
    /// default span.
    /// </summary>
    internal unsafe global::System.ReadOnlySpan<char> AsSpan() => this.Value is not null ? new global::System.ReadOnlySpan<char>(this.Value, this.Length) : default;    private string DebuggerDisplay => this.ToString();
}
