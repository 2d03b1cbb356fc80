using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void SetFramerateAppliesItsRateOnTheFirstUpdate()
    {
        Host.Fresh();
        var go = new GameObject("Framerate");
        var setter = go.AddComponent<SetFramerate>();
        setter.framerate = 30;
        Assert.NotEqual(30, Application.targetFrameRate);
        Engine.Frame();
        Assert.Equal(30, Application.targetFrameRate);
    }
}
