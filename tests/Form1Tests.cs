using Gui;
using Xunit;

public class Form1Tests {
    [Fact]
    public void FormOpensTheSpaceMouseAndDisposingClosesIt() {
        var form = new Form1();
        Assert.True(form.spaceMouse.isOpen);
        form.Dispose();
        Assert.False(form.spaceMouse.isOpen);
    }
}
