/*
 * A fifteen-second window that offers extra bubbles for 8 gems. Start shows the count and
 * schedules decTimer, which reschedules itself each second until it closes the window through the
 * close path. A failed buy shows the out-of-currency window and stops the countdown, then
 * checkeOutOf polls until that window is gone and resumes it.
 */
using UnityEngine;

public class WinExtraAmun : BaseWindow {
    public UILabel lbl_timer;
    public GameObject btnClose;
    public GameObject btnBuy;
    private int countSecondsLeft = 15;

    protected override void Start() {
        base.Start();
        // Without a label the window destroys itself and never starts the countdown.
        if (lbl_timer == null) {
            lbl_timer = GetComponentInChildren<UILabel>();
            if (lbl_timer == null) {
                Debug.LogError("lbl_timer not found in Children objects");
                Destroy(gameObject);
                return;
            }
        }

        refreshTimerLabel();
        Invoke("decTimer", 1f);
    }

    private void btnCloseClick(BaseButton btn) {
        // Closing, by button or by timeout, gives one bubble and re-enables GameController.
        GameController.runtime.availableBubbles++;
        GameController.runtime.enabled = true;

        Destroy(this.gameObject);
    }

    private void btnBuyClick(BaseButton btn) {
        BoostInfo info = new BoostInfo();
        info.currency = BoostInfo.CurrencyType.Gems;
        info.price = 8;

        if (CommonController.Instance.checkCurrencyAmountForBoost(info)) {
            CommonController.Instance.debitCurrencyAmountForBoost(info);
            // A successful buy adds 9 bubbles, spawns a new moving bubble and shows the bird's
            // bubble.
            GameController.runtime.availableBubbles += 9;

            Singleton<com.daltarix.madagascar.flurry.FlurryHandler>.Instance.BuyMoreBubble();

            Lemur.runtime.creatNewMovingBubble();
            Bird.runtime.bubble.SetActive(true);
        } else {
            CommonController.Instance.showWinOutOf(info);

            CancelInvoke("decTimer");
            Invoke("checkeOutOf", 1f);
            return;
        }

        GameController.runtime.enabled = true;
        Bird.runtime.mustShowingExtraBubbles = true;
        Destroy(this.gameObject);
    }

    private void decTimer() {
        countSecondsLeft--;
        // The count reaches -1 one second after 0 is shown, and that closes the window.
        if (countSecondsLeft == -1) {
            btnCloseClick(new BaseButton());
        } else {
            refreshTimerLabel();
            Invoke("decTimer", 1f);
        }
    }

    //дэлэй, чтоб выиграть время, пока загружается окно потребления
    private void checkeOutOf() {
        if (WinOutOf.runtime.Count == 0) {
            Invoke("decTimer", 0.1f);
        } else {
            Invoke("checkeOutOf", 0.5f);
        }
    }

    private void refreshTimerLabel() {
        lbl_timer.text = countSecondsLeft.ToString();
    }
}
