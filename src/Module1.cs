using System;
using System.Runtime.InteropServices;

/// <summary>
/// The native module: frees the blocks that the program allocates with Marshal.AllocHGlobal, and
/// holds the textured models' shader sources.
/// </summary>
public static unsafe partial class Module1 {
    public static sbyte* texturedVertexShaderSrc;
    public static sbyte* texturedFragmentShaderSrc;

    public static void deleteArray(void* block) {
        Marshal.FreeHGlobal((IntPtr)block);
    }

    /// <summary>
    /// FreeHGlobal does nothing for a null block, as releaseCamera can pass one.
    /// </summary>
    public static void delete(void* block, ulong size) {
        Marshal.FreeHGlobal((IntPtr)block);
    }
}
