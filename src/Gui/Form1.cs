using System;
using System.Windows.Forms;

namespace Gui {
    public unsafe partial class Form1 : Form {
		/// <summary>
		/// Teardown runs in a fixed order: the 3D mouse connection closes first, then native
		/// buffers, components and native objects are freed; each pointer is null-checked so absent
		/// allocations are skipped.
		/// </summary>
		private void ReleaseNativeResources() {
			closeSpaceMouse();
            Point3Dd* delta;
            SnapMouse* snapPoint;
            float* depthBuf;
            System.ComponentModel.IContainer container;
            depthBuf = this.spareDepthBuf;
            if (depthBuf != null) {
                Module1.deleteArray((void*)depthBuf);
            }

            container = this.components;
            if (container != null) {
                container.Dispose();
            }

            delta = this.camDelta12;
            if (delta != null) {
                Module1.delete((void*)delta, 24UL);
            }

            snapPoint = this.comparisonPoint;
            if (snapPoint != null) {
                Module1.delete((void*)snapPoint, 408UL);
            }

            // Keeps this form reachable until the native frees above finish.
            GC.KeepAlive(this);
        }
    }
}
