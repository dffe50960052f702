// Stand-in for the 3D mouse connection: the device and its driver are not here. It only keeps
// whether the connection is open.
public class SpaceMouseConnection {
    public bool isOpen;

    public void open() {
        isOpen = true;
    }

    public void close() {
        isOpen = false;
    }
}
