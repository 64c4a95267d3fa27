/// <summary>
/// Reinterprets a buffer struct as consecutive TElement values via Unsafe.As. It gives either a
/// read-only span of length elements from the start or a ref to the element at index. Neither
/// bounds-checks, so callers keep both in range.
/// </summary>
internal sealed class __dm__  {
    // Workaround for this issue: https://github.com/dotnet/roslyn/issues/81754
    internal static global::System.ReadOnlySpan<TElement> InlineArrayAsReadOnlySpan<TBuffer, TElement>(in TBuffer buffer, int length)
        => global::System.Runtime.InteropServices.MemoryMarshal.CreateReadOnlySpan(in global::System.Runtime.CompilerServices.Unsafe.As<TBuffer, TElement>(ref global::System.Runtime.CompilerServices.Unsafe.AsRef(in buffer)), length);

    internal static ref TElement InlineArrayElementRef<TBuffer, TElement>(ref TBuffer buffer, int index)
        => ref global::System.Runtime.CompilerServices.Unsafe.Add(ref global::System.Runtime.CompilerServices.Unsafe.As<TBuffer, TElement>(ref buffer), index);
}    
