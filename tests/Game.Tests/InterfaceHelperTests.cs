// Interface helpers that the scene attaches: the mission bar's FillBar, the skewed mission frame,
// the shop's tiled background and the coin-add effect held over the player.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InterfaceHelperTests : GameTest
{
    static MissionObjectUI Mission => The.gameUI.missionScreen.missions[0];

    [Fact]
    public void AMissionBarsFillBarFillsTheBarsImage()
    {
        TutorialDone();
        Boot();
        Mission.fillBar.GetComponent<Rennotra.UI.FillBar>().SetValue(0.25f);
        Assert.Equal(0.25f, Mission.maximumSlider.fillAmount);
    }

    [Fact]
    public void AMissionFrameIsDrawnAsASkewedQuad()
    {
        TutorialDone();
        Boot();
        // The frame is 100 x 100 about its centre, skewed 10 sideways: the top edge right, the bottom left.
        Vector3[] quad = { new Vector3(-60f, -50f), new Vector3(-40f, 50f), new Vector3(60f, 50f), new Vector3(40f, -50f) };
        Assert.Equal(quad, Mission.frame.canvasRenderer.GetMesh().vertices);
    }

    [Fact]
    public void TheShopsPatternKeepsSquareTilesOnTheScreen()
    {
        TutorialDone();
        Boot();
        Press("MissionScreen.CloseButton");
        Press("MainMenu.OpenShopButton");
        // Ten tiles up a 1080 x 1920 screen make 10 * 1080 / 1920 = 5.6, so six across.
        Assert.Equal(6f, The.gameUI.shopMenu.GetComponentInChildren<RawImage>().uvRect.width);
    }

    [Fact]
    public void TheCoinAddEffectShowsOverThePlayer()
    {
        StartRace();
        InGameScreen screen = The.gameUI.inGameScreen;
        Race(2);
        Object.Instantiate(The.resources.prefabs.coin).transform.position = The.player.transform.position;
        for (int f = 0; f < 60 * 5 && !screen.currentCoinAddEffect; f++) Race(1f / 60f);
        Race(0.5f);
        // The player's place on the 1080 x 1920 canvas, from the centre (the effect lags it by a physics step).
        Vector3 player = Camera.main.WorldToViewportPoint(The.player.transform.position);
        var onCanvas = new Vector2((player.x - 0.5f) * Screen.width, (player.y - 0.5f) * Screen.height);
        Assert.InRange(Vector2.Distance(((RectTransform)screen.currentCoinAddEffect.transform).anchoredPosition, onCanvas), 0f, 40f);
    }
}
