using System.Runtime.InteropServices;

namespace Gui {
    public unsafe partial class Form1 {
        private System.ComponentModel.IContainer components = null;
        private float* spareDepthBuf;
        private Point3Dd* camDelta12;
        private SnapMouse* comparisonPoint;
        internal readonly SpaceMouseConnection spaceMouse = new SpaceMouseConnection();

        public Form1() {
            InitializeComponent();
            this.camDelta12 = (Point3Dd*)Marshal.AllocHGlobal(sizeof(Point3Dd));
            *this.camDelta12 = default(Point3Dd);
            this.comparisonPoint = (SnapMouse*)Marshal.AllocHGlobal(sizeof(SnapMouse));
            *this.comparisonPoint = default(SnapMouse);
            this.spaceMouse.open();
        }

        private void closeSpaceMouse() {
            this.spaceMouse.close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                ReleaseNativeResources();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "Form1";
        }
    }
}
