public enum CameraMovementType {
    MMT_Normal,
    MMT_Move,
    MMT_NoMove,
    MMT_Turn
}

namespace glm.detail {
    /// <summary>
    /// The native 3x3 double matrix, 72 bytes, its values stored column by column.
    /// </summary>
    public unsafe struct tmat3x3 {
        public fixed double value[9];
    }
}

public static class Glm2Managed {
    /// <summary>
    /// Writes the row-major managed rotation into the column-major glm matrix.
    /// </summary>
    public static unsafe void getRotMatrix(glm.detail.tmat3x3* mat, double[] rotation) {
        for (int row = 0; row < 3; row++)
            for (int col = 0; col < 3; col++)
                mat->value[col * 3 + row] = rotation[row * 3 + col];
    }
}

public partial class DualBufferCamera {
    public static void matrixTranspose(double[] @out, double[] @in) {
        for (int row = 0; row < 3; row++)
            for (int col = 0; col < 3; col++)
                @out[col * 3 + row] = @in[row * 3 + col];
    }

    /// <summary>
    /// out = a·b. The product is built apart and then copied, so out may be a or b.
    /// </summary>
    public static void matrixTransform(double[] @out, double[] a, double[] b) {
        double[] product = new double[9];
        for (int row = 0; row < 3; row++)
            for (int col = 0; col < 3; col++)
                for (int k = 0; k < 3; k++)
                    product[row * 3 + col] += a[row * 3 + k] * b[k * 3 + col];
        DualBufferCamera.matrixCopy(@out, product);
    }

    public static void vecTransform(double[] @out, double[] mat, double[] vec) {
        for (int row = 0; row < 3; row++)
            @out[row] = mat[row * 3] * vec[0] + mat[row * 3 + 1] * vec[1] + mat[row * 3 + 2] * vec[2];
    }
}
