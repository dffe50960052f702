using Xunit;

public unsafe class ShapeTests {
    static void Add(AfterDraw shape, double x, double y, double z = 0) {
        Point3Dd p = new Point3Dd { x = x, y = y, z = z };
        shape.addFeaturePoint(&p);
        Point3Dm added = shape.digiPoints[shape.digiPoints.Length - 1];
        added.xl = (int)x;
        added.ylr = (int)y;
    }

    static AfterDraw Square(DigitizeMode mode) {
        var shape = new AfterDraw(mode);
        Add(shape, 0, 0);
        Add(shape, 10, 0);
        Add(shape, 10, 10);
        Add(shape, 0, 10);
        return shape;
    }

    static double[] Xs(AfterDraw shape) => System.Array.ConvertAll(shape.digiPoints, p => p.x);

    [Fact]
    public void ShapesAreMadeByModeByTypeAndByCopy() {
        var donut = new AfterDraw(DigitizeMode.Donut, "7");
        Assert.Equal(ShapeType.Donut, donut.type);
        Assert.Equal("7", donut.featureCode);
        Assert.False(donut.isSingleShot());
        Assert.False(donut.isPlanarType());
        Add(donut, 1, 2, 3);
        donut.digiPoints[0].reference = 4;
        Assert.True(donut.isPlanarType());

        var copy = new AfterDraw(donut);
        Assert.Equal(ShapeType.Donut, copy.type);
        Assert.True(copy.isPlanarType());
        Assert.NotSame(donut.digiPoints[0], copy.digiPoints[0]);
        Assert.Equal(new[] { 1.0, 2, 3, 4 }, new[] { copy.digiPoints[0].x, copy.digiPoints[0].y, copy.digiPoints[0].z, copy.digiPoints[0].reference });
        copy.camInitial = (glm.detail.tmat3x3*)System.Runtime.InteropServices.Marshal.AllocHGlobal(72);
        copy.Dispose();
        Assert.True(copy.camInitial == null);
        copy.Dispose();

        var text = new AfterDraw(DigitizeMode.Point, "2", ShapeType.Text, 0);
        Assert.True(text.isSingleShot());
        Assert.Equal(DigitizeMode.Open, text.getMode());
        Assert.Equal(ShapeType.Undefined, new AfterDraw(DigitizeMode.Point).type);

        var schematic = Square(DigitizeMode.Open);
        Assert.True(schematic.setShapeType(ShapeType.Schematic_down));
        Assert.Equal(ShapeType.Schematic_down, schematic.type);
        Assert.True(schematic.isSingleShot());
        Assert.Equal(LockCameraState.LOCKABLE_SCHEMATIC, schematic.getValidCameraLock());
    }

    [Fact]
    public void PointsAreAddedInsertedAndBuffered() {
        var shape = new AfterDraw(DigitizeMode.Open) { color = 5 };
        Add(shape, 0, 0);
        Add(shape, 2, 0);
        Point3Dd middle = new Point3Dd { x = 1 };
        shape.insertFeaturePoint(&middle, 1);
        Assert.Equal(new[] { 0.0, 1, 2 }, Xs(shape));
        Assert.Equal(5u, shape.digiPoints[1].color);

        var buffered = new AfterDraw(true, 0);
        for (int i = 0; i < 3; i++) {
            Point3Dd p = new Point3Dd { x = i, y = -i };
            buffered.addDigitizedPointBuffer(&p, 9);
        }
        Assert.Equal(6, buffered.digiPoints.Length);
        buffered.closeShapeBuffer();
        Assert.Equal(new[] { 0.0, 1, 2 }, Xs(buffered));
        Assert.Equal(new[] { 0.0, 2, -2, 0 }, new[] { buffered.xMin, buffered.xMax, buffered.yMin, buffered.yMax });
    }

    [Fact]
    public void UndoAndRedoWalkTheStoredStates() {
        var shape = new AfterDraw(DigitizeMode.Open);
        for (int i = 1; i <= 3; i++) {
            Add(shape, i, 0);
            shape.undoStore();
        }
        Assert.True(shape.undoPoint());
        Assert.Equal(2, shape.digiPoints.Length);
        Assert.True(shape.redoPoint());
        Assert.Equal(3, shape.digiPoints.Length);
        Assert.False(shape.redoPoint());

        Assert.True(shape.undoPoint());
        Assert.True(shape.undoPoint());
        Assert.Equal(new[] { 1.0 }, Xs(shape));
        Assert.False(shape.undoPoint());
        Assert.Empty(shape.digiPoints);
        Assert.True(shape.redoPoint());
        Assert.True(shape.redoPoint());
        Assert.Equal(new[] { 1.0, 2 }, Xs(shape));

        shape.undoStart();
        Assert.False(shape.redoPoint());
    }

    [Fact]
    public void CursorFindsTheNearestPointAndSegment() {
        var square = Square(DigitizeMode.Closed);
        square.checkCursorOnListProjection(9, 1);
        Assert.Equal(1, square.cursorPointIndex);
        Assert.Equal(2f, square.cursorPointScore);

        Assert.True(square.checkCursorOnListLineProjection(5, 6));
        Assert.Equal(2, square.lineStartIndex);
        Assert.Equal(16f, square.lineScore);
        Assert.Equal(2, square.cursorPointIndex);

        square.checkCursorOnListLineProjection(1, 5);
        Assert.Equal(3, square.lineStartIndex);
        var open = Square(DigitizeMode.Open);
        open.checkCursorOnListLineProjection(1, 5);
        Assert.Equal(0, open.lineStartIndex);
        Assert.False(new AfterDraw().checkCursorOnListLineProjection(0, 0));
    }

    [Fact]
    public void ClosedShapeIsDraggedRemovedReversedAndReordered() {
        var square = Square(DigitizeMode.Closed);
        square.checkCursorOnListProjection(9, 1);
        square.startDrag();
        Assert.True(square.isDragging);
        square.checkCursorOnListProjection(9, 1);
        Assert.Equal(0, square.cursorPointIndex);
        Point3Dd moved = new Point3Dd { x = 12, y = 1, z = 5 };
        square.drag(&moved);
        square.drop();
        Assert.False(square.isDragging);
        Assert.Equal(5, square.digiPoints[1].z);
        Assert.Equal(new[] { 0.0, 12, 10, 0 }, Xs(square));

        square.removePoint();
        Assert.Equal(new[] { 12.0, 10, 0 }, Xs(square));
        square.reverseOrderShape();
        Assert.Equal(new[] { 0.0, 10, 12 }, Xs(square));
        square.cursorPointIndex = 2;
        square.reorderClosedShape(1);
        Assert.Equal(new[] { 10.0, 12, 0 }, Xs(square));
        Assert.Equal(new[] { 10.0, 1, 10 }, System.Array.ConvertAll(square.digiPoints, p => p.y));
        Assert.Equal(0, square.cursorPointIndex);
    }

    [Fact]
    public void OffsetPointsFollowTheReferenceShape() {
        var offset = new AfterDraw(DigitizeMode.Open) { refElement = Square(DigitizeMode.Open) };
        int index = -1;
        Assert.True(offset.getCurrentRefIndex(&index));
        Assert.Equal(0, index);

        Add(offset, 0, 1);
        Point3Dm last = offset.digiPoints[0];
        last.reference = 1;
        Assert.True(offset.getCurrentRefIndex(&index));
        Assert.Equal(2, index);
        last.pointType = LinearOffsetPointType.XL_TYPE;
        Assert.Equal(LinearOffsetPointType.XL_TYPE, offset.getPreviousPointType());
        Assert.True(offset.getCurrentRefIndex(&index));
        Assert.Equal(1, index);
        last.pointType = LinearOffsetPointType.LINEAR_TYPE;
        last.reference = 3;
        Assert.False(offset.getCurrentRefIndex(&index));
        Assert.Equal(1, index);
    }

    [Fact]
    public void TriangleSizeScoresTheFirstFourTriples() {
        var shape = new AfterDraw(DigitizeMode.Open);
        for (int i = 0; i < 11; i++) { Add(shape, 0, 0); }
        Assert.Equal(0f, shape.getShapeTriangleSize());
        Add(shape, 0, 0);
        Assert.Equal(1f, shape.getShapeTriangleSize());
        shape.digiPoints[10].x = 0.5;
        Assert.Equal(0.75f, shape.getShapeTriangleSize());
        shape.digiPoints[10].z = 9;
        Assert.Equal(0f, shape.getShapeTriangleSize());
    }

    [Fact]
    public void ShapesAreFilteredByBoxAndPoint() {
        var bound = new AfterDraw();
        Add(bound, 0, 0);
        var inside = new AfterDraw();
        Add(inside, 1, 1);
        Add(inside, 2, 2);
        var outside = new AfterDraw();
        Add(outside, 1, 1);
        Add(outside, 20, 2);
        Assert.True(outside.isInsideBoundingBox(bound));
        Add(bound, 10, 10);
        Assert.True(inside.isInsideBoundingBox(bound));
        Assert.False(outside.isInsideBoundingBox(bound));

        var all = new[] { inside, outside };
        Assert.Equal(new[] { inside }, AfterDraw.removeShapesOutsideShape(all, bound));
        Point3Dd far = new Point3Dd { x = 20, y = 2 };
        Assert.Equal(new[] { inside }, AfterDraw.removeShapesWithPoint(all, &far));
        Assert.Equal(new[] { outside }, AfterDraw.removeShapesNotWithPoint(all, &far));
    }
}
