using System;
using System.Buffers;
using System.Runtime.CompilerServices;

namespace MiviDex.Rpc
{
    /// <summary>
    /// A wrapper around a byte buffer that, when pooled, returns it to the
    /// shared pool on Dispose.
    /// </summary>
    public struct RpcBuffer : IDisposable
    {
        private byte[]? _buffer;
        private readonly bool _isPooled;

        // Once the buffer is rented/assigned it is effectively immutable;
        // the only mutation is Dispose() which returns the buffer.
        public readonly int Length;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public RpcBuffer(byte[] buffer, int length, bool isPooled = true)
        {
            _buffer = buffer;
            Length = length;
            _isPooled = isPooled;
        }

        public readonly ReadOnlySpan<byte> Span
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => new ReadOnlySpan<byte>(_buffer, 0, Length);
        }

        public readonly ReadOnlyMemory<byte> Memory
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => new ReadOnlyMemory<byte>(_buffer, 0, Length);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Dispose()
        {
            var buf = _buffer;
            // Non-pooled buffers, such as the empty table or Empty, are never handed to the pool.
            if (buf != null && _isPooled)
            {
                // The field is cleared first so a second Dispose on this copy does not return the
                // array again; copies of the struct still share the array.
                _buffer = null;
                ArrayPool<byte>.Shared.Return(buf, clearArray: false);
            }
        }

        /// <summary>
        /// Copies out exactly Length bytes before returning the pooled array, so the result stays
        /// valid after disposal.
        /// </summary>
        public byte[] ToArrayAndDispose()
        {
            byte[] copy = new byte[Length];
            Span.CopyTo(copy);
            Dispose();
            return copy;
        }

        public static RpcBuffer Empty => new RpcBuffer(Array.Empty<byte>(), 0, isPooled: false);
    }
}
