/*
 * Keeps a camera pose as a position plus three axis vectors (camX, camY, camZ), mirrored in a
 * row-major 3x3 rotMatrix whose columns are those axes. It offers free movement, turning, preset
 * views and travel along a sampled trajectory. Most operations change either the axes or rotMatrix
 * and then resync the other through matrixFromBase, baseFromMatrix or matrixUpdateBaseT, so the
 * two must be kept consistent. Trajectory travel needs trj and trjCnt filled and
 * reattachTrajectory called first; each move then shifts the camera by the difference between the
 * new interpolated sample and lastTrjPos. Most movers, turns and view presets record their kind in
 * cameraMovementType.
 */
using System;
using System.Runtime.InteropServices;

public partial class DualBufferCamera {
    public int iSize;
    public int jSize;
    public int jStride;
    public CameraMovementType cameraMovementType;
    public double[] camPos;
    /// <summary>
    /// Row-major 3x3 matrix; matrixFromBase puts camX in entries 0, 3 and 6, camY in 1, 4 and 7,
    /// and camZ in 2, 5 and 8.
    /// </summary>
    public double[] rotMatrix;
    public double[] deltaRotMatrix;
    public double[] lockedRotMatrix;
    /// <summary>
    /// Holds the viewer's rotation with the trajectory orientation removed; move rebuilds rotMatrix
    /// from it after each trajectory step.
    /// </summary>
    public double[] viewersRotMatrix;
    /// <summary>
    /// Orientation of the current trajectory sample, as built by reattachTrajectory or
    /// createTrjRotMatrix.
    /// </summary>
    public double[] trjRotMatrix;
    public double[] camX;
    public double[] camY;
    public double[] camZ;
    /// <summary>
    /// One row per trajectory sample. Columns 0-2 hold position, column 3 holds the pole coordinate
    /// that move searches (it must rise with the row index), and columns 4-6 hold the angles passed
    /// as pitch, head and roll.
    /// </summary>
    public double[,] trj;
    /// <summary>
    /// Holds the sample the camera was last moved to; move applies the difference between the new
    /// sample and this one.
    /// </summary>
    public double[] lastTrjPos;
    public int trjIndex;
    /// <summary>
    /// Current pole coordinate along trj; move keeps it between 1.0 and trj[trjCnt - 2, 3] by
    /// wrapping past either end.
    /// </summary>
    public double polePos;
    public float e0;
    /// <summary>
    /// Scales the trajectory's Z delta in move; init sets it to 1, so height follows the path
    /// unchanged.
    /// </summary>
    public float ek;
    public float eDiff;
    /// <summary>
    /// Row of trj reached by the last trajectory step; reattachTrajectory snaps to this row.
    /// </summary>
    public int poleIndex;
    /// <summary>
    /// Row count of trj, used as the bound for the pole search and the wrap-around.
    /// </summary>
    public int trjCnt;
    public bool trjAttached;
    /// <summary>
    /// Copies position, axes and rotMatrix into the fresh arrays made by init; trajectory state and
    /// the other matrices keep init's defaults.
    /// </summary>
    public DualBufferCamera(DualBufferCamera src) {
        this.init();
        int i = 0;
        do
        {
            this.camPos[i] = src.camPos[i];
            this.camX[i] = src.camX[i];
            this.camY[i] = src.camY[i];
            this.camZ[i] = src.camZ[i];
            i += 1;
        }
        while (i < 3);
        int j = 0;
        do
        {
            this.rotMatrix[j] = src.rotMatrix[j];
            j += 1;
        }
        while (j < 9);
    }
    public DualBufferCamera() {
        this.init();
    }
    /// <summary>
    /// Allocates every array, so it must run before any other member. The axes start as the
    /// identity, which matrixFromBase turns into an identity rotMatrix.
    /// </summary>
    public void init() {
        this.camPos = new double[3]
                      {
                          615520.8125, 7466089.5, 1266.300048828125
                      };
        this.camX = new double[3]
                    {
                        1.0, 0.0, 0.0
                    };
        this.camY = new double[3]
                    {
                        0.0, 1.0, 0.0
                    };
        this.camZ = new double[3]
                    {
                        0.0, 0.0, 1.0
                    };
        this.lastTrjPos = new double[7];
        this.trjAttached = false;
        this.eDiff = 0.0f;
        this.e0 = 0.0f;
        this.ek = 1f;
        this.rotMatrix = new double[9];
        this.viewersRotMatrix = new double[9];
        this.trjRotMatrix = new double[9];
        this.lockedRotMatrix = new double[9];
        this.deltaRotMatrix = new double[9];
        DualBufferCamera.matrixFromBase(this.rotMatrix, this.camX, this.camY, this.camZ);
        this.cameraMovementType = CameraMovementType.MMT_Normal;
    }
    /// <summary>
    /// Snaps the camera onto row poleIndex of trj: position, lastTrjPos and orientation all come
    /// from that row. Later move steps therefore start from zero offset, and any turn the viewer
    /// made is dropped. trj must be set and poleIndex must be in range.
    /// </summary>
    public void reattachTrajectory() {
        this.trjAttached = false;
        int i = 0;
        do
        {
            this.lastTrjPos[i] = this.trj[this.poleIndex, i];
            i += 1;
        }
        while (i < 7);
        this.camPos[0] = this.trj[this.poleIndex, 0];
        this.camPos[1] = this.trj[this.poleIndex, 1];
        this.camPos[2] = this.trj[this.poleIndex, 2];
        double[] trjMatrix = this.trjRotMatrix;
        double[] trjBase = DualBufferCamera.getBaseForTrjectory();
        // Uses the same angle mapping as createTrjRotMatrix(trj[4], trj[5], trj[6]): head and roll
        // are negated, pitch is the Y angle, and the result is then combined with the fixed
        // trajectory base.
        DualBufferCamera.createRotMatrix(trjMatrix, -this.trj[this.poleIndex, 5], this.trj[this.poleIndex, 4], -this.trj[this.poleIndex, 6]);
        DualBufferCamera.matrixTransform(trjMatrix, trjMatrix, trjBase);
        int j = 0;
        do
        {
            this.rotMatrix[j] = this.trjRotMatrix[j];
            j += 1;
        }
        while (j < 9);
        // Resyncs the axes from the new matrix.
        DualBufferCamera.baseFromMatrix(this.camX, this.camY, this.camZ, this.rotMatrix);
        this.trjAttached = true;
        this.cameraMovementType = CameraMovementType.MMT_Normal;
    }
    public void setZ(double z) {
        this.camPos[2] = z;
    }
    public void move(double ds, [MarshalAs(UnmanagedType.U1)] bool useTrajectory) {
        if (this.trjAttached && useTrajectory) {
            // Wrap-around: stepping below 1.0 restarts at the second-to-last row's pole, and
            // stepping past that pole restarts at 1.0 on row 1, so the path loops. ds is still
            // added afterwards.
            double nextPolePos = this.polePos + ds;
            if (nextPolePos < 1.0) {
                this.polePos = this.trj[this.trjCnt - 2, 3];
                this.poleIndex = this.trjCnt - 2;
            } else if (nextPolePos > this.trj[this.trjCnt - 2, 3]) {
                this.polePos = 1.0;
                this.poleIndex = 1;
            }
            int fromIndex = this.poleIndex;
            this.polePos = this.polePos + ds;
            int toIndex = fromIndex;
            // Searches from the previous row for the first row whose pole is not below polePos
            // (forward) or not above it (backward). Example: poles 1, 2 and 3 in rows 1-3, trjCnt
            // 5, poleIndex 1, polePos 1.5 and ds 1 give polePos 2.5, and toIndex stops at 3.
            if (ds > 0.0) {
                while (toIndex < this.trjCnt && this.trj[toIndex, 3] < this.polePos)
                    toIndex += 1;
            } else {
                while (toIndex >= 0 && this.trj[toIndex, 3] > this.polePos)
                    toIndex -= 1;
            }
            // Forces the two rows to be adjacent and to bracket polePos; in the example the gap of
            // 2 sets fromIndex to 2. If the search did not move, the segment becomes the one
            // ending at toIndex, or rows 0 to 1 at the start.
            if (Math.Abs(toIndex - fromIndex) > 1) {
                if (toIndex > fromIndex)
                    fromIndex = toIndex - 1;
                else if (toIndex < fromIndex)
                    fromIndex = toIndex + 1;
            } else if (toIndex == fromIndex) {
                if (toIndex > 0)
                    fromIndex = toIndex - 1;
                else
                    toIndex = 1;
            }
            if (fromIndex < 0)
                fromIndex = 0;
            if (fromIndex >= this.trjCnt)
                fromIndex = this.trjCnt - 1;
            double dX = this.trj[toIndex, 0] - this.trj[fromIndex, 0];
            double dY = this.trj[toIndex, 1] - this.trj[fromIndex, 1];
            double dZ = this.trj[toIndex, 2] - this.trj[fromIndex, 2];
            // angleDiff returns from minus to, folded into plus or minus limit, so negating it
            // gives the signed short turn toward the to-row. Head folds at 90 degrees; pitch and
            // roll fold at 180.
            double pitchDiff = DualBufferCamera.angleDiff(this.trj[fromIndex, 4], this.trj[toIndex, 4], 180.0);
            double headDiff = DualBufferCamera.angleDiff(this.trj[fromIndex, 5], this.trj[toIndex, 5], 90.0);
            double rollDiff = DualBufferCamera.angleDiff(this.trj[fromIndex, 6], this.trj[toIndex, 6], 180.0);
            double dPitch = -pitchDiff;
            double dHead = -headDiff;
            double dRoll = -rollDiff;
            double poleDiff = this.trj[toIndex, 3] - this.trj[fromIndex, 3];
            // Interpolates within the segment. With rows 2 and 3 one unit apart and polePos 2.5,
            // scale is 0.5, so position and angles land halfway. Rows closer than 0.0001 skip
            // scaling and jump straight to the to-row.
            if (Math.Abs(poleDiff) > 0.0001) {
                double scale = Math.Abs((this.polePos - this.trj[fromIndex, 3]) / poleDiff);
                dX = scale * dX;
                dY = scale * dY;
                dZ = scale * dZ;
                dPitch = -scale * pitchDiff;
                dHead = -scale * headDiff;
                dRoll = -scale * rollDiff;
            }
            double[] trjPos = new double[7];
            trjPos[0] = this.trj[fromIndex, 0] + dX;
            trjPos[1] = this.trj[fromIndex, 1] + dY;
            trjPos[2] = this.trj[fromIndex, 2] + dZ;
            // angleSum folds the interpolated angle back into range once.
            trjPos[4] = DualBufferCamera.angleSum(dPitch, this.trj[fromIndex, 4], 180.0);
            trjPos[5] = DualBufferCamera.angleSum(dHead, this.trj[fromIndex, 5], 90.0);
            trjPos[6] = DualBufferCamera.angleSum(dRoll, this.trj[fromIndex, 6], 180.0);
            // Shifts camPos by the sample-to-sample delta instead of setting it, so the user's
            // offset from the path survives; the Z delta is scaled by ek.
            this.camPos[0] = trjPos[0] - this.lastTrjPos[0] + this.camPos[0];
            this.camPos[1] = this.camPos[1] + (trjPos[1] - this.lastTrjPos[1]);
            this.camPos[2] = this.ek * (trjPos[2] - this.lastTrjPos[2]) + this.camPos[2];
            double[] inverseTrjMatrix = new double[9];
            // The transpose stands in for the inverse of trjRotMatrix; combining it with rotMatrix
            // strips the old trajectory orientation and leaves the viewer's own rotation.
            DualBufferCamera.matrixTranspose(inverseTrjMatrix, this.trjRotMatrix);
            DualBufferCamera.matrixTransform(this.viewersRotMatrix, this.rotMatrix, inverseTrjMatrix);
            // Rebuilds the orientation for the new sample and recombines it with the viewer's
            // rotation, so a turn made relative to the path is carried along.
            DualBufferCamera.createTrjRotMatrix(this.trjRotMatrix, trjPos[4], trjPos[5], trjPos[6]);
            DualBufferCamera.matrixCopy(this.rotMatrix, this.trjRotMatrix);
            DualBufferCamera.matrixTransform(this.rotMatrix, this.viewersRotMatrix, this.trjRotMatrix);
            this.poleIndex = toIndex;
            // The next step's deltas are measured from this sample.
            this.lastTrjPos = trjPos;
        } else {
            // Without a trajectory, camPos moves by -ds along entries 2, 5 and 8 of the transposed
            // rotation. With init's identity that vector is (0, 0, 1), so a positive ds lowers Z.
            double[] transposed = new double[9];
            DualBufferCamera.matrixTranspose(transposed, this.rotMatrix);
            this.camPos[0] = this.camPos[0] - transposed[2] * ds;
            this.camPos[1] = this.camPos[1] - transposed[5] * ds;
            this.camPos[2] = this.camPos[2] - transposed[8] * ds;
        }
        this.cameraMovementType = CameraMovementType.MMT_Move;
    }
    /// <summary>
    /// Adds ds along entries 1, 4 and 7 of the transposed rotation, which is (0, 1, 0) for the
    /// identity; unlike move, it records MMT_NoMove.
    /// </summary>
    public void moveUp(double ds) {
        double[] transposed = new double[9];
        DualBufferCamera.matrixTranspose(transposed, this.rotMatrix);
        this.camPos[0] = transposed[1] * ds + this.camPos[0];
        this.camPos[1] = transposed[4] * ds + this.camPos[1];
        this.camPos[2] = transposed[7] * ds + this.camPos[2];
        this.cameraMovementType = CameraMovementType.MMT_NoMove;
    }
    /// <summary>
    /// Adds ds along entries 0, 3 and 6 of the transposed rotation, which is (1, 0, 0) for the
    /// identity.
    /// </summary>
    public void moveLeft(double ds) {
        double[] transposed = new double[9];
        DualBufferCamera.matrixTranspose(transposed, this.rotMatrix);
        this.camPos[0] = transposed[0] * ds + this.camPos[0];
        this.camPos[1] = transposed[3] * ds + this.camPos[1];
        this.camPos[2] = transposed[6] * ds + this.camPos[2];
        this.cameraMovementType = CameraMovementType.MMT_NoMove;
    }
    /// <summary>
    /// Moves ds along the X and Y parts of the vector moveUp uses, rescaled to unit length so ds is
    /// a ground distance. Example: parts 0.3 and 0.4 give length 0.5, so ds 10 moves by 6 and 8. If
    /// both parts are zero the position stays put; Z never changes.
    /// </summary>
    public void moveXY(double ds) {
        double[] transposed = new double[9];
        DualBufferCamera.matrixTranspose(transposed, this.rotMatrix);
        double upY = transposed[4];
        double upX = transposed[1];
        double length = Math.Sqrt(upX * upX + upY * upY);
        if (length != 0.0) {
            this.camPos[0] = this.camPos[0] + upX * ds / length;
            this.camPos[1] = transposed[4] * ds / length + this.camPos[1];
        }
        this.cameraMovementType = CameraMovementType.MMT_NoMove;
    }
    /// <summary>
    /// Applies the rotation createRotMatrix builds from the degree angles to rotMatrix, skipped
    /// when all three are zero. It then re-derives the axes: X and Z are normalized and Y is
    /// rebuilt as Z cross X, then rotMatrix is rebuilt from them. Zero angles therefore still
    /// renormalize the axes. lockGround runs afterwards on request.
    /// </summary>
    public void turn(double dx, double dy, double dz, [MarshalAs(UnmanagedType.U1)] bool lockGround) {
        double[] unitX = new double[3]{ 1.0, 0.0, 0.0 };
        double[] unitY = new double[3]{ 0.0, 1.0, 0.0 };
        double[] unitZ = new double[3]{ 0.0, 0.0, 1.0 };
        if (dx != 0.0 || dy != 0.0 || dz != 0.0) {
            double[] turnMatrix = new double[9];
            DualBufferCamera.createRotMatrix(turnMatrix, dx, dy, dz);
            DualBufferCamera.matrixTransform(this.rotMatrix, turnMatrix, this.rotMatrix);
        }
        DualBufferCamera.vecTransform(this.camX, this.rotMatrix, unitX);
        DualBufferCamera.vecTransform(this.camY, this.rotMatrix, unitY);
        DualBufferCamera.vecTransform(this.camZ, this.rotMatrix, unitZ);
        DualBufferCamera.vecNormalize(this.camX);
        DualBufferCamera.vecNormalize(this.camZ);
        DualBufferCamera.vecProduct(this.camY, this.camZ, this.camX);
        DualBufferCamera.vecNormalize(this.camY);
        DualBufferCamera.matrixFromBase(this.rotMatrix, this.camX, this.camY, this.camZ);
        if (lockGround)
            this.lockGround();
        this.cameraMovementType = CameraMovementType.MMT_Turn;
    }
    /// <summary>
    /// Reads the columns of rotMatrix back into camX, camY and camZ, using the same layout as
    /// baseFromMatrix.
    /// </summary>
    public void matrixUpdateFromRotMatrix() {
        int row = 0;
        int i = 2;
        do
        {
            this.camX[row] = this.rotMatrix[i - 2];
            this.camY[row] = this.rotMatrix[i - 1];
            this.camZ[row] = this.rotMatrix[i];
            row += 1;
            i += 3;
        }
        while (i < 11);
    }
    /// <summary>
    /// Fixed base combined after each trajectory rotation. It equals the X matrix createRotMatrix
    /// builds for dx = -90 and maps (x, y, z) to (x, z, -y).
    /// </summary>
    public static double[] getBaseForTrjectory() {
        return new double[9]
               {
                   1.0, 0.0, 0.0, 0.0, 0.0, 1.0, 0.0, -1.0, 0.0
               };
    }
    /// <summary>
    /// Keeps the Z row and rebuilds X perpendicular to it, then sets Y to Z cross X;
    /// matrixUpdateBaseT stores the three as the rows of rotMatrix. axisX starts as the horizontal
    /// vector perpendicular to Z. If Z has a vertical part, axisX is blended toward the current X
    /// row with weight |z|, and its z component is solved so that axisX dot axisZ is 0. The
    /// zComponent test keeps that division off zero. Example: Z = (0, 0, 1) gives weight 0 and
    /// leaves X as (t0, t3, 0).
    /// </summary>
    public void lockGround() {
        double[] transposed = new double[9];
        DualBufferCamera.matrixTranspose(transposed, this.rotMatrix);
        double[] axisZ = new double[3]{ transposed[2], transposed[5], transposed[8] };
        double[] axisX = new double[3]{ -transposed[5], transposed[2], 0.0 };
        double[] axisY = new double[3]{ 0.0, 0.0, 0.0 };
        double zComponent = axisZ[2];
        if (zComponent != 0.0) {
            double weight = 1.0 - Math.Abs(zComponent);
            double rest = 1.0 - weight;
            axisX[0] = transposed[0] * rest - transposed[5] * weight;
            axisX[1] = transposed[3] * rest + transposed[2] * weight;
            axisX[2] = -(axisX[1] * axisZ[1] + axisX[0] * axisZ[0]) / axisZ[2];
        }
        DualBufferCamera.vecNormalize(axisZ);
        DualBufferCamera.vecNormalize(axisX);
        DualBufferCamera.vecProduct(axisY, axisZ, axisX);
        DualBufferCamera.vecNormalize(axisY);
        this.matrixUpdateBaseT(axisX, axisY, axisZ);
    }
    /// <summary>
    /// Call this after editing camX, camY or camZ directly, so that rotMatrix matches them.
    /// </summary>
    public void matrixUpdate() {
        DualBufferCamera.matrixFromBase(this.rotMatrix, this.camX, this.camY, this.camZ);
    }
    public void setViewTopNorth() {
        this.camX[0] = 1.0;
        this.camX[1] = 0.0;
        this.camX[2] = 0.0;
        this.camY[0] = 0.0;
        this.camY[1] = 1.0;
        this.camY[2] = 0.0;
        this.camZ[0] = 0.0;
        this.camZ[1] = 0.0;
        this.camZ[2] = 1.0;
        this.matrixUpdate();
        this.cameraMovementType = CameraMovementType.MMT_Normal;
    }
    /// <summary>
    /// Keeps the horizontal part of the current X row, sets Z straight up and rebuilds Y as Z cross
    /// X. A vertical X row has no horizontal part, so (0, 1, 0) is used instead, giving Y = (-1, 0,
    /// 0).
    /// </summary>
    public void setViewTop() {
        double[] transposed = new double[9];
        DualBufferCamera.matrixTranspose(transposed, this.rotMatrix);
        double[] axisZ = new double[3]{ 0.0, 0.0, 1.0 };
        double[] axisX = new double[3]{ transposed[0], transposed[3], 0.0 };
        double[] axisY = new double[3]{ 0.0, 0.0, 0.0 };
        if (DualBufferCamera.vecLength(axisX) == 0.0)
            axisX[1] = 1.0;
        DualBufferCamera.vecNormalize(axisX);
        DualBufferCamera.vecProduct(axisY, axisZ, axisX);
        DualBufferCamera.vecNormalize(axisY);
        this.matrixUpdateBaseT(axisX, axisY, axisZ);
        this.cameraMovementType = CameraMovementType.MMT_Normal;
    }
    /// <summary>
    /// Works like setViewTop with Z = (0, 0, -1), so X = (1, 0, 0) gives Y = (0, -1, 0).
    /// </summary>
    public void setViewBottom() {
        double[] transposed = new double[9];
        DualBufferCamera.matrixTranspose(transposed, this.rotMatrix);
        double[] axisZ = new double[3]{ 0.0, 0.0, -1.0 };
        double[] axisX = new double[3]{ transposed[0], transposed[3], 0.0 };
        double[] axisY = new double[3]{ 0.0, 0.0, 0.0 };
        if (DualBufferCamera.vecLength(axisX) == 0.0)
            axisX[1] = 1.0;
        DualBufferCamera.vecNormalize(axisX);
        DualBufferCamera.vecProduct(axisY, axisZ, axisX);
        DualBufferCamera.vecNormalize(axisY);
        this.matrixUpdateBaseT(axisX, axisY, axisZ);
        this.cameraMovementType = CameraMovementType.MMT_Normal;
    }
    /// <summary>
    /// Keeps the horizontal X, uses straight up as Y and sets Z = X cross up; X = (1, 0, 0) gives Z
    /// = (0, -1, 0).
    /// </summary>
    public void setViewForward() {
        double[] transposed = new double[9];
        DualBufferCamera.matrixTranspose(transposed, this.rotMatrix);
        double[] up = new double[3]{ 0.0, 0.0, 1.0 };
        double[] axisX = new double[3]{ transposed[0], transposed[3], 0.0 };
        double[] axisZ = new double[3]{ 0.0, 0.0, 0.0 };
        if (DualBufferCamera.vecLength(axisX) == 0.0)
            axisX[1] = 1.0;
        DualBufferCamera.vecNormalize(axisX);
        DualBufferCamera.vecProduct(axisZ, axisX, up);
        DualBufferCamera.vecNormalize(axisZ);
        this.matrixUpdateBaseT(axisX, up, axisZ);
        this.cameraMovementType = CameraMovementType.MMT_Normal;
    }
    /// <summary>
    /// Keeps the horizontal part of the current Z row, uses up as Y and sets X = up cross Z; Z =
    /// (0, 1, 0) gives X = (-1, 0, 0).
    /// </summary>
    public void setViewHorizontal() {
        double[] transposed = new double[9];
        DualBufferCamera.matrixTranspose(transposed, this.rotMatrix);
        double[] up = new double[3]{ 0.0, 0.0, 1.0 };
        double[] axisZ = new double[3]{ transposed[2], transposed[5], 0.0 };
        double[] axisX = new double[3]{ 0.0, 0.0, 0.0 };
        if (DualBufferCamera.vecLength(axisZ) == 0.0)
            axisZ[1] = 1.0;
        DualBufferCamera.vecNormalize(axisZ);
        DualBufferCamera.vecProduct(axisX, up, axisZ);
        DualBufferCamera.vecNormalize(axisX);
        this.matrixUpdateBaseT(axisX, up, axisZ);
        this.cameraMovementType = CameraMovementType.MMT_Normal;
    }
    /// <summary>
    /// Treats ex, ey and ez as the rows of the new rotation: element k of each goes into camX, camY
    /// and camZ respectively. The axes thus become the columns, and each is normalized before
    /// rotMatrix is rebuilt.
    /// </summary>
    public void matrixUpdateBaseT(double[] ex, double[] ey, double[] ez) {
        this.camX[0] = ex[0];
        this.camY[0] = ex[1];
        this.camZ[0] = ex[2];
        this.camX[1] = ey[0];
        this.camY[1] = ey[1];
        this.camZ[1] = ey[2];
        this.camX[2] = ez[0];
        this.camY[2] = ez[1];
        this.camZ[2] = ez[2];
        DualBufferCamera.vecNormalize(this.camX);
        DualBufferCamera.vecNormalize(this.camY);
        DualBufferCamera.vecNormalize(this.camZ);
        DualBufferCamera.matrixFromBase(this.rotMatrix, this.camX, this.camY, this.camZ);
    }
    public void @lock() {
        int i = 0;
        do
        {
            this.lockedRotMatrix[i] = this.rotMatrix[i];
            this.deltaRotMatrix[i] = (i == 0 || i == 4 || i == 8) ? 1.0 : 0.0;
            i += 1;
        }
        while (i < 9);
    }
    /// <summary>
    /// Builds the same matrix in a managed array and passes it to Glm2Managed.getRotMatrix, which
    /// fills the glm matrix at mat.
    /// </summary>
    public static unsafe void createRotMatrix(glm.detail.tmat3x3* mat, double dx, double dy, double dz) {
        double[] rotation = new double[9];
        DualBufferCamera.createRotMatrix(rotation, dx, dy, dz);
        Glm2Managed.getRotMatrix(mat, rotation);
    }

    /// <summary>
    /// Takes degrees; degToRad is pi/180 because acos(-1) is pi. It builds rotations about X, Y and
    /// Z in row-major order, composes X with Y, then composes Z with that result. Example: dz = 90
    /// alone gives rotZ rows (0, -1, 0), (1, 0, 0), (0, 0, 1).
    /// </summary>
    public static void createRotMatrix(double[] @out, double dx, double dy, double dz) {
        double degToRad = Math.Acos(-1.0) / 180.0;
        double[] rotX = new double[9];
        double[] rotY = new double[9];
        double[] rotZ = new double[9];
        double angleX = degToRad * dx;
        double angleY = degToRad * dy;
        double angleZ = degToRad * dz;
        rotX[0] = 1.0;
        rotX[1] = 0.0;
        rotX[2] = 0.0;
        rotX[3] = 0.0;
        double cosX = Math.Cos(angleX);
        rotX[4] = cosX;
        double sinX = Math.Sin(angleX);
        rotX[5] = -sinX;
        rotX[6] = 0.0;
        rotX[7] = sinX;
        rotX[8] = cosX;
        double cosY = Math.Cos(angleY);
        rotY[0] = cosY;
        rotY[1] = 0.0;
        double sinY = Math.Sin(angleY);
        rotY[2] = sinY;
        rotY[3] = 0.0;
        rotY[4] = 1.0;
        rotY[5] = 0.0;
        rotY[6] = -sinY;
        rotY[7] = 0.0;
        rotY[8] = cosY;
        double cosZ = Math.Cos(angleZ);
        rotZ[0] = cosZ;
        double sinZ = Math.Sin(angleZ);
        rotZ[1] = -sinZ;
        rotZ[2] = 0.0;
        rotZ[3] = sinZ;
        rotZ[4] = cosZ;
        rotZ[5] = 0.0;
        rotZ[6] = 0.0;
        rotZ[7] = 0.0;
        rotZ[8] = 1.0;
        DualBufferCamera.matrixTransform(@out, rotX, rotY);
        DualBufferCamera.matrixTransform(@out, rotZ, @out);
    }
    /// <summary>
    /// Negates head and roll and passes pitch as the Y angle, then combines the result with the
    /// fixed trajectory base.
    /// </summary>
    public static void createTrjRotMatrix(double[] @out, double pitch, double head, double roll) {
        double[] trjBase = DualBufferCamera.getBaseForTrjectory();
        DualBufferCamera.createRotMatrix(@out, -head, pitch, -roll);
        DualBufferCamera.matrixTransform(@out, @out, trjBase);
    }
    public static double vecLength(double[] vec) {
        double y = vec[1];
        double x = vec[0];
        double z = vec[2];
        return Math.Sqrt(x * x + y * y + z * z);
    }
    /// <summary>
    /// A zero-length vector has all components 0, so setting element 0 turns it into (1, 0, 0)
    /// instead of dividing by zero.
    /// </summary>
    public static void vecNormalize(double[] vec) {
        double length = DualBufferCamera.vecLength(vec);
        if (length == 0.0) {
            vec[0] = 1.0;
        } else {
            vec[0] = vec[0] / length;
            vec[1] = vec[1] / length;
            vec[2] = vec[2] / length;
        }
    }
    public static void vecProduct(double[] @out, double[] vec1, double[] vec2) {
        @out[0] = vec1[1] * vec2[2] - vec1[2] * vec2[1];
        @out[1] = vec1[2] * vec2[0] - vec1[0] * vec2[2];
        @out[2] = vec1[0] * vec2[1] - vec1[1] * vec2[0];
    }
    public static double dotProduct(double[] vec1, double[] vec2) => vec1[1] * vec2[1] + vec1[0] * vec2[0] + vec1[2] * vec2[2];
    public static void vecScale(double[] vec, double k) {
        vec[0] = vec[0] * k;
        vec[1] = vec[1] * k;
        vec[2] = vec[2] * k;
    }
    /// <summary>
    /// Writes ex, ey and ez as the columns of a row-major matrix: i steps through 2, 5 and 8, so
    /// each pass fills one row with the row-th component of each vector.
    /// </summary>
    public static void matrixFromBase(double[] @out, double[] ex, double[] ey, double[] ez) {
        int row = 0;
        int i = 2;
        do {
            @out[i - 2] = ex[row];
            @out[i - 1] = ey[row];
            @out[i] = ez[row];
            row += 1;
            i += 3;
        }
        while (i < 11);
    }
    /// <summary>
    /// Reverses matrixFromBase, reading each matrix column into one vector.
    /// </summary>
    public static void baseFromMatrix(double[] ex, double[] ey, double[] ez, double[] matrix) {
        int row = 0;
        int i = 2;
        do {
            ex[row] = matrix[i - 2];
            ey[row] = matrix[i - 1];
            ez[row] = matrix[i];
            row += 1;
            i += 3;
        }
        while (i < 11);
    }
    public static double pointDistance(double[] p1, double[] p2) {
        double dx = p2[0] - p1[0];
        double dy = p2[1] - p1[1];
        double dz = p2[2] - p1[2];
        return Math.Sqrt(dy * dy + dx * dx + dz * dz);
    }
    public static void matrixCopy(double[] @out, double[] @in) {
        int i = 0;
        do {
            @out[i] = @in[i];
            i += 1;
        }
        while (i < 9);
    }
    /// <summary>
    /// Returns a1 minus a2, folded once into plus or minus limit by adding or removing 2 * limit.
    /// With limit 180, 170 and -170 give -20; with limit 90, 80 and -80 also give -20.
    /// </summary>
    public static double angleDiff(double a1_deg, double a2_deg, double limit_deg) {
        double diff = a1_deg - a2_deg;
        if (diff > limit_deg)
            diff = -(limit_deg * 2.0 - diff);
        else if (diff < -limit_deg)
            diff = limit_deg * 2.0 + diff;
        return diff;
    }
    /// <summary>
    /// Folds the sum the same way; with limit 180, 170 plus 30 gives -160.
    /// </summary>
    public static double angleSum(double a1_deg, double a2_deg, double limit_deg) {
        double sum = a1_deg + a2_deg;
        if (sum > limit_deg)
            sum = -(limit_deg * 2.0 - sum);
        else if (sum < -limit_deg)
            sum = limit_deg * 2.0 + sum;
        return sum;
    }
    /// <summary>
    /// Compares position and the three axes exactly, element by element; rotMatrix and trajectory
    /// state are ignored. Two nulls are equal, and one null is not equal to an instance.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
	public static bool operator ==(DualBufferCamera d1, DualBufferCamera d2) {
		if ((object)d1 == null || (object)d2 == null)
			return (object)d1 == (object)d2;
		bool flag = true;
		for (int index = 0; index < 3 && flag; ++index)
			flag = d1.camPos[index] == d2.camPos[index] && d1.camX[index] == d2.camX[index] && d1.camY[index] == d2.camY[index] && d1.camZ[index] == d2.camZ[index];
		return flag;
	}

	[return: MarshalAs(UnmanagedType.U1)]
    public static bool operator !=(DualBufferCamera d1, DualBufferCamera d2) => !(d1 == d2);

	/// <summary>
	/// Copies the same fields as the copy constructor, but into this instance's existing arrays, so
	/// other holders of those arrays see the change.
	/// </summary>
	public void setFrom(DualBufferCamera d2) {
		for (int index = 0; index < 3; ++index) {
			this.camPos[index] = d2.camPos[index];
			this.camX[index] = d2.camX[index];
			this.camY[index] = d2.camY[index];
			this.camZ[index] = d2.camZ[index];
		}
		for (int index = 0; index < 9; ++index)
			this.rotMatrix[index] = d2.rotMatrix[index];
	}
}
