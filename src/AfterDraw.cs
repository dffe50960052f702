/*
 * Models a digitized shape as an array of Point3Dm points, plus chain, closed, planar and filled
 * flags derived from a digitize mode or a shape type. Points are added either one slot at a time
 * or into a doubling buffer that closeShapeBuffer trims later. Clone snapshots of the array go
 * into undoPoints, and undoIndex with three last-operation flags steers undoPoint, redoPoint and
 * undoClip between them. The hit tests compare each point's integer xl/ylr with a cursor position
 * and record the nearest point and segment in shared cursor fields, which startDrag, drag and
 * removePoint then act on. Static helpers filter arrays of shapes and map between modes and shape
 * types, and Dispose frees the native camera matrix.
 */
using System;
using System.Runtime.InteropServices;




/// <summary>
/// A shape point: world coordinates in x, y, z; integer xl and ylr that the cursor hit tests
/// compare with the cursor; a color; and a reference index with a point type, which
/// getCurrentRefIndex reads.
/// </summary>
public class Point3Dm
{
   public double x;
   public double y;
   public double z;

   public float unitLength;

   /// <summary>
   /// xl and ylr are the 2D position that both hit tests measure against; clone does not copy these
   /// three fields.
   /// </summary>
   public int xl;
   public int xr;
   public int ylr;

   public bool valid;
   public uint color;

   /// <summary>
   /// Starts at -1 from the constructor; getCurrentRefIndex derives the next point's reference from
   /// the last point's value.
   /// </summary>
   public int reference;
   public LinearOffsetPointType pointType;

   public Point3Dm()
   {
      z = 0;
      y = 0;
      x = 0;
      reference = -1;
      pointType = LinearOffsetPointType.LINEAR_TYPE;  
   }

   /// <summary>
   /// Chains to the default constructor first, so reference and pointType hold their defaults
   /// before the coordinates and color are set.
   /// </summary>
   public unsafe Point3Dm(Point3Dd* point, uint color) : this()
   {
      setPoint3Dd(point);
      this.color = color;
   }

   /// <summary>
   /// Copies only the three coordinates; color, reference and pointType stay as they were, and drag
   /// uses this to move a point without changing its other data.
   /// </summary>
   public unsafe void setPoint3Dd(Point3Dd* point)
   {
      x = point->x;
      y = point->y;
      z = point->z;
   }

   /// <summary>
   /// The copy gets coordinates, color, reference and pointType; unitLength, xl, xr, ylr and valid
   /// keep their defaults. Undo snapshots are built from and restored through these clones, so
   /// editing a live point never alters a stored snapshot.
   /// </summary>
   public Point3Dm clone()
   {
      Point3Dm tempPoint = new Point3Dm();
      tempPoint.x = x;
      tempPoint.y = y;
      tempPoint.z = z;
      tempPoint.color = color;
      tempPoint.reference = reference;
      tempPoint.pointType = pointType;
      return tempPoint;
   }
}

public partial class AfterDraw : IDisposable
{

   /// <summary>
   /// Frees the native matrix behind camInitial and nulls the field, so the instance no longer
   /// holds the freed pointer.
   /// </summary>
   private unsafe void releaseCamera()
   {
      Module1.delete(camInitial, 72UL);
      camInitial = null;
      GC.KeepAlive(this);
   }

   /// <summary>
   /// Static, so unit and angleType are shared by every AfterDraw instance.
   /// </summary>
   public static string unit;
   public static AngleType angleType;
   public uint color;

   public uint weight;
   public uint style;

   public string featureCode;
   public bool isDragging;
   public bool isCursorOnList;
   public bool isReference;
   public bool showRubberBand;

   /// <summary>
   /// initDigitizingMode sets all four together; isSingleShot reads isChain and isPlanarType reads
   /// isPlanar.
   /// </summary>
   protected bool isChain;
   protected bool isClosed;
   protected bool isPlanar;
   protected bool isFilled;
   public AfterDraw refElement;
   public bool isCameraLocked;
   public bool isCsZoomScaleSet;

   public float nominalScaleCS;

   /// <summary>
   /// Chooses the adjustment in adjustCameraLockMapCS: 0 is parallel, 1 is horizontal cross
   /// section, and any other value does nothing.
   /// </summary>
   public int lockType;

   public int layerId;

   public ShapeType type;

   /// <summary>
   /// Set by the hit tests: the squared 2D distance to the nearest point and to the nearest segment
   /// line, where 1e9 means nothing was found.
   /// </summary>
   public float cursorPointScore;
   public float lineScore;

   /// <summary>
   /// cursorPointIndex is the nearest point from the last hit test, and startDrag and removePoint
   /// act on it; the hit tests skip draggedPointIndex while isDragging is true.
   /// </summary>
   public int cursorPointIndex;
   public int draggedPointIndex;
   public int lineStartIndex;

   /// <summary>
   /// Step between tested indices in both hit tests; it must be at least 1, because 0 would never
   /// advance the loop.
   /// </summary>
   public int thinnerConstant;

   public int stringId;
   public int partCnt;
   public readonly Point3Dm center = new Point3Dm();
   public double dimension_m;
   public double measurement;

   /// <summary>
   /// isInsideBoundingBox compares the x and y extents; it does not consult the z bounds.
   /// </summary>
   public double xMin;
   public double yMin;
   public double zMin;
   public double xMax;
   public double yMax;
   public double zMax;

   public double xCenter;
   public double yCenter;
   public double zCenter;

   /// <summary>
   /// Counts filled slots while points go through addDigitizedPointBuffer. During that time
   /// digiPoints.Length is the capacity, and slots past this count stay null until closeShapeBuffer
   /// trims them.
   /// </summary>
   public int validArrayLength;
   public int view2iSize;
   public int view2jSize;

   public Point3Dm[] digiPoints;
   /// <summary>
   /// Snapshots of digiPoints, oldest first, each an array of clones. undoIndex marks where the
   /// next undo or redo moves from, and the three flags below record whether a store, an undo or a
   /// redo came last.
   /// </summary>
   public Point3Dm[][] undoPoints;
   public int undoIndex;
   /// <summary>
   /// undoStore clears this and undoStart sets it again.
   /// </summary>
   public bool undoComplete;

   public bool undoLastOpUndo;
   public bool undoLastOpRedo;
   public bool undoLastOpStore;

   public unsafe glm.detail.tmat3x3* camInitial;
   public Point3Dm s1;
   public Point3Dm s2;


   /// <summary>
   /// Builds an independent copy: each point goes in as a clone, and type, layer, color, center,
   /// flags, style and cursor state are taken from src. reverseOrderShape and reorderClosedShape
   /// read from such a copy while they rewrite digiPoints.
   /// </summary>
   public AfterDraw(AfterDraw src)
   {
      init(src.digiPoints.Length, src.featureCode);
      var copy = src.digiPoints;
      for (int i = 0; i < copy.Length; i++)
         addDigitizedPointBuffer(copy[i].clone());

      type = src.type;
      layerId = src.layerId;
      color = src.color;
      center.x = src.center.x;
      center.y = src.center.y;
      center.z = src.center.z;
      isClosed = src.isClosed;
      isChain = src.isChain;
      isPlanar = src.isPlanar;
      isFilled = src.isFilled;
      isCursorOnList = src.isCursorOnList;
      showRubberBand = src.showRubberBand;
      weight = src.weight;
      style = src.style;
      cursorPointIndex = src.cursorPointIndex;
      draggedPointIndex = src.draggedPointIndex;
   }

   /// <summary>
   /// Sets isChain and isClosed directly, without going through a DigitizeMode, and uses the
   /// feature code "1".
   /// </summary>
   public AfterDraw(bool isClosed, int bufferSize)
   {
      init(bufferSize, "1");
      isChain = true;
      this.isClosed = isClosed;
   }

   /// <summary>
   /// Takes the type from the caller instead of deriving it, so type and the mode flags can
   /// disagree; setShapeType derives the flags from a type.
   /// </summary>
   public AfterDraw(DigitizeMode digitizeMode, string code, ShapeType type, int bufferSize)
   {

      init(bufferSize, code);
      initDigitizingMode(digitizeMode);
      this.type = type;
   }

   public AfterDraw(DigitizeMode digitizeMode, string code)
   {

      init(0, code);

      // Same mode-to-type mapping as getShapeTypeFromMode: Point and any unlisted mode give
      // Undefined.
      switch (digitizeMode)
      {

         case DigitizeMode.Open:
            type = ShapeType.Line_string;
            break;

         case DigitizeMode.Closed:
            type = ShapeType.Polygon;
            break;

         case DigitizeMode.Donut:
            type = ShapeType.Donut;
            break;

         case DigitizeMode.Bsurface:
            type = ShapeType.Linear_feature;
            break;

         default:
            type = ShapeType.Undefined;
            break;
      }

      initDigitizingMode(digitizeMode);
   }

   /// <summary>
   /// Same as the constructor above, with the feature code "1".
   /// </summary>
   public AfterDraw(DigitizeMode digitizeMode)
   {
      init(0, "1");


      switch (digitizeMode)
      {

         case DigitizeMode.Open:
            type = ShapeType.Line_string;
            break;

         case DigitizeMode.Closed:
            type = ShapeType.Polygon;
            break;

         case DigitizeMode.Donut:
            type = ShapeType.Donut;
            break;

         case DigitizeMode.Bsurface:
            type = ShapeType.Linear_feature;
            break;

         default:
            type = ShapeType.Undefined;
            break;
      }

      initDigitizingMode(digitizeMode);
   }

   public AfterDraw()
   {
      init(0, "1");
   }

   /// <summary>
   /// Each case sets all four flags, so a later call fully replaces the earlier mode. The modes
   /// build on each other: Open chains, Closed also closes, Donut is also planar, and Bsurface also
   /// fills.
   /// </summary>
   public void initDigitizingMode(DigitizeMode digitizeMode)
   {
      switch (digitizeMode)
      {
         case DigitizeMode.Point:
            isChain = false;
            isClosed = false;
            isPlanar = false;
            isFilled = false;
            break;

         case DigitizeMode.Open:
            isChain = true;
            isClosed = false;
            isPlanar = false;
            isFilled = false;
            break;

         case DigitizeMode.Closed:
            isChain = true;
            isClosed = true;
            isPlanar = false;
            isFilled = false;
            break;

         case DigitizeMode.Donut:
            isChain = true;
            isClosed = true;
            isPlanar = true;
            isFilled = false;
            break;

         case DigitizeMode.Bsurface:
            isChain = true;
            isClosed = true;
            isPlanar = true;
            isFilled = true;
            break;

         default:
            isChain = false;
            isClosed = false;
            isPlanar = false;
            isFilled = false;
            break;
      }
   }


   /// <summary>
   /// Stores a snapshot only when there are points; undoComplete ends true either way, overriding
   /// the false that undoStore sets.
   /// </summary>
   public void undoStart()
   {
      if (undoStore() == true)
      {
         undoLastOpUndo = false;
         undoLastOpRedo = false;
         undoLastOpStore = true;
      }
      
      undoComplete = true;
   }


   /// <summary>
   /// Drops every snapshot but leaves the last-operation flags as they were.
   /// </summary>
   public void undoClear()
   {
      undoPoints = null;
      undoIndex = 0;
   }


   [return: MarshalAs(UnmanagedType.U1)]
   public bool undoStore()
   {
      if (digiPoints.Length == 0)
      {
         return false;
      }

      if (undoPoints == null)
      {
         undoPoints = new Point3Dm[0][];
         undoIndex = 0;
      }

      undoClip();


      undoIndex = undoPoints.Length;
      Array.Resize(ref undoPoints, undoIndex + 1);
      undoPoints[undoIndex] = new Point3Dm[digiPoints.Length];

      for (int i = 0; i < digiPoints.Length; i++)
      {
         undoPoints[undoIndex][i] = digiPoints[i].clone();
      }

      undoComplete = false;
      undoLastOpUndo = false;
      undoLastOpRedo = false;
      undoLastOpStore = true;

      return true;
   }
   
   [return: MarshalAs(UnmanagedType.U1)]
   public bool undoPoint()
   {
      if ((undoLastOpRedo == true) || (undoLastOpStore == true))
      {
         if (digiPoints.Length > 0)
         {
            undoIndex--;
         }
      }

      int i;

      int nLengthUndoArray = undoIndex;

      // if there are no prior undo points, then this is the initial shape point
      if (nLengthUndoArray < 0)
      {
         // More than one point and no earlier snapshot: it refuses without touching the flags.
         if (digiPoints.Length > 1)
            return false;
      }

      undoLastOpUndo = true;
      undoLastOpRedo = false;
      undoLastOpStore = false;

      //  Clear the current array and set up the size of the array
      int l;
      Point3Dm[][] localUndoPoints = undoPoints;
      if (localUndoPoints == null)
      {
         return false;
      }


      int nLengthUndoPoints = localUndoPoints.Length;

      l = nLengthUndoPoints;

      if (l == 0)
      {
         return false;
      }

      // Past the oldest snapshot the shape is emptied, and false is returned even though the
      // points changed; redoPoint recognizes this state by the zero point count.
      if (nLengthUndoArray < 0)
      {

         if (digiPoints.Length > 0)
         {
            clear();
         }

         return false;

      } else if (nLengthUndoArray > l) 
      {
         return false;
      }
      
      // Restores from clones, so the stored snapshot stays intact for a later redo.
      Point3Dm[] tmp = localUndoPoints[nLengthUndoArray];
      if (tmp == null)
      {
         return false;
      }

      Point3Dm[] digiPoints1 = new Point3Dm[tmp.Length];

      digiPoints = digiPoints1;

      for (i = 0; i < digiPoints1.Length; i++)
      {
         digiPoints[i] = undoPoints[undoIndex][i].clone();
      }
      // Leaves undoIndex one below the restored snapshot; redoPoint and undoClip both expect this
      // offset after an undo.
      undoIndex--;

      return true;
      
   }
   
   [return: MarshalAs(UnmanagedType.U1)]
   public bool redoPoint()
   {
      // A store came last, so no snapshot lies ahead of the current state.
      if (undoLastOpStore == true)
      {
         return false;
      }

      // Undo left the index one below the shown snapshot, so step up to it first; the check below
      // then moves to the next one. An undo that emptied the shape shows no snapshot, so it stays.
      if (undoLastOpUndo == true)
      {
         if (undoIndex >= 0 || digiPoints.Length > 0)
         {
            undoIndex++;
         }
      }

      undoLastOpUndo = false;
      undoLastOpRedo = true;
      undoLastOpStore = false;

      Point3Dm[][] localUndoPoints = undoPoints;
      if (localUndoPoints == null)
      {
         return false;
      }


      int nLengthUndoPoints = localUndoPoints.Length;

      // Moves only if a snapshot exists after undoIndex. Example: with [A,B], an undo shows A with
      // undoIndex -1; the step above makes it 0, and this check moves it to 1 and restores B.
      if ((nLengthUndoPoints != 0) && ((undoIndex + 1) <= (nLengthUndoPoints - 1)))
      {
         undoIndex++;

         Point3Dm[] tmp = localUndoPoints[undoIndex];
         if (tmp == null)
         {
            return false;
         }
         Point3Dm[] digiPoints1 = new Point3Dm[tmp.Length];
         digiPoints = digiPoints1;

         for (int i = 0; i < digiPoints1.Length; i++)
         {
             digiPoints[i] = undoPoints[undoIndex][i].clone();
         }

         GC.KeepAlive(this);

         return true;
      }

      return false;
   }


   [return: MarshalAs(UnmanagedType.U1)]
   public bool undoClip()
   {
      if (undoLastOpStore == true)
      {
         return true;
      }

      if ((undoLastOpUndo==false) && (undoLastOpRedo == true))
      {
          undoIndex--;
      }
      
      int undoIndexFinal = undoIndex;

      // An index of -1, left by undoing to the oldest snapshot or past it, leaves the array whole.
      if (undoIndexFinal < 0)
      {
         return true;
      }


      int nTotalLength = undoPoints.Length;

      // if we deleted a few undo points, decrease the length of the array so
      //  the undo enought to fill points with the additional points below.
      if (nTotalLength > 0 && (undoIndexFinal <= (nTotalLength - 1)))
      {
         Array.Resize(ref undoPoints, undoIndexFinal + 1);
      } else if ((nTotalLength == 0) && (undoIndexFinal > 0))
      {
         undoPoints = new Point3Dm[0][];
         undoIndex = 0;
      }
      return true;
   }

   /// <summary>
   /// Returns the type of the last point, or LINEAR_TYPE for an empty shape, which is the same type
   /// a new point starts with.
   /// </summary>
   public LinearOffsetPointType getPreviousPointType()
   {
      var localDigiPoints = digiPoints;

      int pointCount = localDigiPoints.Length;
      if (pointCount != 0)
      {
         return localDigiPoints[pointCount - 1].pointType;
      }

      return LinearOffsetPointType.LINEAR_TYPE;
   }

   [return: MarshalAs(UnmanagedType.U1)]
   public unsafe bool getCurrentRefIndex(int* refIndex_out)
   {
      int refIndex;

      Point3Dm[] localDigiPoints = digiPoints;

      if (localDigiPoints.Length != 0)
      {
         Point3Dm lastPoint = localDigiPoints[localDigiPoints.Length - 1];

         refIndex = lastPoint.reference;
         switch (lastPoint.pointType)
         {
            case LinearOffsetPointType.XL_TYPE:
            case LinearOffsetPointType.XR_TYPE:
               break;
            default:
               refIndex++;
               break;
         }


         if (refIndex >= refElement.digiPoints.Length)
         {
            return false;
         }

         *refIndex_out = refIndex;
      }
      else
      {
         *refIndex_out = 0;
      }
      return true;
   }
   /// <summary>
   /// Appends the point using the shape's own color.
   /// </summary>
   public unsafe void addFeaturePoint(Point3Dd* point)
   {
      addDigitizedPoint(point, color);
   }


   /// <summary>
   /// Appends the point, shifts the points from index onward up by one, and writes the new point
   /// into the freed slot; index must lie between 0 and the old count. Example: [A,B,C] with index
   /// 1 becomes [A,B,C,P], the shifts give [A,B,B,C], and the final write gives [A,P,B,C].
   /// </summary>
   public unsafe void insertFeaturePoint(Point3Dd* point, int index)
   {
      addDigitizedPoint(point, color);

      Point3Dm[] localDigiPoints = digiPoints;

      int pointCount = localDigiPoints.Length;

      Point3Dm tempStorage = localDigiPoints[pointCount - 1];

      int i = pointCount - 2;

      if (i >= index)
      {
         do
         {
            digiPoints[i + 1] = digiPoints[i];

            i--;
         }
         while (i >= index);

      }

      digiPoints[index] = tempStorage;
   }


   /// <summary>
   /// Grows the array by exactly one, so Length stays equal to the point count on this path.
   /// </summary>
   public unsafe void addDigitizedPoint(Point3Dd* point, uint color)
   {
      int i = digiPoints.Length;
      Array.Resize(ref digiPoints, i + 1);

      digiPoints[i] = new Point3Dm(point, color);
      rangePoint(point);
   }

   /// <summary>
   /// Doubles the capacity to (Length+1)*2 when the next slot is missing. Example from empty: the
   /// first call resizes to 2, the second fits, and the third resizes to 6. Don't mix it with
   /// addDigitizedPoint before closeShapeBuffer, because that method appends at Length, past the
   /// empty slots.
   /// </summary>
   public unsafe void addDigitizedPointBuffer(Point3Dd* point, uint color)
   {

      int i = digiPoints.Length;
      // allocate more space if isnt enough
      if (i < (validArrayLength + 1))
      {
         Array.Resize(ref digiPoints, (i + 1) * 2);
      }

      int v = validArrayLength;
      digiPoints[v] = new Point3Dm(point, color);
      validArrayLength++;
      rangePoint(point);
   }

   /// <summary>
   /// Overwrites each point's color with the shape color, including points that were added with
   /// another color.
   /// </summary>
   public void applyColor()
   {
      var localDigiPoints = digiPoints;
      for (int i = 0; i < localDigiPoints.Length; ++i)
      {
         localDigiPoints[i].color = color;
      }
   }

   /// <summary>
   /// Trims the capacity back to validArrayLength so that Length equals the buffered point count
   /// again. Call it when a buffered fill ends, before using methods that read every slot.
   /// </summary>
   public void closeShapeBuffer()
   {
      var i = validArrayLength;
      if (digiPoints.Length != i)
         Array.Resize(ref digiPoints, i);
      GC.KeepAlive(this);
   }

   /// <summary>
   /// Depends only on type and not on isClosed, so a shape built with the isClosed constructor can
   /// give a different answer.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   public bool isClosedType()
   {
      switch (type)
      {

         case ShapeType.Polygon:
         case ShapeType.Donut:
         case ShapeType.Hole:
         case ShapeType.Flat_area:
         case ShapeType.Schematic_up:
         case ShapeType.Linear_feature:
            return true;
         default:
            return false;
      }
   }


   /// <summary>
   /// Only counts parts; no point or marker is added to the array.
   /// </summary>
   public void insertBreak()
   {
      partCnt++;
   }


   [return: MarshalAs(UnmanagedType.U1)]
   public bool checkCursorOnListProjection(int x, int y)
   {

      float score;

      float bestScore = 1000000000.0f;

      cursorPointIndex = 0;
      cursorPointScore = 1000000000.0f;
      lineStartIndex = 0;
      lineScore = 1000000000.0f;

      isCursorOnList = false;

      int i = 0;
      Point3Dm[] localDigiPoints = digiPoints;
      int pointCount = localDigiPoints.Length;

      if (0 < pointCount)
      {
         bool isDrag = isDragging;

         do
         {
            if (!isDrag || (i != draggedPointIndex))
            {
               Point3Dm point = localDigiPoints[i];
               float dx = (float)point.xl - (float)x;
               float dy = (float)point.ylr - (float)y;

               score = (float)(((double)dx) * ((double)dx) + ((double)dy) * ((double)dy));
               if (score < bestScore)
               {
                  bestScore = score;
                  cursorPointIndex = i;
               }
            }

            i += thinnerConstant;
         }
         while (i < pointCount);
      }


      cursorPointScore = bestScore;
      isCursorOnList = false;
      return true;
   }

   [return: MarshalAs(UnmanagedType.U1)]
   public bool checkCursorOnListLineProjection(int x, int y)
   {
      int i, cursorPointIndex_temp, lineStartIndex_temp;
      float x1, y1, x2, y2;
      int pointCount;
      bool footOutside;
      float normalX, normalY, dirX, dirY, invLengthSquared, projXX, projXY, projYY;
      float bestPointScore = 1000000000f;
      float pointDx, pointDy, pointScore, lineValue, lineDistance;
      float bestLineScore = 1000000000f;
      float cursorDx, cursorDy, footX, footY;
      double dy, scaledDirX;
      Point3Dm firstPoint, point, nextPoint;


      cursorPointIndex_temp = 0;
      lineStartIndex_temp = 0;
      Point3Dm[] localDigiPoints = digiPoints;
      pointCount = localDigiPoints.Length;
      cursorPointIndex = 0;
      cursorPointScore = 1000000000f;
      lineStartIndex = 0;
      lineScore = 1000000000f;
      isCursorOnList = false;

      // An empty shape keeps the reset results and returns false.
      if (pointCount < 1)
      {
         return false;
      }

      i = 0;
      if (0 < pointCount)
      {
         bool isDrag = isDragging;

         do
         { 

            if (!isDrag || (i != draggedPointIndex))
            {
               point = localDigiPoints[i];
          
               x1 = point.xl;
               y1 = point.ylr;

               if (i == (pointCount - 1))
               {
                  firstPoint = localDigiPoints[0];    
                  
                  x2 = firstPoint.xl;
                  y2 = firstPoint.ylr;
               }
               else
               {
                  nextPoint = localDigiPoints[i + 1];

                  x2 = nextPoint.xl;
                  y2 = nextPoint.ylr;
               }

               // n = (-(y2-y1), x2-x1) is normal to the segment; lineValue is n·(cursor-p1), and
               // its square over |n|² is the squared perpendicular distance to the infinite line.
               // Example: p1 (0,0), p2 (10,0), cursor (4,3): n = (0,10), lineValue = 30, distance
               // = 900/100 = 9.
               dy = (double)y2 - (double)y1;
               normalX = (float)(-dy);

               normalY = (float)((double)x2 - (double)x1);

               lineValue = (float)((float)(-((double)normalX * (double)x1 + (double)normalY * (double)y1)) + ((double)x * (double)normalX + (double)y * (double)normalY));
               lineDistance = (float)((float)((double)lineValue * (double)lineValue) / ((double)normalX * (double)normalX + (double)normalY * (double)normalY));

               pointDx = (float)((double)x1 - (double)x);
               pointDy = (float)((double)y1 - (double)y);
               pointScore = (float)((double)pointDx * (double)pointDx + (double)pointDy * (double)pointDy);
               if (pointScore < bestPointScore)
               {
                  bestPointScore = pointScore;
                  cursorPointIndex_temp = i;
               }

               // Skips the wrap-around segment of an open shape. The foot point comes from
               // projecting the cursor with d times d transposed over |d|²; for the example, d =
               // (10,0), the matrix keeps only x, and the foot is (4,0).
               if (isClosed || (i != (pointCount - 1)))
               {
                  dirX = normalY;
                  dirY = (float) dy;
                  invLengthSquared = (float)(1.0 / ((double)dirX * (double)dirX + (double)dirY * (double)dirY));
                  scaledDirX = (double)invLengthSquared * (double)dirX;
                  projXX = (float)((double)dirX * scaledDirX);
                  projXY = (float)((double)dirY * scaledDirX);
                  projYY = (float)((double)invLengthSquared * (double)dirY * (double)dirY);
                  cursorDx = (float)((double)x - (double)x1);
                  cursorDy = (float)((double)y - (double)y1);
                  footX = (float)((double)projXY * (double)cursorDy + (double)projXX * (double)cursorDx + x1);
                  footY = (float)((double)projYY * (double)cursorDy + (double)projXY * (double)cursorDx + y1);

                  // The foot counts only when it lies inside the segment's bounding box; (4,0)
                  // lies between x 0 and 10, so the line score becomes 9. A zero-length segment
                  // produces NaN, which fails every comparison, so it is never chosen.
                  footOutside = false;
                  if (footX < x1 && footX < x2)
                  {
                     footOutside = true;
                  }

                  if (footX > x1 && footX > x2)
                  {
                     footOutside = true;
                  }
               
                  if (footY < y1 && footY < y2)
                  {
                     footOutside = true;
                  }

                  if (footY > y1 && footY > y2)
                  {
                     footOutside = true;
                  }

                  if (!footOutside)
                  {
                     if (lineDistance < bestLineScore)
                     {
                        bestLineScore = lineDistance;
                        lineStartIndex_temp = i;
                     }
                  }
               }
            }

            i += thinnerConstant;
         }
         while (i < pointCount);
      }

      cursorPointIndex = cursorPointIndex_temp;
      cursorPointScore = bestPointScore;
      lineStartIndex = lineStartIndex_temp;
      lineScore = bestLineScore;
      isCursorOnList = false;

      return true;
   }

   /// <summary>
   /// Empties only the points; undo history, validArrayLength and the extents stay, so a redo still
   /// works after undoPoint empties the shape.
   /// </summary>
   public void clear()
   {
      digiPoints = new Point3Dm[0];
      isCursorOnList = false;
   }


   /// <summary>
   /// Starts a drag on the point found by the last hit test, but only if that index is still in
   /// range.
   /// </summary>
   public void startDrag()
   {
      if (cursorPointIndex < digiPoints.Length)
      {
         isDragging = true;
         draggedPointIndex = cursorPointIndex;
      }
   }


   /// <summary>
   /// Moves only the dragged point's coordinates; an out-of-range index leaves the shape unchanged.
   /// </summary>
   public unsafe void drag(Point3Dd* point)
   {
      if (draggedPointIndex < digiPoints.Length)
      {
         digiPoints[draggedPointIndex].setPoint3Dd(point);
      }

      GC.KeepAlive(this);
   }

   /// <summary>
   /// Ends the drag, so the hit tests stop skipping any point.
   /// </summary>
   public void drop()
   {
      isDragging = false;
      draggedPointIndex = 0;
   }

   /// <summary>
   /// Removes the point at cursorPointIndex by shifting later points down and dropping the last
   /// slot; it needs at least one point. Example: [A,B,C] with index 1 becomes [A,C].
   /// </summary>
   public void removePoint()
   {
      int i = cursorPointIndex;
      while (i < digiPoints.Length - 1)
      {
         digiPoints[i] = digiPoints[i + 1];
         i++;
      }

      Array.Resize(ref digiPoints, digiPoints.Length - 1);

      isCursorOnList = false;
   }

   /// <summary>
   /// Reads from a copy made first, because reading digiPoints itself would see slots already
   /// overwritten in the second half. Example: [A,B,C] becomes [C,B,A].
   /// </summary>
   public void reverseOrderShape()
   {
      // reverse the order of the whole shape
      int i, halfLength;
      AfterDraw drawTemp = new AfterDraw(this);
      halfLength = digiPoints.Length;

      for (i = 0; i < halfLength; ++i)
      {
         digiPoints[i] = drawTemp.digiPoints[halfLength - i - 1];
      }
   }

   /// <summary>
   /// Rotates the points so that startIndex comes first, reading from a copy as reverseOrderShape
   /// does. Example: [A,B,C,D,E] with startIndex 2: the first loop writes C, D, E into slots 0-2
   /// and the second writes A, B into slots 3-4. startIndex must not exceed the count;
   /// cursorPointIndex resets to 0 because indices moved.
   /// </summary>
   public void reorderClosedShape(int startIndex)
   {
      int i, j;
      Point3Dm[] localDigiPointsTemp;
      AfterDraw drawTemp = new AfterDraw(this);

      j = startIndex;
      localDigiPointsTemp = drawTemp.digiPoints;
      if (startIndex < localDigiPointsTemp.Length)
      {

         do
         {
            digiPoints[j - startIndex] = localDigiPointsTemp[j];
            j++;
            localDigiPointsTemp = drawTemp.digiPoints;
         }
         while (j < localDigiPointsTemp.Length);
      }

      for (i = 0; i < startIndex; ++i)
      {
         Point3Dm[] localDigiPoints = digiPoints;
         localDigiPoints[localDigiPoints.Length - startIndex + i] = drawTemp.digiPoints[i];
      }

      cursorPointIndex = 0;
   }

   /// <summary>
   /// Returns 0 below 12 points. Otherwise it takes points 0-11 as four triples (i = 2, 5, 8, 11),
   /// adds the absolute pairwise differences of each triple on every axis, caps the total at 4, and
   /// returns (4 - total)/4. Identical points give 1, a total of 1 gives 0.75, and 4 or more gives
   /// 0; points after index 11 are ignored.
   /// </summary>
   public float getShapeTriangleSize()
   {
      int i;
      float errRel;
      double totErrMagnitudeSqrd;
      double localx1;
      double localy1;
      double localz1;
      double localx;
      double localy;
      double localz;
      double totErrX;
      double totErrY;
      double totErrZ;
      Point3Dm locDigiPoint1;
      Point3Dm locDigiPoint;
      Point3Dm locDigiPoint2;

      Point3Dm[] locDigiPoints = digiPoints;

      if (locDigiPoints.Length < 12)
      {
         return 0;
      }

      totErrX = 0;
      totErrY = 0;
      totErrZ = 0;
     
      for (i = 2; i < 14; i += 3)
      {

         locDigiPoint2 = locDigiPoints[i - 2];
         locDigiPoint1 = locDigiPoints[i - 1];
         locDigiPoint = locDigiPoints[i];

         localx1 = locDigiPoint1.x;
         localx = locDigiPoint.x;

         double localx2 = locDigiPoint2.x;
         totErrX = (Math.Abs(localx2 - localx1) + Math.Abs(localx1 - localx) + Math.Abs(localx - localx2)) + totErrX;

         localy1 = locDigiPoint1.y;
         localy = locDigiPoint.y;

         double localy2 = locDigiPoint2.y;
         totErrY = (Math.Abs(localy2 - localy1) + Math.Abs(localy1 - localy) + Math.Abs(localy - localy2)) + totErrY;

         localz1 = locDigiPoint1.z;
         localz = locDigiPoint.z;

         double localz2 = locDigiPoint2.z;
         totErrZ = (Math.Abs(localz2 - localz1) + Math.Abs(localz1 - localz) + Math.Abs(localz - localz2)) + totErrZ;

      }
      totErrMagnitudeSqrd = totErrX + totErrY + totErrZ;

      if (totErrMagnitudeSqrd > 4)
      {
         totErrMagnitudeSqrd = 4;
      }

      errRel = (float) ((4 - totErrMagnitudeSqrd) * .25);

      return errRel;
   }

   [return: MarshalAs(UnmanagedType.U1)]
   public bool isPlanarType()
   {
      if (isPlanar)
      {
         return digiPoints.Length > 0;
      }

      return false;
   }

   [return: MarshalAs(UnmanagedType.U1)]
   public bool isSingleShot()
   {
      return (isChain == false);
   }

   [return: MarshalAs(UnmanagedType.U1)]
   public bool isInsideBoundingBox(AfterDraw bb)
   {
      if (bb == null)
      {
         return true;
      }

      if (bb.digiPoints.Length <= 1)
      {
         return true;
      }

      if ((xMax <= bb.xMax) && (xMin >= bb.xMin) && (yMax <= bb.yMax) && (yMin >= bb.yMin))
      {
         return true;
      }

      return false;
   }

   public unsafe void adjustCameraLockMapCS(ProjectionImageData* view1, ProjectionImageData* view2)
   {
      int lt = lockType;
      if (lt != 0)
      {
         if (lt == 1)
         {
            adjustCameraLock_horizontalCrossSection(view1, view2);
         }
      }
      else
      {
         adjustCameraLock_parallelCS(view1, view2);
      }
   }


   [return: MarshalAs(UnmanagedType.U1)]
   public bool setShapeType(ShapeType shapeType)
   {
      DigitizeMode digitizeMode;

      switch (shapeType)
      {
         case ShapeType.Line_string:
         case ShapeType.Mass:
         case ShapeType.Tin:
         case ShapeType.Text:
         case ShapeType.Point:
            digitizeMode = DigitizeMode.Open;
            break;

         case ShapeType.Linear_feature:
         case ShapeType.Flat_area:
         case ShapeType.Schematic_up:
            digitizeMode = DigitizeMode.Bsurface;
            break;

         case ShapeType.Donut:
            digitizeMode = DigitizeMode.Donut;
            break;

         case ShapeType.Polygon:
            digitizeMode = DigitizeMode.Closed;
            break;

         default:
            digitizeMode = DigitizeMode.Point;
            break;
      }


      type = shapeType;
      initDigitizingMode(digitizeMode);
      return true;
   }

   /// <summary>
   /// Reads the mode back from type rather than from the flags, so it can differ from the mode
   /// initDigitizingMode last applied.
   /// </summary>
   public DigitizeMode getMode()
   {
      DigitizeMode outDigitizeMode;
      switch (type)
      {

         case ShapeType.Line_string:
         case ShapeType.Mass:
         case ShapeType.Tin:
         case ShapeType.Text:
         case ShapeType.Point:
            outDigitizeMode = DigitizeMode.Open;
            break;

         case ShapeType.Linear_feature:
         case ShapeType.Flat_area:
         case ShapeType.Schematic_up:
            outDigitizeMode = DigitizeMode.Bsurface;
            break;

         case ShapeType.Donut:
            outDigitizeMode = DigitizeMode.Donut;
            break;

         case ShapeType.Polygon:
            outDigitizeMode = DigitizeMode.Closed;
            break;

         default:
            outDigitizeMode = DigitizeMode.Point;
            break;
      }

      GC.KeepAlive(this);
      return outDigitizeMode;
   }

   /// <summary>
   /// Lockable only for a Schematic_down shape with at least three points.
   /// </summary>
   public LockCameraState getValidCameraLock()
   {

      if ((type == ShapeType.Schematic_down) && (digiPoints.Length >= 3))
      {
         return LockCameraState.LOCKABLE_SCHEMATIC;
      }

      return LockCameraState.NOT_LOCKABLE_SCHEMATIC;
   }

   /// <summary>
   /// Filters into an array sized for the worst case, then trims it to the kept count, keeping the
   /// original order; src must not contain null entries. The two filters below follow the same
   /// pattern, with the test inverted or replaced.
   /// </summary>
   public static unsafe AfterDraw[] removeShapesWithPoint(AfterDraw[] src, Point3Dd* point)
   {
      int i, keptCount;
      AfterDraw[] array;

      int srcLength = src.Length;

      array = new AfterDraw[srcLength];

      keptCount = 0;
      i = 0;
      if (0 < srcLength)
      {
         do
         {
            if (!src[i].hasPoint(point))
            {
               array[keptCount] = src[i];
               keptCount++;
            }
            i++;
         }
         while (i < src.Length);
      }


      Array.Resize(ref array, keptCount);
      return array;
   }



   public static unsafe AfterDraw[] removeShapesNotWithPoint(AfterDraw[] src, Point3Dd* point)
   {
      int i, keptCount;
      AfterDraw[] array;

      int srcLength = src.Length;

      array = new AfterDraw[srcLength];

      keptCount = 0;
      i = 0;
      if (0 < srcLength)
      {
         do
         {
            if (src[i].hasPoint(point))
            {
               array[keptCount] = src[i];
               keptCount++;
            }
            ++i;
         }
         while (i < src.Length);
      }

      Array.Resize(ref array, keptCount);
      return array;
   }

   /// <summary>
   /// Keeps the shapes whose extents lie within boundingShape's; a null bounding shape, or one with
   /// at most one point, keeps all of them.
   /// </summary>
   public static AfterDraw[] removeShapesOutsideShape(AfterDraw[] src, AfterDraw boundingShape)
   {
      int i, keptCount;
      AfterDraw[] array;

      int srcLength = src.Length;

      array = new AfterDraw[srcLength];

      keptCount = 0;
      i = 0;
      if (0 < srcLength)
      {
         do
         {
            if (src[i].isInsideBoundingBox(boundingShape))
            {
               array[keptCount] = src[i];
               keptCount++;
            }
            ++i;
         }
         while (i < src.Length);
      }


      Array.Resize(ref array, keptCount);
      return array;
   }

   /// <summary>
   /// Point mode has no shape type and gives Undefined. The round trip with getModeFromShapeType is
   /// not one to one: Mass gives Open, and Open gives Line_string.
   /// </summary>
   public static ShapeType getShapeTypeFromMode(DigitizeMode digitizeMode)
   {
      switch (digitizeMode)
      {
         case DigitizeMode.Open:
            return ShapeType.Line_string;

         case DigitizeMode.Closed:
            return ShapeType.Polygon;

         case DigitizeMode.Donut:
            return ShapeType.Donut;

         case DigitizeMode.Bsurface:
            return ShapeType.Linear_feature;

         default:
            break;
      }

      return ShapeType.Undefined;
   }

   public static DigitizeMode getModeFromShapeType(ShapeType shapeType)
   {

      switch (shapeType)
      {

         case ShapeType.Line_string:
         case ShapeType.Mass:
         case ShapeType.Tin:
         case ShapeType.Text:
         case ShapeType.Point:
            return DigitizeMode.Open;

         case ShapeType.Linear_feature:
         case ShapeType.Flat_area:
         case ShapeType.Schematic_up:
            return DigitizeMode.Bsurface;

         case ShapeType.Donut:
            return DigitizeMode.Donut;

         case ShapeType.Polygon:
            return DigitizeMode.Closed;

         default:
            return DigitizeMode.Point;
      }
   }

   /// <summary>
   /// Only the disposing path frees the camera matrix; a call with false frees nothing.
   /// </summary>
   protected virtual void Dispose(bool disposing)
   {
      if (disposing)
      {
         releaseCamera();
      }
   }

   public void Dispose()
   {
      Dispose(true);
      GC.SuppressFinalize(this);
   }
}
