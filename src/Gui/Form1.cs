/*
 * Releases the form's resources by calling closeSpaceMouse, disposing the component container, and
 * passing each non-null native pointer to the matching Module1 delete routine.
 */
using System;
using System.Windows.Forms;

namespace Gui {
    public unsafe partial class Form1 : Form {
		private void ReleaseNativeResources() {
			closeSpaceMouse();
            if (this.spareDepthBuf != null) {
                Module1.deleteArray(this.spareDepthBuf);
            }

            if (this.components != null) {
                this.components.Dispose();
            }

            if (this.camDelta12 != null) {
                Module1.delete(this.camDelta12, 24UL);
            }

            if (this.comparisonPoint != null) {
                Module1.delete(this.comparisonPoint, 408UL);
            }

            // Keeps this form reachable until the native cleanup calls above have returned, so it
            // cannot be collected before they finish.
            GC.KeepAlive(this);
        }
    }
}
