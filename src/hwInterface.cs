/*
 * Holds drawing state for stereo cursors and for textured and tetrahedral models. Cursor classes
 * keep shader sources, vertex data and buffer ids, and their draw methods issue fixed vertex
 * ranges through Module1's GL calls. The model classes use a master and slave scheme: the master
 * owns the data arrays and slaves copy its pointers through updateVertexSlave, so only the master
 * frees them with deleteMaster. TexturedModelArray records its master instance in a static field,
 * which cloneFromMaster reads.
 */
using System;
using System.Drawing.Imaging;
using System.Threading;

unsafe public class StereoCursor {
    public unsafe sbyte* vertexShaderSrc;
    public unsafe sbyte* geometryShaderSrc;
    public unsafe sbyte* fragmentShaderSrc;

    public int vertex_cnt;
    public float* vertex_data, color_data;
    public UInt32 oglVertexBuffer, oglColorBuffer, oglCursorProgram;

    //Cursor Mode Choice
    public int cursorDisplayType;
    public int cursorDisplayFlags;
    public int cursorMode;

    public virtual unsafe void updateVertex(SnapMouse* snap) {
    }
    /// <summary>
    /// Draws all vertex_cnt vertices in one call with mode 0.
    /// </summary>
    public virtual unsafe void draw(bool firstIteration) {
        Module1.glDrawArrays(0U, 0, vertex_cnt);
    }
}

unsafe public class Cursor2xPlane : StereoCursor {
    public int pointsCnt;
    /// <summary>
    /// Draws nothing until oglCursorProgram is nonzero. Vertices 0-1 and 2-3 go in two separate
    /// calls, 44 vertices from index 6 go in one call, and on the first iteration only, pointsCnt
    /// points from index 52 follow. The buffer layout must match these offsets and hold at least 52
    /// + pointsCnt vertices.
    /// </summary>
    public override unsafe void draw(bool firstIteration) {
        if (this.oglCursorProgram != 0) {
            Module1.glLineWidth(6.0f);
            Module1.glDrawArrays(3, 0, 2);
            Module1.glDrawArrays(3, 2, 2);
            Module1.glDrawArrays(5, 6, 44);
            if (firstIteration) {
                Module1.glPointSize(8.0f);
                Module1.glDrawArrays(0U, 52, this.pointsCnt);
            }
        }
    }
}

unsafe public class CursorPlane : StereoCursor {
    public int pointsCnt;
    /// <summary>
    /// Same sequence as Cursor2xPlane, but the 44-vertex call starts at 4 and the points follow
    /// directly at 48, so the buffer needs 48 + pointsCnt vertices.
    /// </summary>
    public override unsafe void draw(bool firstIteration) {
        if (this.oglCursorProgram != 0U) {
            Module1.glLineWidth(6.0f);
            Module1.glDrawArrays(3, 0, 2);
            Module1.glDrawArrays(3, 2, 2);
            Module1.glDrawArrays(5, 4, 44);
            if (firstIteration) {
                Module1.glPointSize(8.0f);
                Module1.glDrawArrays(0U, 48, this.pointsCnt);
            }
        }
    }
}

unsafe public partial class TexturedModel {
    public static Mutex mutex;

    public int vertex_cnt;
    public int* vertex_data;
    public uint* normal_data;
    public int elementCount;
    public UInt32 oglVertexBuffer, oglNormalBuffer;

    public float* uv_data;
    public UInt32 textureWidth, textureHeight, textureCompressedSize;
    public byte* textureCompressed;
    public UInt32 oglUVBuffer, oglTextureBuffer;

    /// <summary>
    /// Clears the data pointers and vertex count; textureCompressed and elementCount keep their
    /// values.
    /// </summary>
    public void init() {
        vertex_data = null;
        uv_data = null;
        normal_data = null;
        this.vertex_cnt = 0;
    }

    /// <summary>
    /// Frees the arrays and resets counts and pointers. Call this only on the master, since slaves
    /// hold the same pointers.
    /// </summary>
    public void deleteMaster() {
        if (this.vertex_data != null) { Module1.deleteArray(this.vertex_data); }
        if (this.normal_data != null) { Module1.deleteArray(this.normal_data); }
        if (this.uv_data != null) { Module1.deleteArray(this.uv_data); }
        if (this.textureCompressed != null) { Module1.deleteArray(this.textureCompressed); }
        this.vertex_cnt = 0;
        this.elementCount = 0;
        this.vertex_data = null;
        this.uv_data = null;
        this.normal_data = null;
        this.textureCompressed = null;
    }

    /// <summary>
    /// Copies pointers, not data: the slave reads the master's arrays, which must outlive the
    /// slave's use of them. Sizes and counts are copied by value.
    /// </summary>
    public void updateVertexSlave(TexturedModel master) {
        this.normal_data = master.normal_data;
        this.vertex_data = master.vertex_data;
        this.uv_data = master.uv_data;
        this.vertex_cnt = master.vertex_cnt;
        this.elementCount = master.elementCount;
        this.textureCompressed = master.textureCompressed;
        this.textureCompressedSize = master.textureCompressedSize;
        this.textureWidth = master.textureWidth;
        this.textureHeight = master.textureHeight;
    }
}

unsafe public class TexturedModelArray : ModelArray {
    public static TexturedModelArray master;
    public TexturedModel[] models;

    public unsafe sbyte* vertexShaderSrc;
    public unsafe sbyte* fragmentShaderSrc;

    /// <summary>
    /// When the base marks this array as master, it becomes the static master that cloneFromMaster
    /// copies from; a later master replaces it.
    /// </summary>
    public override unsafe void init(bool initAsMaster) {
        base.init(initAsMaster);
        this.vertexShaderSrc = Module1.texturedVertexShaderSrc;
        this.fragmentShaderSrc = Module1.texturedFragmentShaderSrc;
        this.models = new TexturedModel[0];
        if (this.isMaster) { TexturedModelArray.master = this; }
    }
    /// <summary>
    /// Frees each model and, only on the master, also deletes the shared arrays, then empties the
    /// list.
    /// </summary>
    public void clear() {
        for (int i = 0; i < this.models.Length; i++) {
            this.models[i].free();
            if (this.isMaster) { this.models[i].deleteMaster(); }
        }
        this.models = new TexturedModel[0];
    }

    /// <summary>
    /// Frees the base and every model but keeps the models array, unlike clear.
    /// </summary>
    public override unsafe void free() {
        base.free();
        for (int i = 0; i < this.models.Length; i++) {
            this.models[i].free();
        }
    }

    /// <summary>
    /// Requires a master to have been initialized. For each master model it creates a new one and
    /// calls init, then createBuffers, then points it at the master's data and calls
    /// transmitVertexData. Each slave thus gets its own buffers but shares the master's arrays.
    /// </summary>
    public void cloneFromMaster() {
        TexturedModel[] master_models = TexturedModelArray.master.models;
        this.models = new TexturedModel[master_models.Length];
        for (int i = 0; i < this.models.Length; i++) {
            this.models[i] = new TexturedModel();
            this.models[i].init();
            this.models[i].createBuffers();
            this.models[i].updateVertexSlave(master_models[i]);
            this.models[i].transmitVertexData();
        }
    }
}

unsafe public class TetraModel {
    public static Mutex mutex;

    public int tetra_cnt, point_cnt, index_cnt, vertex_cnt;
    public int* vertex_data;
    public uint* color_data, index_data;
    public UInt32 oglVertexBuffer, oglColorBuffer, oglIndexBuffer;

    /// <summary>
    /// Clears the vertex and index pointers and counts; tetra_cnt, vertex_cnt and color_data keep
    /// their values.
    /// </summary>
    public void init() {
        vertex_data = null;
        this.point_cnt = 0;
        this.index_cnt = 0;
        index_data = null;
    }

    /// <summary>
    /// Frees the shared arrays and zeroes every count; call this only on the master.
    /// </summary>
    public void deleteMaster() {
        if (this.vertex_data != null) { Module1.deleteArray(this.vertex_data); }
        if (this.index_data != null) { Module1.deleteArray(this.index_data); }
        if (this.color_data != null) { Module1.deleteArray(this.color_data); }
        this.index_cnt = 0;
        this.tetra_cnt = 0;
        this.point_cnt = 0;
        this.vertex_cnt = 0;
        this.vertex_data = null;
        this.index_data = null;
        this.color_data = null;
    }

    /// <summary>
    /// Shares the master's vertex, index and color arrays by pointer and copies the counts by
    /// value.
    /// </summary>
    public void updateVertexSlave(TetraModel master) {
        this.tetra_cnt = master.tetra_cnt;
        this.point_cnt = master.point_cnt;
        this.vertex_data = master.vertex_data;
        this.vertex_cnt = master.vertex_cnt;
        this.index_data = master.index_data;
        this.index_cnt = master.index_cnt;
        this.color_data = master.color_data;
    }
}
