/*
 * Drives the on-screen touch controls for one bound player: a left move stick and, on the right,
 * either a fire button or an aim stick chosen by the current weapon. BindPlayer subscribes to the
 * player's research, death and possess events and to the soldier's weapon-change event, and each
 * of these paths ends in doMoveEnable, doButtonEnable and doRotationEnable, which toggle the
 * controls and rewire their listeners to GameManager's input object. FixedUpdate keeps the move
 * stick's axis speed in step with the soldier's movement speed, scaled to the screen. UnbindPlayer
 * must follow a BindPlayer, as it reads currPlayer without a check.
 */
using UnityEngine;
using DG.Tweening;

public class HUDJoysticksRegion : MonoBehaviour
{
    [SerializeField] protected ETCJoystick etcJoyMove = null;
    [SerializeField] protected ETCJoystick etcJoyRotate = null;
    [SerializeField] protected ETCButton etcJoyBtnFire = null;
    [SerializeField] protected UnityEngine.UI.Image[] WeaponThumbs = null;
    [SerializeField] protected TweenScale TSJoyBtnFire = null;
    [SerializeField] protected TweenColor TCJoyBtnFire = null;

    protected AIPlayer currPlayer = null;
    protected ASoldier currPawn = null;
    protected InventorysComponent currInvComp = null;
    /// <summary>
    /// Last speed pushed to the move stick; 0 forces a refresh on the next FixedUpdate once the
    /// soldier's speed is non-zero.
    /// </summary>
    protected float modifiedMaxSpeed = 0f;
    protected bool needDetonateSuperBomb = false;

    /// <summary>
    /// Mirrors whether the move stick is active, so doMoveEnable adds listeners only on a real
    /// change and does not stack duplicates.
    /// </summary>
    protected bool leftState = false;
    /// <summary>
    /// Set only by doModifyState: 2 when WeaponHelper reports a joystick weapon, otherwise 1; it
    /// stays 0 until a weapon arrives.
    /// </summary>
    protected int rightState = 0;     // <0> disable      <1> button        <2> joystick

    protected bool IsButtonState => rightState == 1;
    protected bool IsRotationState => rightState == 2;

    /// <summary>
    /// Screen pixels per canvas reference pixel on each axis; a 1920x1080 screen over a 960x540
    /// reference gives (2, 2), which then scales the move stick speed.
    /// </summary>
    public Vector2 CanvasAdjust = Vector2.one;

    public void BindPlayer(AIPlayer newPlayer)
    {
        currPlayer = newPlayer;
        currPlayer.OnNotify_DoReasearch += OnNotify_DoReasearch;
        currPlayer.OnNotify_AgentDied += OnNotify_PlayerDying;
        currPlayer.OnNotify_AgentPossess += OnNotify_PlayerPossess;
        bindAgent();

        // Expects a CanvasScaler on the move stick's root canvas; its reference resolution is the
        // base for CanvasAdjust.
        UnityEngine.UI.CanvasScaler lCanvasScaler = etcJoyMove.cachedRootCanvas.GetComponent<UnityEngine.UI.CanvasScaler>();
        Vector2 lReferenceResolution = lCanvasScaler.referenceResolution;
        CanvasAdjust.x = Screen.width / lReferenceResolution.x;
        CanvasAdjust.y = Screen.height / lReferenceResolution.y;

        modifiedMaxSpeed = 0f;
        needDetonateSuperBomb = false;
        // leftState is forced false so the doMoveEnable(true) below counts as a change and wires
        // the move listeners; rightState 0 keeps the right side hidden until a weapon or research
        // event chooses a layout.
        leftState = false;
        rightState = 0;

        doMoveEnable(true);
        doButtonEnable(false);
        doRotationEnable(false);
    }

    public void UnbindPlayer()
    {
        currPlayer.OnNotify_DoReasearch -= OnNotify_DoReasearch;
        currPlayer.OnNotify_AgentDied -= OnNotify_PlayerDying;
        currPlayer.OnNotify_AgentPossess -= OnNotify_PlayerPossess;
        unbindAgent();
        currPlayer = null;

        doMoveEnable(false);
        doButtonEnable(false);
        doRotationEnable(false);
    }

    /// <summary>
    /// Takes the pawn only if it is an ASoldier; otherwise currPawn becomes null, so no weapon
    /// events are heard and the speed sync stops.
    /// </summary>
    protected void bindAgent()
    {
        currPawn = currPlayer.Pawn as ASoldier;
        if (null != currPawn)
        {
            currInvComp = currPawn.InventorysComp;
            currInvComp.OnNotify_ChangedWeapon += OnNotify_ChangedWeapon;
        }
    }

    protected void unbindAgent()
    {
        if (null != currPawn)
        {
            currInvComp.OnNotify_ChangedWeapon -= OnNotify_ChangedWeapon;
        }

        currInvComp = null;
        currPawn = null;
    }

    public void FixedUpdate()
    {
        doUpdateJoyMove();
    }

    /// <summary>
    /// Lets outside code show or hide each side without changing rightState; with the right side
    /// enabled, any rightState other than 1, including 0, shows the aim stick.
    /// </summary>
    public void ShowRegion(bool lhsEnable, bool rhsEnable)
    {
        doMoveEnable(lhsEnable);
        if (rhsEnable)
        {
            doButtonEnable(rightState == 1 ? true : false);
            doRotationEnable(rightState == 1 ? false : true);
        }
        else
        {
            doButtonEnable(false);
            doRotationEnable(false);
        }
    }

    /// <summary>
    /// Picks the layout for a weapon: a joystick weapon gives rightState 2, which shows the aim
    /// stick and hides the fire button. The enables must run before doWeaponThumbsEnable because it
    /// reads which right control is active. A null weapon hides all controls.
    /// </summary>
    protected void doModifyState(Weapon newWeapon)
    {
        if(null != newWeapon)
        {
            rightState = WeaponHelper.IsJoystickWeapon(newWeapon) ? 2 : 1;
            doMoveEnable(true);
            doButtonEnable(rightState == 1);
            doRotationEnable(rightState == 2);
            doWeaponThumbsEnable(newWeapon.WeaponID);
        }
        else
        {
            doMoveEnable(false);
            doButtonEnable(false);
            doRotationEnable(false);
        }
    }

    // InventorysComponent :: ChangedWeapon(AActor aActor, Weapon oldWeapon, Weapon newWeapon)
    protected void OnNotify_ChangedWeapon(AActor aActor, Weapon oldWeapon, Weapon newWeapon)
    {
        // Null weapons are dropped here, so only the research path can pass a null weapon to
        // doModifyState.
        if (aActor.IsAlive && null != newWeapon)
        {
            doModifyState(newWeapon);
        }
    }

    protected void OnNotify_PlayerPossess(AAgent aTarget)
    {
        bindAgent();
    }

    /// <summary>
    /// Unbinding stops the dead soldier's weapon events reaching the HUD; a later possess event
    /// binds the new pawn.
    /// </summary>
    protected void OnNotify_PlayerDying(AAgent aTarget, AIController aKiller)
    {
        unbindAgent();
        doMoveEnable(false);
        doButtonEnable(false);
        doRotationEnable(false);
    }

    /// <summary>
    /// These four upgrades re-run the layout choice for the weapon in hand; all other upgrade
    /// values are ignored.
    /// </summary>
    protected void OnNotify_DoReasearch(AIPlayer aCtl, EREASEARCH_UPGRADE Value)
    {
        switch (Value)
        {
            case EREASEARCH_UPGRADE.C_GASBOMB:
            case EREASEARCH_UPGRADE.C_DYNAMITE:
            case EREASEARCH_UPGRADE.C_SUPERSBOMB:
            case EREASEARCH_UPGRADE.C_TRACEMISSILE:
                if (null != currPawn)
                {
                    doModifyState(currPawn.CurrWeapon);
                }
                break;
        }
    }

    // move
    protected void doMoveEnable(bool isEnable)
    {
        if (null != etcJoyMove)
        {
            if (leftState != isEnable)
            {
                leftState = isEnable;
                etcJoyMove.gameObject.SetActive(isEnable);

                if (!isEnable)
                {
                    etcJoyMove.onMoveStart.RemoveAllListeners();
                    etcJoyMove.onMoveEnd.RemoveAllListeners();
                    etcJoyMove.onMove.RemoveAllListeners();
                }
                else
                {
                    // GInput phases used here: 0 on touch start, 1 on release, 2 on each drag
                    // update, which also carries the stick direction.
                    etcJoyMove.onMove.AddListener((Vector2 InDir) => { var GInput = GameManager.Instance.GInput; if (null != GInput) { GInput.InputMove(InDir, 2); } });
                    etcJoyMove.onMoveStart.AddListener(() => { var GInput = GameManager.Instance.GInput; if (null != GInput) { GInput.InputMove(Vector3.zero, 0); } });
                    etcJoyMove.onMoveEnd.AddListener(() => { var GInput = GameManager.Instance.GInput; if (null != GInput) { GInput.InputMove(Vector3.zero, 1); } });
                }
            }
        }
    }

    // button
    protected void doButtonEnable(bool isEnable)
    {
        if (null != etcJoyBtnFire)
        {
            // The tweens are rewound and stopped and the scale is reset, so a button that is shown
            // again starts from its resting look.
            TSJoyBtnFire.ResetToBeginning();
            TSJoyBtnFire.enabled = false;

            TCJoyBtnFire.ResetToBeginning();
            TCJoyBtnFire.enabled = false;

            etcJoyBtnFire.gameObject.SetActive(isEnable);
            etcJoyBtnFire.transform.localScale = Vector3.one;

            // Listeners are cleared on every call before any are added, so repeated enables do not
            // double the fire events.
            etcJoyBtnFire.onDown.RemoveAllListeners();
            etcJoyBtnFire.onUp.RemoveAllListeners();
            if (isEnable)
            {
                etcJoyBtnFire.onDown.AddListener(() => { var GInput = GameManager.Instance.GInput; if (null != GInput) { GInput.InputFire(0); } });
                etcJoyBtnFire.onUp.AddListener(() => { var GInput = GameManager.Instance.GInput; if (null != GInput) { GInput.InputFire(1); } });
            }
        }
    }

    // rotation
    protected void doRotationEnable(bool isEnable)
    {
        if (null != etcJoyRotate)
        {
            etcJoyRotate.gameObject.SetActive(isEnable);

            etcJoyRotate.onMoveStart.RemoveAllListeners();
            etcJoyRotate.onMoveEnd.RemoveAllListeners();
            etcJoyRotate.onMove.RemoveAllListeners();
            if (isEnable)
            {
                // The aim stick also fires: touching it starts fire (0) along with rotation, and
                // releasing it stops both (1).
                etcJoyRotate.onMoveStart.AddListener(() => { var GInput = GameManager.Instance.GInput; if (null != GInput) { GInput.InputRotation(Vector3.zero, 0); GInput.InputFire(0); } });
                etcJoyRotate.onMoveEnd.AddListener(() => { var GInput = GameManager.Instance.GInput; if (null != GInput) { GInput.InputRotation(Vector3.zero, 1); GInput.InputFire(1); } });
                etcJoyRotate.onMove.AddListener((Vector2 InDir) => { var GInput = GameManager.Instance.GInput; if (null != GInput) { GInput.InputRotation(InDir, 2); } });
            }
        }
    }

    // weapon thumbs
    protected void doWeaponThumbsEnable(int WeaponID)
    {
        // Thumbnails come in pairs per weapon ID, with the odd index for the button layout and the
        // even index for the aim stick; WeaponID 3 shows index 7 or 6, so the array needs 2 × the
        // highest ID + 2 entries.
        foreach (var aThumb in WeaponThumbs)
        {
            aThumb.gameObject.SetActive(false);
        }

        if (null != etcJoyBtnFire && etcJoyBtnFire.gameObject.activeSelf)
        {
            WeaponThumbs[WeaponID * 2 + 1].gameObject.SetActive(true);          // active odd Thumbs
        }

        if (null != etcJoyRotate && etcJoyRotate.gameObject.activeSelf)
        {
            WeaponThumbs[WeaponID * 2].gameObject.SetActive(true);              // active even Thumbs
        }
    }

    // update move joystick
    protected void doUpdateJoyMove()
    {
        if (null != currPawn && null != currPawn.MoveComp)
        {
            var MoveComp = currPawn.MoveComp;
            // With ModifiedMaxSpeed 5 and CanvasAdjust (2, 1.5), the axis speeds become 10 and
            // 7.5.
            if (modifiedMaxSpeed != MoveComp.ModifiedMaxSpeed)
            {
                float aSpeed = MoveComp.ModifiedMaxSpeed;
                etcJoyMove.axisX.speed = aSpeed * CanvasAdjust.x;
                etcJoyMove.axisY.speed = aSpeed * CanvasAdjust.y;
                modifiedMaxSpeed = aSpeed;
            }
        }
    }

    // update fire button
    protected void doUpdateJoyButton()
    {
        if (null != currPawn && currPawn.IsAlive && IsButtonState)
        {
        }
    }
}
