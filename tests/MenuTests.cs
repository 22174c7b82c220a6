using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void FirstLaunchShowsModeOneAndItsName()
    {
        Load("Menu");
        Assert.Equal(1, PlayerPrefs.GetInt("Mode"));
        Assert.Equal("模式: 大乱战", Text("GameModeText"));
        Assert.True(Named("Mode1").activeSelf);
        Assert.Null(Named("Mode0"));
    }
}
