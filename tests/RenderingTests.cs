using System;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class RenderingTests {
    static T* Alloc<T>(int count) where T : unmanaged => (T*)Marshal.AllocHGlobal(count * sizeof(T));

    static string[] Calls(Action draw) {
        Module1.glCalls.Clear();
        draw();
        return Module1.glCalls.ToArray();
    }

    [Fact]
    public void CursorsDrawTheirRanges() {
        Assert.Equal(new[] { "glDrawArrays(0, 0, 7)" }, Calls(() => new StereoCursor { vertex_cnt = 7 }.draw(false)));

        var twoPlanes = new Cursor2xPlane { pointsCnt = 3 };
        Assert.Empty(Calls(() => twoPlanes.draw(true)));
        twoPlanes.oglCursorProgram = 1;
        string[] lines = { "glLineWidth(6)", "glDrawArrays(3, 0, 2)", "glDrawArrays(3, 2, 2)" };
        Assert.Equal(new[] { lines[0], lines[1], lines[2], "glDrawArrays(5, 6, 44)", "glPointSize(8)", "glDrawArrays(0, 52, 3)" }, Calls(() => twoPlanes.draw(true)));
        Assert.Equal(new[] { lines[0], lines[1], lines[2], "glDrawArrays(5, 6, 44)" }, Calls(() => twoPlanes.draw(false)));

        var plane = new CursorPlane { pointsCnt = 2 };
        Assert.Empty(Calls(() => plane.draw(true)));
        plane.oglCursorProgram = 1;
        Assert.Equal(new[] { lines[0], lines[1], lines[2], "glDrawArrays(5, 4, 44)", "glPointSize(8)", "glDrawArrays(0, 48, 2)" }, Calls(() => plane.draw(true)));
    }

    static TexturedModel LoadedModel() {
        var model = new TexturedModel();
        model.init();
        model.vertex_cnt = 2;
        model.vertex_data = Alloc<int>(6);
        model.normal_data = Alloc<uint>(2);
        model.uv_data = Alloc<float>(4);
        model.textureWidth = model.textureHeight = 4;
        model.textureCompressedSize = 8;
        model.textureCompressed = Alloc<byte>(8);
        return model;
    }

    [Fact]
    public void ClonesShareTheMastersArraysInTheirOwnBuffers() {
        var master = new TexturedModelArray();
        master.init(true);
        Assert.Same(master, TexturedModelArray.master);
        TexturedModel loaded = LoadedModel();
        master.models = new[] { loaded };

        var clone = new TexturedModelArray();
        string[] calls = Calls(() => { clone.init(false); clone.cloneFromMaster(); });
        TexturedModel copy = clone.models[0];
        Assert.Same(master, TexturedModelArray.master);
        Assert.True(copy.vertex_data == loaded.vertex_data && copy.uv_data == loaded.uv_data && copy.textureCompressed == loaded.textureCompressed);
        uint[] ids = { copy.oglVertexBuffer, copy.oglNormalBuffer, copy.oglUVBuffer, copy.oglTextureBuffer };
        Assert.Equal(4, new System.Collections.Generic.HashSet<uint>(ids).Count);
        Assert.DoesNotContain(0u, ids);
        Assert.Contains($"glBindBuffer(34962, {copy.oglVertexBuffer})", calls);
        Assert.Contains($"glBufferData(34962, 24, {(long)loaded.vertex_data}, 35044)", calls);
        Assert.Contains($"glBufferData(34962, 8, {(long)loaded.normal_data}, 35044)", calls);
        Assert.Contains($"glBufferData(34962, 16, {(long)loaded.uv_data}, 35044)", calls);
        Assert.Contains($"glCompressedTexImage2D(3553, 0, 33776, 4, 4, 0, 8, {(long)loaded.textureCompressed})", calls);

        calls = Calls(clone.clear);
        Assert.Contains($"glDeleteTextures(1, {copy.oglTextureBuffer})", calls);
        Assert.Empty(clone.models);
        Assert.True(loaded.vertex_data != null);

        master.clear();
        Assert.True(loaded.vertex_data == null && loaded.normal_data == null && loaded.uv_data == null && loaded.textureCompressed == null);
        Assert.Equal(0, loaded.vertex_cnt);
    }

    [Fact]
    public void TetraSlavesShareTheMastersArrays() {
        var master = new TetraModel { tetra_cnt = 1, index_cnt = 4, vertex_data = Alloc<int>(12), index_data = Alloc<uint>(4), color_data = Alloc<uint>(4) };
        var slave = new TetraModel();
        slave.init();
        slave.updateVertexSlave(master);
        Assert.True(slave.vertex_data == master.vertex_data && slave.index_data == master.index_data && slave.color_data == master.color_data);
        Assert.Equal(4, slave.index_cnt);

        master.deleteMaster();
        Assert.True(master.vertex_data == null && master.index_data == null && master.color_data == null);
        Assert.Equal(0, master.index_cnt + master.tetra_cnt);
    }

    [Fact]
    public void PrimitiveStorageCountsThenCreates() {
        var storage = new PrimitiveStorage();
        int* vertex = Alloc<int>(4), offset = Alloc<int>(2), count = Alloc<int>(2);
        uint* color = Alloc<uint>(2);
        storage.initForCreation(vertex, offset, count, color, 2);
        Assert.True(storage.baseVertex == vertex && storage.baseOffset == offset && storage.baseCnt == count && storage.baseColor == color);
        Assert.Equal(2, storage.cntOffset);

        storage.cntVertex = storage.cntElem = 5;
        storage.resetForCounting();
        Assert.True(storage.baseVertex == null && storage.baseOffset == null && storage.baseCnt == null && storage.baseColor == null);
        Assert.Equal(0, storage.cntVertex + storage.cntElem + storage.cntOffset);
        Module1.deleteArray(vertex);
        Module1.deleteArray(offset);
        Module1.deleteArray(count);
        Module1.deleteArray(color);
    }
}
