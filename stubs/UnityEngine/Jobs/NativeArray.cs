// Stand-in for the Unity engine (Unity.Collections): NativeArray wraps a managed array.
using System;

namespace Unity.Collections
{
    /// <summary>Allocation lifetimes (no native memory here).</summary>
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }

    /// <summary>A fixed-length array over managed memory; copies of the struct share the same elements.</summary>
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] items;

        public NativeArray(int length, Allocator allocator)
        {
            items = new T[length];
        }

        public int Length => items.Length;
        public bool IsCreated => items != null;

        public T this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public void CopyFrom(T[] array) => Array.Copy(array, items, items.Length);

        public void CopyTo(T[] array) => Array.Copy(items, array, items.Length);

        public void Dispose()
        {
            items = null;
        }
    }
}
