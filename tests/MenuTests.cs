using UnityEngine;
using Xunit;

public class MenuTests {
    [Fact]
    public void BootOpensTheMainMenuWithTheSingletonsAndTheEnergy() {
        Play.Start();
        Assert.True(Play.Open<PageMainHandlers>());
        Assert.NotNull(Object.FindObjectOfType<StoreFront>());
        Assert.NotNull(Object.FindObjectOfType<AchievementsManager>());
        Assert.Equal(StoreFront.Instance.EnergyAmount.ToString(), Play.Text("TextEnergy"));
    }
}
