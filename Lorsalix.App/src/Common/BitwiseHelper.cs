namespace Lorsalix.App.Common
{
    /// <summary>
    /// Reads and writes bit fields of register values.
    /// </summary>
    public static class BitwiseHelper
    {
        /// <summary>
        /// Returns the bit at position bit (0 or 1).
        /// </summary>
        public static int GetBit(int value, int bit)
        {
            return (value >> bit) & 1;
        }

        /// <summary>
        /// Returns value with the bit at position bit cleared.
        /// </summary>
        public static int ClearBit(int value, int bit)
        {
            return value & ~(1 << bit);
        }

        /// <summary>
        /// Returns the bitCount bits of value that start at startBit.
        /// </summary>
        public static int Extract(int value, int startBit, int bitCount)
        {
            return (value >> startBit) & ((1 << bitCount) - 1);
        }

        /// <summary>
        /// Returns target with its bitCount bits at startBit replaced by the low bits of value.
        /// </summary>
        public static int Store(int target, int value, int startBit, int bitCount)
        {
            int mask = ((1 << bitCount) - 1) << startBit;
            return (target & ~mask) | ((value << startBit) & mask);
        }
    }
}
