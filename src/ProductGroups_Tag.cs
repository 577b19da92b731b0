using System.Runtime.InteropServices;

namespace DorneVex
{
    /// <summary>
    /// The groups block of the native library; the form reads its other bytes through a byte pointer.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct ProductGroups_Tag
    {
        [FieldOffset(2)]
        public byte number_of_lane_groups;
    }

    /// <summary>
    /// The menu block of the native library, only used through a byte pointer.
    /// </summary>
    public struct ProductLibrary
    {
    }
}
