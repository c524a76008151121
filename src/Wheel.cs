/*
 * Shows the level's boosts on a five-slot wheel of WheelElement children, which the player turns
 * by dragging and taps to buy the centred boost. Start builds the boost list from the selected
 * level, filters it by level number and appends an undo boost. It then lays the list onto the
 * elements and blanks slots when there are fewer than four boosts. A drag sets a direction and
 * enables auto-rotation; each frame root turns by autoRotSpeed until it reaches the next 33-degree
 * step. At that step the elements and boosts lists are shifted one place, so index 2 again names
 * the centre slot. boostsVisibility, refreshed from CellGrid counts, decides which slots are drawn
 * locked.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using com.daltarix.madagascar.flurry;

public class Wheel : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static Wheel runtime;
    /// <summary>
    /// Kept in slot order: index 0 to 4 match positions, and index 2 is the centre that is enlarged
    /// and clicked; Start orders them by GameObject name and checkElements rotates the list on each
    /// step.
    /// </summary>
    public List<WheelElement> elements;
    public Transform root;
    /// <summary>
    /// True while the wheel auto-turns after a drag; it blocks new drags and clicks until
    /// checkElements ends the turn.
    /// </summary>
    bool rotationEnabled;
    public bool isPressed;
    public List<BoostInfo> boosts;
    /// <summary>
    /// Per boost type, false means locked for the current grid; Start builds it with every type
    /// true, then checkBoostsVisibilities keeps four grid-dependent types up to date.
    /// </summary>
    public Dictionary<BoostInfo.Type, bool> boostsVisibility;
    /// <summary>
    /// Rest positions of the five slots around root, in root units; index 2 is the centre slot used
    /// by updateScaleElements, and the two end entries are where a wrapped element is placed.
    /// </summary>
    Vector3[] positions = new Vector3[] {
        new Vector3(-134.6f, -51.6f, 0),
        new Vector3(-141f, 30f, 0),
        new Vector3(-101f, 101f, 0),
        new Vector3(-30f, 141f, 0),
        new Vector3(51.6f, 134.6f, 0)
    };
    /// <summary>
    /// Degrees added to root's z rotation each frame; OnDrag sets its sign so a clockwise drag
    /// gives a negative value, matching the -33 target in checkElements.
    /// </summary>
    float autoRotSpeed = 1.8f;

    void Awake() {
        runtime = this;
        gameObject.AddComponent<PixelPosition>();
    }

    void Start() {
        elements = new List<WheelElement>();
        elements.AddRange(GetComponentsInChildren<WheelElement>());
        // Ordering by name fixes which child becomes slot 0 to 4, so the hierarchy names decide
        // the layout.
        elements = elements.OrderBy(a => a.gameObject.name).ToList();
        elements.ForEach(a => a.parent = this);

        root = transform.FindChild("root");

        #region BoostCollection
        boosts = new List<BoostInfo>();
        boosts.AddRange(GlobalDataKeeper.runtime.selectedLevel.staticInfo.boosts);

        // Levels 1 to 5 get no wheel: the object is hidden before boostsVisibility exists, so
        // nothing else here is set up. Levels 6 to 9 keep only the long-line boost, and level 10
        // keeps only bomb and double-score.
        if (GlobalDataKeeper.runtime.selectedLevel.num <= 5) {
            gameObject.SetActive(false);
            return;
        } else if (GlobalDataKeeper.runtime.selectedLevel.num <= 9) {
            boosts.RemoveAll(a => a.type != BoostInfo.Type.B_LONG_LINE);
        } else if (GlobalDataKeeper.runtime.selectedLevel.num == 10) {
            boosts.RemoveAll(a => a.type != BoostInfo.Type.B_BOMB_BUBBLE && a.type != BoostInfo.Type.B_DOUBLE_SCORE);
        }

        boosts.RemoveAll(a => a.type == BoostInfo.Type.B_RAINBOW_BUBBLE);
        // Undo is appended after filtering, so boosts holds at least one entry and the modulo in
        // updateBoostCollection never divides by zero.
        boosts.Add(new BoostInfo() {
            count = 1,
            price = 10,
            type = BoostInfo.Type.B_UNDO,
            currency = BoostInfo.CurrencyType.Gems
        });

        boostsVisibility = new Dictionary<BoostInfo.Type, bool>();
        // A type that appears twice is logged and only its first entry is keyed; the duplicate
        // stays in boosts and shares that visibility.
        for(int i = 0; i < boosts.Count; i++) {
            if (boostsVisibility.ContainsKey(boosts[i].type)) {
                Debug.Log("LEVEL XML not valid: " + boosts[i].type.ToString() + " dublication");
            } else {
                boostsVisibility.Add(boosts[i].type, true);
            }
        }

        // Order matters: the sort fixes which boost lands in the centre and the forced refresh
        // assigns every slot. Only then does fillingEmpty overwrite the unused slots with EMPTY
        // placeholders, which later refreshes skip.
        sortingBoostCollection(true);
        updateBoostCollection(true);
        fillingEmpty();
        #endregion
    }

    /// <summary>
    /// Runs only on the first call and walks the list once. It swaps each bomb boost it meets into
    /// index 0 and, when there are at least two boosts, each undo boost into index 1; boosts[0] is
    /// shown in slot 2 and boosts[1] in slot 3.
    /// </summary>
    private void sortingBoostCollection(bool firstSort = false) {
        if (firstSort) {
            BoostInfo tmp;
            int cnt = boosts.Count;
            for(int i = 0; i < cnt; i++) {
                if (boosts[i].type == BoostInfo.Type.B_BOMB_BUBBLE) {
                    tmp = boosts[i];
                    boosts[i] = boosts[0];
                    boosts[0] = tmp;
                } else if (boosts[i].type == BoostInfo.Type.B_UNDO && cnt > 1) {
                    tmp = boosts[i];
                    boosts[i] = boosts[1];
                    boosts[1] = tmp;
                }
            }
        }
    }

    /// <summary>
    /// Redraws the slots when forced or when checkBoostsVisibilities reports a change; slots
    /// holding an EMPTY placeholder are left as they are.
    /// </summary>
    private void updateBoostCollection(bool forcibly = false) {
        if (forcibly || checkBoostsVisibilities()) {
            for(int i = 0; i < elements.Count; i++) {
                if (elements[i].boostInfo != null && elements[i].boostInfo.type == BoostInfo.Type.EMPTY) continue;

                // Slot i shows boosts[(i-2+n)%n], so slot 2 shows boosts[0]. With n=4, slots 0 to
                // 4 show boosts 2,3,0,1,2; with n=1 every slot maps to boosts[0], because C# gives
                // -1%1 = 0.
                BoostInfo curBoost = boosts[(i - 2 + boosts.Count) % boosts.Count];
                if (elements[i].boostInfo != curBoost) {
                    elements[i].boostInfo = curBoost;
                }

                // A bought boost is greyed with the bought mark and ignores its lock state;
                // otherwise the lock state from boostsVisibility sets the colour and the lock
                // mark.
                if (GlobalDataKeeper.runtime.selectedLevel.buyedBoosts.Any(a => a.type == curBoost.type)) {
                    elements[i].sprite_bought.gameObject.SetActive(true);
                    elements[i].visual.color = Color.gray;
                } else {
                    elements[i].sprite_bought.gameObject.SetActive(false);
                    elements[i].visual.color = Color.white;

                    if (boostsVisibility[curBoost.type]) {
                        elements[i].visual.color = Color.white;
                        elements[i].sprite_locked.gameObject.SetActive(false);
                    } else {
                        elements[i].visual.color = Color.gray;
                        elements[i].sprite_locked.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Blanks the slots whose mapping would repeat a boost. With 3 boosts, slot 0 would repeat slot
    /// 3 (boosts[1]) and slot 4 would repeat slot 1 (boosts[2]); with 2 boosts only slots 2 and 3
    /// stay, and with 1 only the centre stays. Four or more boosts leave every slot filled.
    /// </summary>
    private void fillingEmpty() {
        if (boosts.Count <= 3) {
            if (boosts.Count == 3) {
                elements[0].boostInfo = new BoostInfo() {
                    type = BoostInfo.Type.EMPTY,
                    currency = BoostInfo.CurrencyType.Gems
                };
                elements[4].boostInfo = new BoostInfo() {
                    type = BoostInfo.Type.EMPTY,
                    currency = BoostInfo.CurrencyType.Gems
                };
            } else if (boosts.Count == 1) {
                elements[0].boostInfo = new BoostInfo() {
                    type = BoostInfo.Type.EMPTY,
                    currency = BoostInfo.CurrencyType.Gems
                };
                elements[1].boostInfo = new BoostInfo() {
                    type = BoostInfo.Type.EMPTY,
                    currency = BoostInfo.CurrencyType.Gems
                };
                elements[3].boostInfo = new BoostInfo() {
                    type = BoostInfo.Type.EMPTY,
                    currency = BoostInfo.CurrencyType.Gems
                };
                elements[4].boostInfo = new BoostInfo() {
                    type = BoostInfo.Type.EMPTY,
                    currency = BoostInfo.CurrencyType.Gems
                };
            } else if (boosts.Count == 2) {
                elements[0].boostInfo = new BoostInfo() {
                    type = BoostInfo.Type.EMPTY,
                    currency = BoostInfo.CurrencyType.Gems
                };
                elements[1].boostInfo = new BoostInfo() {
                    type = BoostInfo.Type.EMPTY,
                    currency = BoostInfo.CurrencyType.Gems
                };
                elements[4].boostInfo = new BoostInfo() {
                    type = BoostInfo.Type.EMPTY,
                    currency = BoostInfo.CurrencyType.Gems
                };
            }
        }
    }

    /// <summary>
    /// Returns false without changing anything while no CellGrid exists. Otherwise each of the four
    /// grid-tied boosts is made visible only when its grid count is non-zero: anti-bats by bat,
    /// bomb by unbreakable, break-stone by stone and lava by water bubbles. It reports whether any
    /// of them changed.
    /// </summary>
    private bool checkBoostsVisibilities() {
        if (CellGrid.runtime == null) return false;

        bool needUpdate = false;
        bool cachedState;

        if (boostsVisibility.ContainsKey(BoostInfo.Type.B_ANTI_BATS)) {
            cachedState = boostsVisibility[BoostInfo.Type.B_ANTI_BATS];
            boostsVisibility[BoostInfo.Type.B_ANTI_BATS] = CellGrid.runtime.batBubbleCount == 0 ? false : true;

            if (cachedState != boostsVisibility[BoostInfo.Type.B_ANTI_BATS]) {
                needUpdate = true;
            }
        }

        if (boostsVisibility.ContainsKey(BoostInfo.Type.B_BOMB_BUBBLE)) {
            cachedState = boostsVisibility[BoostInfo.Type.B_BOMB_BUBBLE];
            boostsVisibility[BoostInfo.Type.B_BOMB_BUBBLE] = CellGrid.runtime.unbreakableBubbleCount == 0 ? false : true;

            if (cachedState != boostsVisibility[BoostInfo.Type.B_BOMB_BUBBLE]) {
                needUpdate = true;
            }
        }

        if (boostsVisibility.ContainsKey(BoostInfo.Type.B_BREAK_STONE)) {
            cachedState = boostsVisibility[BoostInfo.Type.B_BREAK_STONE];
            boostsVisibility[BoostInfo.Type.B_BREAK_STONE] = CellGrid.runtime.stoneBubbleCount == 0 ? false : true;

            if (cachedState != boostsVisibility[BoostInfo.Type.B_BREAK_STONE]) {
                needUpdate = true;
            }
        }

        if (boostsVisibility.ContainsKey(BoostInfo.Type.B_LAVA_BUBBLE)) {
            cachedState = boostsVisibility[BoostInfo.Type.B_LAVA_BUBBLE];
            boostsVisibility[BoostInfo.Type.B_LAVA_BUBBLE] = CellGrid.runtime.waterBubbleCount == 0 ? false : true;

            if (cachedState != boostsVisibility[BoostInfo.Type.B_LAVA_BUBBLE]) {
                needUpdate = true;
            }
        }

        return needUpdate;
    }

    void Update() {
        // Scaling runs every frame; the unforced refresh at the end redraws only when grid counts
        // have changed a lock state.
        updateScaleElements();

        if (Application.isPlaying) {
            if (rotationEnabled) {
                tryRotate(autoRotSpeed);
            }
        } else {
            elements[0].transform.localPosition = positions[0];
            elements[1].transform.localPosition = positions[1];
            elements[2].transform.localPosition = positions[2];
            elements[3].transform.localPosition = positions[3];
            elements[4].transform.localPosition = positions[4];
        }

        updateBoostCollection();
    }

    /// <summary>
    /// Turns root by rotDelta degrees per frame, with no time scaling; a false from checkElements
    /// ends the turn.
    /// </summary>
    void tryRotate(float rotDelta) {
        if (checkElements(rotDelta)) {
            root.Rotate(new Vector3(0, 0, rotDelta));
        } else {
            rotationEnabled = false;
        }
    }

    /// <summary>
    /// Returns whether the turn should go on. It stops at once when every boost is locked, which
    /// keeps the wheel from spinning past locked slots without end.
    /// </summary>
    bool checkElements(float rotDelta) {
        if (!boostsVisibility.Values.Any(a => a != false)) {
            return false;
        }

        float currentAngle, correctAngle, deltaAngle;
        currentAngle = root.transform.localRotation.eulerAngles.z;
        // The target is one 33-degree step from the drag start, wrapped into 0..360: a clockwise
        // turn from 10 aims at 337, a counterclockwise one at 43.
        correctAngle = ((startDragRotation + 33 * (clockwise ? -1 : 1)) + 360) % 360;

        deltaAngle = Mathf.Abs(correctAngle - currentAngle);
        // The window is 4 degrees wide and a step is 1.8 degrees, so a turn at that speed enters
        // it instead of jumping over it; on entry the angle snaps to the target.
        if (deltaAngle < 2) {
            root.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, correctAngle));

            // The element leaving one end moves to the far rest slot in world space (slot offset
            // times root's x scale, plus root's position) and to the other end of the list. boosts
            // turns the same way, so the index mapping in updateBoostCollection still matches the
            // screen.
            if (clockwise) {
                elements[4].transform.position = positions[0] * root.lossyScale.x + root.transform.position;
                elements.Insert(0, elements[4]);
                elements.RemoveAt(5);

                boosts.Insert(0, boosts[boosts.Count - 1]);
                boosts.RemoveAt(boosts.Count - 1);
            } else {
                elements[0].transform.position = positions[4] * root.lossyScale.x + root.transform.position;
                elements.Add(elements[0]);
                elements.RemoveAt(0);

                boosts.Add(boosts[0]);
                boosts.RemoveAt(0);
            }

            // With four boosts slots 0 and 4 show the same boost, so after the shift the wrapped
            // end gets a new BoostInfo and the visual state of the opposite end before the forced
            // refresh.
            if (boosts.Count == 4 && elements[4].boostInfo.type != elements[0].boostInfo.type) {
                if (clockwise) {
                    elements[0].boostInfo = new BoostInfo() {
                        type = elements[4].boostInfo.type,
                        currency = elements[4].boostInfo.currency,
                        price = elements[4].boostInfo.price
                    };
                    elements[0].visual.color = elements[4].visual.color;
                    elements[0].sprite_locked.gameObject.SetActive(elements[4].sprite_locked.gameObject.activeSelf);
                    elements[0].sprite_bought.gameObject.SetActive(elements[4].sprite_bought.gameObject.activeSelf);
                } else {
                    elements[4].boostInfo = new BoostInfo() {
                        type = elements[0].boostInfo.type,
                        currency = elements[0].boostInfo.currency,
                        price = elements[0].boostInfo.price
                    };
                    elements[4].visual.color = elements[0].visual.color;
                    elements[4].sprite_locked.gameObject.SetActive(elements[0].sprite_locked.gameObject.activeSelf);
                    elements[4].sprite_bought.gameObject.SetActive(elements[0].sprite_bought.gameObject.activeSelf);
                }
            }

            updateBoostCollection(true);

            // A locked boost landing in the centre keeps the turn going, and the reached angle
            // becomes the new start so the next target is one step further; any other boost ends
            // the turn.
            if (elements[2].sprite_locked.gameObject.activeSelf) {
                startDragRotation = correctAngle;
                return true;
            }

            return false;
        }

        // Not yet near the target, so the turn continues.
        return true;
    }

    bool clockwise = false;
    float startDragRotation;
    /// <summary>
    /// Starts an auto-turn from a drag; it is ignored with a single boost, during a turn, or while
    /// WinGame's sprite_Go exists.
    /// </summary>
    public void OnDrag(Vector2 delta) {
        if (boosts.Count == 1) return;
        if (rotationEnabled) return;
        if (WinGame.runtime.sprite_Go != null) return;

        // Projects the drag direction on the diagonal (0.707, 0.707): a drag toward the upper
        // right gives a positive value and a clockwise turn, toward the lower left a
        // counterclockwise one. An exact zero counts as clockwise, since Mathf.Sign(0) is 1.
        float normalVecRot = delta.normalized.x * Mathf.Sin(Mathf.PI / 4) + delta.normalized.y * Mathf.Cos(Mathf.PI / 4);
        clockwise = Mathf.Sign(normalVecRot) < 0 ? false : true;

        // Drags of 2.5 or less only set the direction. With 3 or 2 boosts, the turn is refused
        // when the slots it would bring to the centre are locked or EMPTY: slots 3 and 4, or slot
        // 3, for counterclockwise, and slots 0 and 1, or slot 1, for clockwise (&& binds tighter
        // than ||).
        if (delta.magnitude > 2.5f) {
            autoRotSpeed = Mathf.Abs(autoRotSpeed) * -Mathf.Sign(normalVecRot);
            
            if (boosts.Count == 3) {
                if (!clockwise && elementLockOrEmpty(elements[3]) && elementLockOrEmpty(elements[4])) {
                    rotationEnabled = false;
                    return;
                } else if (clockwise && elementLockOrEmpty(elements[0]) && elementLockOrEmpty(elements[1])) {
                    rotationEnabled = false;
                    return;
                }
            } else if (boosts.Count == 2) {
                if (!clockwise && elementLockOrEmpty(elements[3]) || clockwise && elementLockOrEmpty(elements[1])) {
                    rotationEnabled = false;
                    return;
                }
            }

            // The angle at the drag start is the base for the 33-degree target in checkElements.
            startDragRotation = root.transform.localRotation.eulerAngles.z;
            rotationEnabled = true;
        }
    }

    /// <summary>
    /// Distance to positions[2] is taken from root's world position and divided by root's x scale.
    /// Within 70 units, ratio = 1 - d/70 gives scale 0.55 + 0.45*ratio: d=0 gives 1.0 and d=35
    /// gives 0.775, with a matching (5r, -5r) shift of the visual and lock sprites. Neighbouring
    /// rest slots are about 81.5 units from the centre, so at rest only the centre element is
    /// enlarged.
    /// </summary>
    void updateScaleElements() {
        float distance;
        float scaleRadius = 70f;
        foreach (WheelElement element in elements) {
            distance = Vector3.Distance((element.transform.position - root.transform.position) / root.lossyScale.x, positions[2]);

            if (distance < scaleRadius) {
                float ratio = 1 - distance / scaleRadius;

                element.transform.localScale = Vector3.one * (0.55f + 0.45f * ratio);
                element.visual.transform.localPosition = new Vector3(5 * ratio, -5 * ratio, 0);
                element.sprite_locked.transform.localPosition = new Vector3(5 * ratio, -5 * ratio, 0);
            } else {
                element.transform.localScale = Vector3.one * 0.55f;
                element.visual.transform.localPosition = Vector3.zero;
                element.sprite_locked.transform.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// EMPTY is tested first, so a placeholder never reaches the dictionary lookup.
    /// </summary>
    bool elementLockOrEmpty(WheelElement element) {
        return element.boostInfo.type == BoostInfo.Type.EMPTY || !boostsVisibility[element.boostInfo.type];
    }

    void OnPress(bool pressed) {
        isPressed = pressed;
    }

    /// <summary>
    /// Acts on the centre element only. A locked, unbought boost plays the negative sound first.
    /// After that, clicks are dropped while sprite_Go exists, undo needs at least one saved state,
    /// and a boost already bought opens nothing.
    /// </summary>
    void OnClick() {
        if (rotationEnabled) return;
        
        if (!boostsVisibility[elements[2].boostInfo.type] && !GlobalDataKeeper.runtime.selectedLevel.buyedBoosts.Any(a => a.type == elements[2].boostInfo.type)) {
            SoundController.SoundPlay("negative", false);
            return;
        }

        if (WinGame.runtime.sprite_Go != null) return;
        if (elements[2].boostInfo.type == BoostInfo.Type.B_UNDO) {
            if (GameController.runtime.savedStates == null || GameController.runtime.savedStates.Count == 0) return;
        }

        if (!GlobalDataKeeper.runtime.selectedLevel.buyedBoosts.Any(a => a.type == elements[2].boostInfo.type)) {
            openBoostPopup(elements[2].boostInfo, elements[2].visual.spriteName);
        }
    }

    /// <summary>
    /// Pauses the game and fills WinGame's popup with the boost's description, price, sprite and
    /// currency before showing it.
    /// </summary>
    public void openBoostPopup(BoostInfo info, string spriteName) {
        GameController.runtime.isPaused = true;
        WinGame.runtime.boostPopup.boost = info;
        WinGame.runtime.boostPopup.lbl_Description.text = Common.getBoostDescription(info.type);
        WinGame.runtime.boostPopup.lbl_Price.text = info.price.ToString();
        WinGame.runtime.boostPopup.sprite_boost.spriteName = spriteName;
        WinGame.runtime.boostPopup.setCurrency(info.currency);

        WinGame.runtime.boostPopup.gameObject.SetActive(true);
    }

    /// <summary>
    /// The purchase event is sent whether or not addBoost succeeded. On success only the first
    /// element whose boost has that type is marked bought; other slots pick it up on the next
    /// forced refresh.
    /// </summary>
    public void onBuyBoost(BoostInfo info) {
        bool successAdd;
        GameController.runtime.addBoost((int)info.type, out successAdd);

        Singleton<FlurryHandler>.Instance.BuyBoost(info.type, "GameScreen");

        if (successAdd) {
            int indexElement = elements.FindIndex(a => a.boostInfo.type == info.type);
            elements[indexElement].sprite_bought.gameObject.SetActive(true);
            elements[indexElement].visual.color = Color.gray;
        }
    }

    void OnDestroy() {
        runtime = null;
    }
}
