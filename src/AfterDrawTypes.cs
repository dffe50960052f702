using System;
using System.Runtime.InteropServices;

public enum ShapeType
{
   Undefined,
   Line_string,
   Polygon,
   Donut,
   Hole,
   Linear_feature,
   Mass,
   Tin,
   Text,
   Point,
   Flat_area,
   Schematic_up,
   Schematic_down
}

public enum DigitizeMode
{
   Point,
   Open,
   Closed,
   Donut,
   Bsurface
}

public enum LinearOffsetPointType
{
   LINEAR_TYPE,
   XL_TYPE,
   XR_TYPE
}

public enum LockCameraState
{
   LOCKABLE_SCHEMATIC,
   NOT_LOCKABLE_SCHEMATIC
}

public enum AngleType
{
}

/// <summary>
/// The native point, 24 bytes.
/// </summary>
public struct Point3Dd
{
   public double x;
   public double y;
   public double z;
}

/// <summary>
/// The native data of one stereo view; the camera lock only needs its rotation.
/// </summary>
public struct ProjectionImageData
{
   public glm.detail.tmat3x3 camRotation;
}

public partial class AfterDraw
{
   private void init(int bufferSize, string code)
   {
      digiPoints = new Point3Dm[bufferSize];
      featureCode = code;
      thinnerConstant = 1;
      xMin = yMin = zMin = double.MaxValue;
      xMax = yMax = zMax = double.MinValue;
   }

   public unsafe void rangePoint(Point3Dd* point)
   {
      xMin = Math.Min(xMin, point->x);
      yMin = Math.Min(yMin, point->y);
      zMin = Math.Min(zMin, point->z);
      xMax = Math.Max(xMax, point->x);
      yMax = Math.Max(yMax, point->y);
      zMax = Math.Max(zMax, point->z);
   }

   /// <summary>
   /// Stores the given point object itself, so its reference and pointType are kept.
   /// </summary>
   public unsafe void addDigitizedPointBuffer(Point3Dm point)
   {
      Point3Dd p = new Point3Dd { x = point.x, y = point.y, z = point.z };
      addDigitizedPointBuffer(&p, point.color);
      digiPoints[validArrayLength - 1] = point;
   }

   [return: MarshalAs(UnmanagedType.U1)]
   public unsafe bool hasPoint(Point3Dd* point)
   {
      foreach (Point3Dm p in digiPoints)
      {
         if (p.x == point->x && p.y == point->y && p.z == point->z)
         {
            return true;
         }
      }
      return false;
   }

   /// <summary>
   /// Both views look level across the section line from s1 to s2.
   /// </summary>
   public unsafe void adjustCameraLock_parallelCS(ProjectionImageData* view1, ProjectionImageData* view2)
   {
      double heading = Math.Atan2(s2.y - s1.y, s2.x - s1.x) * 180.0 / Math.PI;
      DualBufferCamera.createRotMatrix(&view1->camRotation, 90, 0, heading);
      DualBufferCamera.createRotMatrix(&view2->camRotation, 90, 0, heading);
      isCameraLocked = true;
   }

   /// <summary>
   /// Both views look straight down, x along the section line from s1 to s2.
   /// </summary>
   public unsafe void adjustCameraLock_horizontalCrossSection(ProjectionImageData* view1, ProjectionImageData* view2)
   {
      double heading = Math.Atan2(s2.y - s1.y, s2.x - s1.x) * 180.0 / Math.PI;
      DualBufferCamera.createRotMatrix(&view1->camRotation, 0, 0, heading);
      DualBufferCamera.createRotMatrix(&view2->camRotation, 0, 0, heading);
      isCameraLocked = true;
   }
}
