using System.Runtime.InteropServices;

/// <summary>
/// The native snap point block, 408 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 408)]
public struct SnapMouse {
}

public class ModelArray {
    public bool isMaster;

    public virtual void init(bool initAsMaster) {
        this.isMaster = initAsMaster;
    }

    public virtual void free() {
    }
}

unsafe public partial class TexturedModel {
    public void createBuffers() {
        fixed (uint* vertex = &this.oglVertexBuffer, normal = &this.oglNormalBuffer, uv = &this.oglUVBuffer, texture = &this.oglTextureBuffer) {
            Module1.glGenBuffers(1, vertex);
            Module1.glGenBuffers(1, normal);
            Module1.glGenBuffers(1, uv);
            Module1.glGenTextures(1, texture);
        }
    }

    /// <summary>
    /// Uploads the shared arrays into this model's buffers (0x8892 array buffer, 0x88E4 static
    /// draw) and the DXT1 compressed texture (0x83F0) into its texture (0x0DE1).
    /// </summary>
    public void transmitVertexData() {
        Module1.glBindBuffer(0x8892, this.oglVertexBuffer);
        Module1.glBufferData(0x8892, this.vertex_cnt * 3 * sizeof(int), this.vertex_data, 0x88E4);
        Module1.glBindBuffer(0x8892, this.oglNormalBuffer);
        Module1.glBufferData(0x8892, this.vertex_cnt * sizeof(uint), this.normal_data, 0x88E4);
        Module1.glBindBuffer(0x8892, this.oglUVBuffer);
        Module1.glBufferData(0x8892, this.vertex_cnt * 2 * sizeof(float), this.uv_data, 0x88E4);
        Module1.glBindTexture(0x0DE1, this.oglTextureBuffer);
        // Linear minification (0x2801, 0x2601): with no mipmaps the texture is otherwise incomplete.
        Module1.glTexParameteri(0x0DE1, 0x2801, 0x2601);
        Module1.glCompressedTexImage2D(0x0DE1, 0, 0x83F0, (int)this.textureWidth, (int)this.textureHeight, 0, (int)this.textureCompressedSize, this.textureCompressed);
    }

    /// <summary>
    /// Deletes the buffers and the texture; the shared arrays stay for deleteMaster.
    /// </summary>
    public void free() {
        fixed (uint* vertex = &this.oglVertexBuffer, normal = &this.oglNormalBuffer, uv = &this.oglUVBuffer, texture = &this.oglTextureBuffer) {
            Module1.glDeleteBuffers(1, vertex);
            Module1.glDeleteBuffers(1, normal);
            Module1.glDeleteBuffers(1, uv);
            Module1.glDeleteTextures(1, texture);
        }
    }
}
