/*
 * Shows a ship skin's 3D model on a UI card and colors the card by whether the skin is bought,
 * affordable, has powers or belongs to a boss. Setup stores the skin and boss flag, and then
 * Refresh does most of the work. Refresh rebuilds the model under graphicsHolder, moves the whole
 * hierarchy to the UI layer, picks a State through SetState, tints the card images and then calls
 * RefreshMaterials. The renderers that Refresh collects are shared with LateUpdate and SetState.
 * LateUpdate feeds canvas alpha and the pressed tint into the model's materials each frame, but
 * only once parentCanvas is set. Unlock plays effects, re-runs Refresh and then sets the state
 * from powers alone.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIShipSkin : MonoBehaviour
{
    /// <summary>
    /// Selects the Big or Small outline sprites and, in the Locked state, whether model materials
    /// get _Grayscale 0 or 1.
    /// </summary>
    public Type type;
    public State state;

    // References
    public ShipSkin skin;
    public Text boatTitle;

    [Header("Graphics")]
    public Canvas frontLayerCanvas;
    public RectTransform graphicsHolder;
    public ParticleSystem buyEffect;
    public Image powerBackground;
    /// <summary>
    /// When true, Setup moves graphicsHolder to powerModelPosition if the skin has powers, and to
    /// defaultModelPosition otherwise.
    /// </summary>
    public bool repositionModel;
    public Vector3 defaultModelPosition;
    public Vector3 powerModelPosition;

    [Header("Background")]
    public GameObject normalBackground;
    public Image cardBackgroundImage;
    public Image cardOutlineImage;
    public Image pressedOverlay;
    public GameObject specialContents;

    [Header("Powers")]
    public PowerDescription powerDescription;

    [HideInNormalInspector]
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Model instance created by Refresh; each Refresh destroys it and builds a new one.
    /// </summary>
    private Transform graphics;
    /// <summary>
    /// Renderers from the whole card hierarchy, not only the model, gathered by Refresh and read by
    /// LateUpdate and by the Locked branch of SetState.
    /// </summary>
    private Renderer[] rends;

    /// <summary>
    /// LateUpdate does nothing while this is unset; when set, its alpha multiplies
    /// canvasGroup.alpha.
    /// </summary>
    internal CanvasGroup parentCanvas;
    internal Canvas canvas;
    internal Animator anim;

    /// <summary>
    /// When true, Refresh leaves the outline and background colors alone and uses Special for any
    /// bought skin.
    /// </summary>
    private bool isBoss;

    // Properties
    protected bool CanBeBought
    {
        // True when the gem total reaches the price, so 100 gems against a price of 100 counts as
        // affordable; Refresh uses it only to pick locked-card colors.
        get { return Var.totalGems >= skin.price; }
    }

    // Awake
    private void Awake()
    {        
        // canvasGroup is needed later because LateUpdate reads its alpha.
        canvas = GetComponent<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();
        anim = GetComponent<Animator>();

        if (buyEffect)
        {
            // The template effect stays inactive; Unlock activates only the clones it makes.
            buyEffect.gameObject.SetActive(false);
        }        
    }

    // Setup
    public virtual void Setup(ShipSkin newSkin, bool isBoss = false)
    {
        // Set vars
        skin = newSkin;
        // Stored before Refresh runs, because Refresh reads isBoss when it picks the state and the
        // colors.
        this.isBoss = isBoss;

        // Has any powers?
        bool hasPowers = skin.HasPowers();

        // Refresh
        Refresh();

        // Refresh materials
        RefreshMaterials();

        // Set power
        if (!isBoss && powerDescription)
        {
            // Boss cards never change powerDescription, and only the first power is displayed.
            powerDescription.gameObject.SetActive(hasPowers);

            if (hasPowers)
            {
                powerDescription.SetPower(skin.powers[0]);
            }
        }

        // Reposition model
        if (repositionModel)
        {
            if (hasPowers)
            {
                graphicsHolder.anchoredPosition3D = powerModelPosition;
            }
            else
            {
                graphicsHolder.anchoredPosition3D = defaultModelPosition;
            }
        }
    }

    // LateUpdate
    private void LateUpdate()
    {
        if (parentCanvas)
        {
            foreach (Renderer rend in rends)
            {
                if (!rend)
                {
                    continue;
                }

                // Unity's renderer.materials returns this renderer's own material instances, so
                // these settings apply only to this card's model.
                Material[] mats = rend.materials;

                foreach (Material mat in mats)
                {
                    // The combined alpha drives _Visibility; a group alpha of 0.5 and a parent
                    // alpha of 0.8 give 0.4.
                    mat.SetFloat("_Visibility", canvasGroup.alpha * parentCanvas.alpha);

                    if (pressedOverlay)
                    {
                        // The current alpha is kept so that only the RGB tint changes.
                        float alpha = mat.GetColor("_Color").a;

                        if (pressedOverlay.enabled == false)
                        {
                            mat.SetColor("_Color", new Color(1f, 1f, 1f, alpha));
                        }
                        else
                        {
                            // While the pressed overlay is enabled, the model is darkened to 70%.
                            mat.SetColor("_Color", new Color(0.7f, 0.7f, 0.7f, alpha));
                        }
                    }
                }
            }
        }
    }

    // Unlock
    public void Unlock()
    {
        // Show bouncy effect
        if (buyEffect)
        {
            ParticleSystem instance = Instantiate(buyEffect, buyEffect.transform);
            // The clone is reparented to the card's parent so it sits beside the card rather than
            // under the template.
            instance.transform.SetParent(transform.parent);
            instance.gameObject.SetActive(true);
        }

        // Animate
        if (anim)
        {
            anim.SetTrigger("Unlock");
        }

        // Refresh
        Refresh();

        // Refresh has already picked a state; this overrides it using powers alone, so a boss skin
        // without powers ends up Normal.
        if (skin)
        {
            if (skin.HasPowers())
            {
                SetState(State.Special);
            }
            else
            {
                SetState(State.Normal);
            }
        }        
    }

    // Refresh
    public virtual void Refresh()
    {
        // Without a skin nothing is rebuilt, and graphics and rends keep their previous values.
        if (!skin)
        {
            return;
        }

        if (graphics)
        {
            Destroy(graphics.gameObject);
            rends = new Renderer[0];         
        }

        // Create instance
        graphics = Instantiate(skin, graphicsHolder).transform;
        graphics.localPosition = skin.uiOffset;
        graphics.localRotation = Quaternion.identity;
        // The scale is uniform; a uiScale of 2 gives (2, 2, 2).
        graphics.localScale = Vector3.one * skin.uiScale;

        // Get rends
        rends = transform.GetComponentsInChildren<Renderer>(true);

        // Update layer
        Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);

        foreach (Transform trans in transforms)
        {
            // Layer 5 is Unity's built-in UI layer, and every object under the card is moved to
            // it, card images included.
            trans.gameObject.layer = 5;
        }

        // Update title
        if (boatTitle)
        {
            boatTitle.text = skin.shipTitle.ToUpper();
        }

        // Update state
        if (Var.boughtShips.Contains(skin.name))
        {
            if (skin.HasPowers() || isBoss)
            {
                // A boss card uses Special even when the skin has no powers.
                SetState(State.Special);

                if (skin.HasPowers() && powerBackground)
                {
                    powerBackground.color = new Color32(195, 121, 255, 255);
                    // This line runs only when powerBackground is assigned and assumes
                    // powerDescription is also assigned.
                    powerDescription.icon.color = new Color32(59, 31, 75, 255);
                }                
            }
            else
            {
                SetState(State.Normal);
            }

            if (!isBoss && cardOutlineImage)
            {
                // 255 * 0.6 gives an alpha byte of 153.
                cardOutlineImage.color = new Color32(255, 255, 255, (byte)(255 * 0.6f));
            }

            if (!isBoss && cardBackgroundImage)
            {
                cardBackgroundImage.color = Color.white;
            }
        }
        else
        {
            SetState(State.Locked);

            Color32 onColor, midColor, offColor;

            // An affordable locked skin gets orange tones, and an unaffordable one gets white and
            // grey.
            if (CanBeBought)
            {
                onColor = new Color32(255, 157, 18, 255);
                midColor = new Color32(255, 218, 117, (byte)(255 * 0.6f));
                offColor = new Color32(58, 38, 9, (byte)(255 * 0.6f));
            }
            else
            {
                onColor = Color.white;
                midColor = new Color32(255, 255, 255, (byte)(255 * 0.6f));
                offColor = new Color32(77, 77, 77, 255);
            }

            if (!isBoss && cardOutlineImage)
            {
                cardOutlineImage.color = onColor;
            }

            if (skin.HasPowers() && !isBoss && powerBackground)
            {
                powerBackground.color = onColor;
                powerDescription.icon.color = offColor;
            }


            if (!isBoss && cardBackgroundImage)
            {
                cardBackgroundImage.color = midColor;
            }
        }

        // Materials are refreshed again after the new model exists, because the old instance was
        // replaced.
        RefreshMaterials();
    }

    // RefreshMaterials
    private void RefreshMaterials()
    {
        // This is a fresh local query that shadows the rends field.
        Renderer[] rends = transform.GetComponentsInChildren<Renderer>(true);

        foreach (Renderer rend in rends)
        {
            // The component reference converts to bool, so this is true when a ParticleSystem is
            // on the same object.
            bool isParticle = rend.gameObject.GetComponent<ParticleSystem>();

            Material[] mats = rend.materials;

            foreach (Material mat in mats)
            {
                if (!isParticle)
                {
                    // Particle renderers keep their own shaders, and every other renderer gets
                    // standardOpaque.
                    mat.shader = The.resources.shaders.standardOpaque;
                }
                mat.SetFloat("_Curve", 0f);
                // Queue 3100 draws after Unity's default transparent queue of 3000.
                mat.renderQueue = 3100;
            }
        }
    }

    // SetState
    public void SetState(State targetState)
    {
        state = targetState;

        if (specialContents)
        {
            // Special contents are hidden first, and only the Special branch shows them again.
            specialContents.SetActive(false);
        }

        switch (state)
        {
            case State.Normal:

                if (cardBackgroundImage)
                {
                    cardBackgroundImage.sprite = The.resources.sprites.cardBgBlue;
                }

                if (type == Type.Big)
                {
                    if (cardOutlineImage)
                    {
                        cardOutlineImage.sprite = The.resources.sprites.cardOutlineBlue;
                    }                    
                }
                else if (type == Type.Small)
                {
                    if (cardOutlineImage)
                    {
                        cardOutlineImage.sprite = The.resources.sprites.smallCardOutlineBlue;
                    }
                }

                break;

            case State.Special:

                if (specialContents)
                {
                    specialContents.SetActive(true);
                }

                if (cardBackgroundImage)
                {
                    cardBackgroundImage.sprite = The.resources.sprites.cardBgViolet;
                }

                if (type == Type.Big)
                {
                    if (cardOutlineImage)
                    {
                        cardOutlineImage.sprite = The.resources.sprites.cardOutlineViolet;
                    }                    
                }
                else if (type == Type.Small)
                {
                    if (cardOutlineImage)
                    {
                        cardOutlineImage.sprite = The.resources.sprites.smallCardOutlineViolet;
                    }                    
                }
                break;

            case State.Locked:

                if (cardBackgroundImage)
                {
                    cardBackgroundImage.sprite = The.resources.sprites.cardBgGrey;
                }

                if (type == Type.Big)
                {
                    if (cardOutlineImage)
                    {
                        cardOutlineImage.sprite = The.resources.sprites.cardOutlineGrey;
                    }                    
                    
                    // This depends on rends already being filled; Refresh calls SetState only
                    // after assigning it.
                    foreach (Renderer rend in rends)
                    {
                        if (!rend)
                        {
                            continue;
                        }

                        Material[] mats = rend.materials;

                        foreach (Material mat in mats)
                        {
                            // Locked Big cards set _Grayscale to 0, while Small cards set it to 1.
                            mat.SetFloat("_Grayscale", 0f);
                        }
                    }
                }
                else if (type == Type.Small)
                {
                    if (cardOutlineImage)
                    {
                        cardOutlineImage.sprite = The.resources.sprites.smallCardOutlineGrey;
                    }
                    foreach (Renderer rend in rends)
                    {
                        if (!rend)
                        {
                            continue;
                        }

                        Material[] mats = rend.materials;

                        foreach (Material mat in mats)
                        {
                            mat.SetFloat("_Grayscale", 1f);
                        }
                    }
                }
                break;
        }
    }

    // Click
    public virtual void Click()
    {
        // Only gives click feedback here; subclasses can override Click to add behavior.
        The.gameUI.ClickFeedback();
    }

    /// <summary>
    /// Card size, which selects between the two outline sprite families.
    /// </summary>
    public enum Type
    {
        Big,
        Small
    }

    /// <summary>
    /// Normal uses blue sprites, Special uses violet sprites plus specialContents, and Locked uses
    /// grey sprites.
    /// </summary>
    public enum State
    {
        Normal,
        Special,
        Locked
    }
}
