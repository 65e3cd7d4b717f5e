using System;

namespace torneTec.BusNavigator.DataStructures.RedBlackTree
{
    /// <summary>
    /// Flags enum: Sentinel includes the Black bit, so a test for the Black flag is also true for
    /// sentinel nodes.
    /// </summary>
    [Flags]
    internal enum Color : byte
    { 
        Red = 0x0, 
        Black = 0x1, 
        /// <summary>
        /// Red is zero, so a node with no bits set counts as red.
        /// </summary>
        Sentinel = 0x03 // also black flag set, also 2 lower bits set,
    }
}
