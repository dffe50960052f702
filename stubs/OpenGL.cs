// Stand-in for the OpenGL calls of the native module: there is no GL context here and the
// renderer is not rebuilt. Each call is kept in glCalls, its name and arguments in order, and the
// glGen calls hand out fresh ids.
using System.Collections.Generic;

public static unsafe partial class Module1 {
    public static readonly List<string> glCalls = new List<string>();
    private static uint lastGlId;

    private static void record(string name, params object[] args) {
        glCalls.Add(name + "(" + string.Join(", ", args) + ")");
    }

    private static void generate(string name, int n, uint* ids) {
        for (int i = 0; i < n; i++) { ids[i] = ++lastGlId; }
        record(name, n, ids[0]);
    }

    public static void glDrawArrays(uint mode, int first, int count) => record("glDrawArrays", mode, first, count);
    public static void glLineWidth(float width) => record("glLineWidth", width);
    public static void glPointSize(float size) => record("glPointSize", size);
    public static void glGenBuffers(int n, uint* buffers) => generate("glGenBuffers", n, buffers);
    public static void glGenTextures(int n, uint* textures) => generate("glGenTextures", n, textures);
    public static void glBindBuffer(uint target, uint buffer) => record("glBindBuffer", target, buffer);
    public static void glBufferData(uint target, long size, void* data, uint usage) => record("glBufferData", target, size, (long)data, usage);
    public static void glBindTexture(uint target, uint texture) => record("glBindTexture", target, texture);
    public static void glTexParameteri(uint target, uint name, int value) => record("glTexParameteri", target, name, value);
    public static void glCompressedTexImage2D(uint target, int level, uint format, int width, int height, int border, int size, void* data) =>
        record("glCompressedTexImage2D", target, level, format, width, height, border, size, (long)data);
    public static void glDeleteBuffers(int n, uint* buffers) => record("glDeleteBuffers", n, buffers[0]);
    public static void glDeleteTextures(int n, uint* textures) => record("glDeleteTextures", n, textures[0]);
}
