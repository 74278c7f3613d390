/*
 * Runs a set of UI screens that open and close themselves and share static state. `screens` is the
 * list filled by SetupMenuScreens, and the static lookups, Open and Close overloads all search it,
 * so SetupMenuScreens has to run before them. `currentMenu` is the last screen opened with
 * autoOrder. `activeScreen` is the screen currently focused. Opening can record the previous
 * current screen so that Back can return to it. A close with animation fires the Close trigger and
 * waits closeDuration in a coroutine before deactivating the object, and a reopen during that wait
 * cancels the deactivation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class MenuScreen : MonoBehaviour
{
    /// <summary>
    /// When true, the static Open closes every other open screen in `screens` before opening this
    /// one.
    /// </summary>
    public bool closePreviousMenu = true;
    public bool autoOpen = false;
    /// <summary>
    /// When true, Open makes this screen `currentMenu` and can store the old one in previousMenu
    /// for Back.
    /// </summary>
    public bool autoOrder = true;
    public bool resetAlphaOnOpen = true;
    /// <summary>
    /// Seconds of unscaled time that ClosingCoroutine waits after the Close trigger before
    /// deactivating the object.
    /// </summary>
    public float closeDuration = .24f;

    [Header("Contents")]
    public Text title;
    public Text description;
    [Header("Navigation")]
    public Selectable defaultSelectable;
    public MenuScreen previousMenu;
    [Header("Animation")]
    public Animator anim;
    private Coroutine closingCoroutine;
    [Header("Audio")]
    public AudioClip openSound;
    public AudioClip closeSound;
    /// <summary>
    /// Guards against a second Open or Close; ClosingCoroutine also reads it to detect a reopen.
    /// </summary>
    internal bool open;
    internal CanvasGroup canvasGroup;
    public static MenuScreen activeScreen;
    /// <summary>
    /// Close clears `activeScreen` but not this, so `currentMenu` keeps pointing at the last
    /// autoOrder screen opened until TestWhipeCurrentMenu clears it.
    /// </summary>
    public static MenuScreen currentMenu;
    public static List<MenuScreen> screens;

    public virtual void Awake()
    {
        FindComponents();
    }

    public virtual void Start()
    {
        if (autoOpen)
            Open();
    }

    void FindComponents()
    {
        if (!anim)
            anim = GetComponent<Animator>();
        if (!canvasGroup)
            canvasGroup = GetComponent<CanvasGroup>();
    } 

    public virtual void Confirm()
    {

    }

    public virtual void Cancel()
    {

    }

    /// <summary>
    /// The SetCurrent overloads change only `activeScreen`, not `currentMenu` or previousMenu.
    /// </summary>
    public void SetCurrent()
    {
        activeScreen = this;
    }

    public virtual void SetCurrent(string menuName)
    {
        activeScreen = GetByName(menuName);
    }

    public virtual void SetCurrent(MenuScreen targetMenu)
    {
        activeScreen = targetMenu;
    }

    public virtual void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        // An early return keeps a repeated Open from replaying the sound or overwriting
        // previousMenu.
        if (open)
            return;
        
        gameObject.SetActive(true);

        open = true;
        activeScreen = this;

        if (defaultSelectable)
            defaultSelectable.Select();
        if (openSound)
            Audio.PlayClip(openSound);

        // Fills `anim` and `canvasGroup` if they are still unset, so the alpha reset and trigger
        // below can use them.
        FindComponents();
        if (canvasGroup && resetAlphaOnOpen)
            canvasGroup.alpha = 0;

        if (useAnimation && anim)
        {         
            anim.SetTrigger("Open");
        }

        if (autoOrder)
        {
            // Back passes false so the reopened screen keeps its own previousMenu. If Back on B
            // (previous A) reopens A, A does not end up pointing back at B.
            if (setPreviousMenu)
                previousMenu = currentMenu;
            currentMenu = this;
        }
    }

    public virtual void Close(bool useAnimation = true)
    {
        // StartCoroutine cannot run on an inactive object, so an inactive screen is never closed
        // through here.
        if (!open || !gameObject.activeInHierarchy)
            return;

        if (closingCoroutine != null)
            StopCoroutine(closingCoroutine);

        open = false;
        activeScreen = null;

        if (closeSound)
            Audio.PlayClip(closeSound);
        if (useAnimation && anim)
        {
            anim.SetTrigger("Close");

            if (closingCoroutine != null)
                StopCoroutine(closingCoroutine);
            closingCoroutine = StartCoroutine(ClosingCoroutine());
        }
        else
            gameObject.SetActive(false);
    }

    IEnumerator ClosingCoroutine()
    {
        float t = 0;

        // Ends early if Open sets `open` again. With closeDuration .24 at 60 fps this is about 15
        // frames.
        while (t < closeDuration && !open)
        {
            t += Time.unscaledDeltaTime;
            yield return null;
        }

        // Deactivates only if the screen is still closed; a reopen during the wait leaves it
        // active.
        gameObject.SetActive(open);
    }

    public virtual void Back()
    {
        Close();
        if (previousMenu)
            previousMenu.Open(true, false);
    }

    public static void SetupMenuScreens(Transform menuParent)
    {
        // Passing true also collects inactive children; every screen is then deactivated so all
        // start closed.
        screens = menuParent.GetComponentsInChildren<MenuScreen>(true).ToList();

        foreach (var item in screens)
        {
            item.gameObject.SetActive(false);
        }
    }

    public static MenuScreen Open(string targetMenuName, bool useAnimation = true)
    {
        MenuScreen menu = GetByName(targetMenuName);

        if (menu)
            return Open(menu, useAnimation);
        else
            Debug.LogError("Can't find menu screen " + targetMenuName);

        return null;
    }

    public static MenuScreen Open(MenuScreen targetMenu, bool useAnimation = true)
    {
        // Reopening the current screen does nothing and returns null.
        if (currentMenu == targetMenu)
            return null;

        if (targetMenu.closePreviousMenu)
        {
            screens.ForEach(s =>
            {
                if (s != targetMenu && s.open)
                    s.Close();
            });
        }

        // Is null when targetMenu is not in `screens`, so nothing opens, yet targetMenu is still
        // returned.
        MenuScreen target = screens.FirstOrDefault(s => s == targetMenu);
        target?.Open(useAnimation);
        return targetMenu;
    }

    public static void OpenPrevious()
    {
        if (!currentMenu) return;

        currentMenu.Back();
    }

    public static void Close(string targetMenuName, bool whipeCurrentMenu = false, bool useAnimation = true)
    {
        TestWhipeCurrentMenu(whipeCurrentMenu);
        MenuScreen target = screens.FirstOrDefault(s => s.gameObject.name == targetMenuName);
        target?.Close(useAnimation);
    }

    public static void Close(MenuScreen targetMenu, bool whipeCurrentMenu = false, bool useAnimation = true)
    {
        TestWhipeCurrentMenu(whipeCurrentMenu);
        MenuScreen target = screens.FirstOrDefault(s => s == targetMenu);
        target?.Close(useAnimation);
    }

    public static void CloseAll(bool whipeCurrentMenu = false, bool useAnimation = true)
    {
        TestWhipeCurrentMenu(whipeCurrentMenu);
        foreach (var item in screens)
        {
            item.Close(useAnimation);
        }
    }

    public static void TestWhipeCurrentMenu(bool whipeCurrentMenu)
    {
        // Drops `currentMenu` whenever it has a previousMenu, whatever the flag says; the flag
        // clears it unconditionally.
        if (currentMenu)
        {
            if (currentMenu.previousMenu)
                currentMenu = null;
        }

        if (whipeCurrentMenu)
            currentMenu = null;
    }

    public static MenuScreen GetByName(string targetName)
    {
        // Matches on GameObject name; with duplicate names the first screen in list order wins,
        // and null is returned if none match.
        return screens.FirstOrDefault(s => s.gameObject.name == targetName);
    }
       
    public static bool IsOpen(string targetMenuName)
    {
        return GetByName(targetMenuName).open;
    }
}
