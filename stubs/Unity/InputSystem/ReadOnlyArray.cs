// Stand-in for Unity's Input System package: ReadOnlyArray<T>, the read-only view the package hands out for
// PlayerInput.all, PlayerInput.devices and Keyboard.allKeys (indexer, Count, foreach and LINQ).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly IList<TValue> items;

        public ReadOnlyArray(IList<TValue> items)
        {
            this.items = items;
        }

        public TValue this[int index] => items[index];

        public int Count => items == null ? 0 : items.Count;

        public IEnumerator<TValue> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return items[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
