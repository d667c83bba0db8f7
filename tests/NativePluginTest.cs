using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class NativePluginTest
{
    // Job 16: ImgRecog calls add(5, 7) in the native Test1 library and draws the sum.
    [Fact]
    public void ImgRecogDrawsTheSumFromTheNativeLibrary()
    {
        new GameObject("ImgRecog").AddComponent<ImgRecog>();
        Player.RunUntil(() => GUI.Labels.Contains("data is 12"), 2);
        Assert.Contains("data is 12", GUI.Labels);
    }
}
