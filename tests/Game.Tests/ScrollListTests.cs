// The store's daily strip: its pages laid out by InfiniScrollRect, looping as it is dragged, and
// scrolled to a page.
using UnityEngine;
using Xunit;

public class ScrollListTests : GameTest
{
    static InfiniScrollRect list;

    /// <summary>Boots a save whose tutorial is done and opens the store.</summary>
    static void Store()
    {
        BootToMainMenu();
        Press("MainMenu.OpenStoreButton");
        Seconds(1);
        list = The.gameUI.storeMenu.dailyScrollRect.content.GetComponent<InfiniScrollRect>();
    }

    static float X(string page) => ((RectTransform)list.transform.Find(page)).anchoredPosition.x;

    [Fact]
    public void TheStorePagesLieOneSpacingApartWithTheFirstInTheCentre()
    {
        Store();
        Assert.Equal(2, list.listElements.Count);
        Assert.Equal((0f, list.spacing), (X("Page1"), X("Page2")));
    }

    [Fact]
    public void DraggingPastTheEndWrapsTheBackPageToTheFrontAndBack()
    {
        Store();
        Input.SetMouseButton(true);
        list.OnPointerDown(null);
        Input.SetMousePosition(new Vector3(30f, 0f, 0f));
        Seconds(0.1f);
        Assert.Equal((30f, 30f - list.spacing), (X("Page1"), X("Page2")));

        Input.SetMousePosition(new Vector3(-30f, 0f, 0f));
        Seconds(0.1f);
        Assert.Equal((-30f, list.spacing - 30f), (X("Page1"), X("Page2")));
    }

    [Fact]
    public void ScrollToElementBringsThatPageToTheCentre()
    {
        Store();
        list.ScrollToElement(1, 0.5f);
        Seconds(0.3f);
        Assert.True(list.scrollingAnimation);
        Seconds(1f);
        Assert.False(list.scrollingAnimation);
        Assert.Equal(0f, X("Page2"), 3);
        Assert.Equal(-list.spacing, X("Page1"), 3);
    }

    [Fact]
    public void ReleasingThePointerOnAnyFrameLetsGoOfTheList()
    {
        Store();
        // At 60 frames a second and a 0.02 s physics step, one frame in six runs no physics step;
        // five frames a try release on each frame of the six in turn, and two frames run a step.
        for (int i = 0; i < 6; i++)
        {
            Input.SetMouseButton(true);
            list.OnPointerDown(null);
            Program.Frames(3);
            Input.SetMouseButton(false);
            Program.Frames(2);
            Assert.False(list.grabbed, "held after try " + i);
        }
    }
}
