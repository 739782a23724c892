using System.Threading;

namespace Lorsalix.App.Common
{
    /// <summary>
    /// A busy flag that one caller takes at a time. TryLock never waits; Unlock may be called from
    /// any thread and more than once.
    /// </summary>
    public class LockableObject
    {
        private int _Locked;

        /// <summary>
        /// Takes the lock if it is free.
        /// </summary>
        /// <returns><c>true</c> if the lock was taken; <c>false</c> if it is already held.</returns>
        public bool TryLock()
        {
            return Interlocked.CompareExchange(ref _Locked, 1, 0) == 0;
        }

        /// <summary>
        /// Frees the lock.
        /// </summary>
        public void Unlock()
        {
            Interlocked.Exchange(ref _Locked, 0);
        }
    }
}
