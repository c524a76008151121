/*
 * A bubble counter that sits at a fixed offset from Lemur and drives the swap and buy-more-bubbles
 * buttons. Each frame Update reads GameController.runtime, shows the remaining count with a colour
 * and sprite set, and plays a warning sound at five. Mouse presses are resolved by raycasting
 * against each button's collider: press sends OnPress true for the visual state, and release runs
 * the action if the pointer is still over that button. The static runtime reference is set in
 * Awake and cleared in OnDestroy.
 */
using UnityEngine;

public class Bird : MonoBehaviour
{
    public static Bird runtime;

    public GameObject bubble;
    public GameObject sprite_ballsMany;
    public GameObject sprite_ballsLess;
    public GameObject sprite_Droplet;
    public UILabel    lbl_availableBubbles;
    public bool       mustShowingExtraBubbles = true;

    public GameObject ojLostedLabel;
    public GameObject btn_SwapBubbles;
    public GameObject btn_AddBubbles;
    private bool isBtn_SwapBubblesPressed = false;
    private bool isBtn_AddBubblesPressed = false;

    private int cached_AvailableBubbles = -1;
    private bool fiveShotsLeftSoundPlayed = false;

    /// <summary>
    /// The object deactivates itself here, so it stays hidden until something else enables it; the
    /// bubble_used counter is also reset.
    /// </summary>
    void Awake()
    {
        runtime = this;
        gameObject.SetActive(false);
        btn_AddBubbles.SetActive(false);
        Singleton<com.daltarix.madagascar.flurry.FlurryHandler>.Instance.bubble_used = 0;
    }

    void Start()
    {
        Singleton<com.daltarix.madagascar.flurry.FlurryHandler>.Instance.InitForBuyMoreBubble(lbl_availableBubbles.text);
    }

    /// <summary>
    /// Running Update at once refreshes position and label on the first enabled frame.
    /// </summary>
    void OnEnable()
    {
        Update();
    }

    void Update()
    {
        transform.position = Lemur.runtime.transform.position + new Vector3(-3.3f, -2.2f, 0);
        if (GameController.runtime.availableBubbles == 5)
        {
            // Plays once each time the count reaches 5; the flag resets whenever the count
            // differs, so reaching 5 again replays it.
            if (!fiveShotsLeftSoundPlayed)
            {
                SoundController.SoundPlay("5_shots_left", false);
                fiveShotsLeftSoundPlayed = true;
            }
        }
        else
        {
            fiveShotsLeftSoundPlayed = false;
        }
        cached_AvailableBubbles = GameController.runtime.availableBubbles; 
        // The loaded bubble is not counted: with 5 available and no moving bubble, or an enabled
        // one, the label shows 4, clamped below at 0.
        if (GameController.runtime.curMovingBubble != null && GameController.runtime.curMovingBubble.enabled || GameController.runtime.curMovingBubble == null)
            cached_AvailableBubbles--;

        cached_AvailableBubbles = Mathf.Max(cached_AvailableBubbles, 0);

        // Colours and sprites are left as they are while bubbles drop, though the label text still
        // updates.
        if (!GameController.runtime.droppingBubbles)
        {
            if (cached_AvailableBubbles > 10)
            {
                sprite_ballsMany.SetActive(true);
                sprite_ballsLess.SetActive(false);
                sprite_Droplet.SetActive(false);
                lbl_availableBubbles.color = new Color(0, .74509805f, 0);
            }
            else
            {
                sprite_ballsMany.SetActive(false);
                sprite_ballsLess.SetActive(true);
                sprite_Droplet.SetActive(true);
                lbl_availableBubbles.color = new Color(.74509805f, 0, 0);
            }
        }

        

        lbl_availableBubbles.text = cached_AvailableBubbles.ToString();

        // Offered only at 6 or fewer bubbles, when no bubbles are dropping and
        // mustShowingExtraBubbles is set.
        btn_AddBubbles.SetActive(GameController.runtime.availableBubbles <= 6 && !GameController.runtime.droppingBubbles && mustShowingExtraBubbles);

        if (Input.GetMouseButtonDown(0))
        {
            // The flags stop OnPress true being sent again before the matching release.
            if (isButtonPressed(btn_SwapBubbles) && !isBtn_SwapBubblesPressed)
            {
                btn_SwapBubbles.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                isBtn_SwapBubblesPressed = true;
            }
            if (isButtonPressed(btn_AddBubbles) && !isBtn_AddBubblesPressed)
            {
                btn_AddBubbles.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                isBtn_AddBubblesPressed = true;
            }


        }

        if (Input.GetMouseButtonUp(0))
        {
            // The action depends only on where the release lands, not on which button got the
            // press.
            if (isButtonPressed(btn_SwapBubbles))
            {
                GameController.runtime.switchBubble();
            }
            if (isButtonPressed(btn_AddBubbles))
            {
                // Buying costs 8 gems and adds 8 bubbles; without enough currency showWinOutOf is
                // shown and nothing is added.
                BoostInfo boost = new BoostInfo();
                boost.currency = BoostInfo.CurrencyType.Gems;
                boost.price = 8;
                if (Singleton<CommonController>.Instance.checkCurrencyAmountForBoost(boost)) {
                    Singleton<CommonController>.Instance.debitCurrencyAmountForBoost(boost);
                    GameController.runtime.availableBubbles += 8;
                    bubble.SetActive(true);
                    Singleton<com.daltarix.madagascar.flurry.FlurryHandler>.Instance.BuyMoreBubble();
                } else {
                    Singleton<CommonController>.Instance.showWinOutOf(boost);
                } 
                 
            }

            if (isBtn_SwapBubblesPressed)
            {
                btn_SwapBubbles.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                isBtn_SwapBubblesPressed = false;
            }
            if (isBtn_AddBubblesPressed)
            {
                btn_AddBubbles.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                isBtn_AddBubblesPressed = false;
            }
        }

        // Hides the swap button at zero bubbles and restores it otherwise; checking activeSelf
        // avoids setting the same state every frame.
        if (GameController.runtime.availableBubbles == 0 && btn_SwapBubbles.activeSelf)
            btn_SwapBubbles.SetActive(false);

        if (GameController.runtime.availableBubbles != 0 && !btn_SwapBubbles.activeSelf)
            btn_SwapBubbles.SetActive(true);
    }

    /// <summary>
    /// Casts from the camera through the mouse up to 10000 units on the Default layer only; true
    /// only when the nearest hit is this button's collider, so another Default-layer collider in
    /// front blocks it.
    /// </summary>
    public bool isButtonPressed(GameObject button)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit info;
        if (Physics.Raycast(ray, out info, 10000, 1 << LayerMask.NameToLayer("Default")))
        {
            if (info.collider == button.collider)
            {
                return true;
            }
        }
        return false;
    }
    void OnDestroy()
    {
        runtime = null;
    }
}
