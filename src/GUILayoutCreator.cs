/*
 * Places five draggable on-screen control buttons using one of the per-device layout presets, lets
 * four of them be grown or shrunk in steps, and stores the arrangement in preferences. Awake picks
 * the preset index from the tablet check, and every other method reads guilayouts through that
 * index. Init must come after Awake; it places buttons from stored values or from the preset.
 * CalculateCollidersAndSaveButtonsPositions either copies the preset collider boxes or rebuilds
 * them by clipping each overlapping pair at its midpoint. It then writes position, scale and
 * collider data for each button and sets the flag that makes later Init calls read from
 * preferences.
 */
using System;
using UnityEngine;

public class GUILayoutCreator : MonoBehaviour
{
    /// <summary>
    /// Each button's GameObject name is part of its preference keys, so two buttons with the same
    /// name would overwrite each other's saved values.
    /// </summary>
    public DraggButton arrowLeft;
    public DraggButton arrowRight;
    public DraggButton attack;
    public DraggButton jump;
    public DraggButton slowDownperk;
    public DraggButton illegalZone;

    /// <summary>
    /// A scratch transform that CheckCollision moves to the midpoint of each overlapping pair;
    /// after a run it holds the midpoint of the last overlapping pair.
    /// </summary>
    public Transform centerPoint;
    /// <summary>
    /// Indexed by DEVICE_LAYOUT_INDEX: entry 0 for non-tablet devices, entry 1 for tablets. A
    /// tablet therefore needs at least two entries, or every lookup throws
    /// IndexOutOfRangeException.
    /// </summary>
    public MainGUILayout[] guilayouts;

    public Button buttonPlusSize;
    public Button buttonMinusSize;

    private InputController inputController;
    /// <summary>
    /// Set only in Awake and read by every other method.
    /// </summary>
    private int DEVICE_LAYOUT_INDEX;

    void Awake()
    {
        if (ConditionalCompile.IsTablet) DEVICE_LAYOUT_INDEX = 1;
        else DEVICE_LAYOUT_INDEX = 0;

        // Subscribed in Awake, so the size buttons respond even before Init has applied the preset
        // scales.
        buttonPlusSize.clicked += OnButtonPlusSizeClicked;
        buttonMinusSize.clicked += OnButtonMinusSizeClicked;
    }

    private void OnButtonPlusSizeClicked(object sender, EventArgs args)
    {
        // Only arrowLeft's current-to-preset x ratio is tested. Each of the four buttons then
        // grows by 10% of its own preset scale, so they keep their relative sizes as long as they
        // started from the presets; slowDownperk is not resized. Example with a preset x of 1.0:
        // clicks pass at ratios 1.0 through 1.9, so growth stops near 2.0.
        if (arrowLeft.transform.localScale.x / guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.x < 2.0f)
        {
            arrowLeft.transform.localScale += guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale * 0.1f;
            arrowRight.transform.localScale += guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale * 0.1f;
            attack.transform.localScale += guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale * 0.1f;
            jump.transform.localScale += guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale * 0.1f;
        }
    }

    private void OnButtonMinusSizeClicked(object sender, EventArgs args)
    {
        // Mirrors the plus handler. From a preset x of 1.0 the test passes at 1.0, 0.9 and 0.8, so
        // shrinking stops near 0.7 of the preset.
        if (arrowLeft.transform.localScale.x / guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.x > 0.7f)
        {
            arrowLeft.transform.localScale -= guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale * 0.1f;
            arrowRight.transform.localScale -= guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale * 0.1f;
            attack.transform.localScale -= guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale * 0.1f;
            jump.transform.localScale -= guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale * 0.1f;
        }
    }
    /// <summary>
    /// Must run after Awake, because InitButtons reads the layout index that Awake chooses.
    /// </summary>
    public void Init()
    {
        InitButtons(DEVICE_LAYOUT_INDEX);
    }

    /// <summary>
    /// Applies preset scales first, then resets every collider to a zero center and the minimal
    /// GConst size, whichever branch follows. When saved values exist, LoadButtonFromPref
    /// overwrites both position and scale; otherwise the preset positions are used.
    /// </summary>
    private void InitButtons(int layoutIndex )
    {
        arrowLeft.transform.localScale = guilayouts[layoutIndex].ArrowLeftLocalScale;
        arrowRight.transform.localScale = guilayouts[layoutIndex].ArrowRightLocalScale;
        attack.transform.localScale = guilayouts[layoutIndex].AttackButtonLocalScale;
        jump.transform.localScale = guilayouts[layoutIndex].JumpButtonLocalScale;
        slowDownperk.transform.localScale = guilayouts[layoutIndex].PerkButtonLocalScale;

        ((BoxCollider)arrowLeft.collider).center = Vector3.zero;
        ((BoxCollider)arrowRight.collider).center = Vector3.zero;
        ((BoxCollider)attack.collider).center = Vector3.zero;
        ((BoxCollider)jump.collider).center = Vector3.zero;
        ((BoxCollider)slowDownperk.collider).center = Vector3.zero;

        ((BoxCollider)arrowLeft.collider).size = GConst.GUI_MIN_COL_SIZE;
        ((BoxCollider)arrowRight.collider).size = GConst.GUI_MIN_COL_SIZE;
        ((BoxCollider)attack.collider).size = GConst.GUI_MIN_COL_SIZE;
        ((BoxCollider)jump.collider).size = GConst.GUI_MIN_COL_SIZE;
        ((BoxCollider)slowDownperk.collider).size = GConst.GUI_MIN_COL_SIZE;
  
        // This flag is set to true only by CalculateCollidersAndSaveButtonsPositions; false is
        // passed as the default for a key that was never written.
        if (PrefsWriter.GetValue("rebel at device", false))
        {
            LoadButtonFromPref(attack);
            LoadButtonFromPref(jump);
            LoadButtonFromPref(arrowLeft);
            LoadButtonFromPref(arrowRight);
            LoadButtonFromPref(slowDownperk);
        }
        else
        {

            // No saved arrangement: put every button at the preset position for this device.
            arrowLeft.transform.localPosition = guilayouts[layoutIndex].ArrowLeftLocalPosition;
            arrowRight.transform.localPosition = guilayouts[layoutIndex].ArrowRightLocalPosition;
            attack.transform.localPosition = guilayouts[layoutIndex].AttackButtonLocalPosition;
            jump.transform.localPosition = guilayouts[layoutIndex].JumpButtonLocalPosition;
            slowDownperk.transform.localPosition = guilayouts[layoutIndex].PerkButtonLocalPosition;
        }
    }

    /// <summary>
    /// Restores preset position, scale and GoodPosition for each button. It reads only guilayouts
    /// and no stored preferences. It also leaves the saved flag alone, so the next Init still loads
    /// whatever was last saved.
    /// </summary>
    public void LoadDefaultButtonPosFromPref()
    {
        arrowLeft.transform.localPosition = guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition;
        arrowLeft.transform.localScale = guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale;
        arrowLeft.GoodPosition = guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition;

        arrowRight.transform.localPosition = guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition;
        arrowRight.transform.localScale = guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale;
        arrowRight.GoodPosition =       guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition;
             
        attack.transform.localPosition = guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition;
        attack.transform.localScale = guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale;
        attack.GoodPosition =           guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition;
              
        jump.transform.localPosition = guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition;
        jump.transform.localScale = guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale;
        jump.GoodPosition =         guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition;

        slowDownperk.transform.localPosition =    guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition;
        slowDownperk.GoodPosition =             guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition;
    }

    /// <summary>
    /// Keys are "guiLocalPos" or "guiLocalScale", then the GameObject name, then an axis letter.
    /// This matches what SaveButtonToPref writes using the transform name, which in Unity is the
    /// same string. Each read passes the matching preset component as the default value for that
    /// axis.
    /// </summary>
    private void LoadButtonFromPref(DraggButton draggButton)
    {
        // A button that matches none of the five fields keeps these zeros, so it gets a zero
        // position and a zero scale.
        float x = 0;
        float y = 0;
        float z = 0;

        // Buttons are matched by reference, so the argument must be one of the five serialized
        // fields.
        if (draggButton == attack)
        {
            x = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition.x);
            y = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition.y);
            z = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition.z);
        }

        else if (draggButton == jump)
        {
            x = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition.x);
            y = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition.y);
            z = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition.z);
        }

        else if (draggButton == arrowLeft)
        {
            x = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition.x);
            y = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition.y);
            z = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition.z);
        }

        else if (draggButton == arrowRight)
        {
            x = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition.x);
            y = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition.y);
            z = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition.z);
        }
        
        else if (draggButton == slowDownperk)
        {
            x = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition.x);
            y = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition.y);
            z = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition.z);
        }

        // Position is applied before the same x, y and z locals are reused for the scale reads.
        draggButton.transform.localPosition = new Vector3(x, y, z);

        if (draggButton == attack)
        {
            x = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale.x);
            y = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale.y);
            z = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale.z);
        }

        else if (draggButton == jump)
        {
            x = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale.x);
            y = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale.y);
            z = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale.z);
        }

        else if (draggButton == arrowLeft)
        {
            x = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.x);
            y = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.y);
            z = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.z);
        }

        else if (draggButton == arrowRight)
        {
            x = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale.x);
            y = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale.y);
            z = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale.z);
        }
        
        else if (draggButton == slowDownperk)
        {
            x = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalScale.x);
            y = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalScale.x);
            z = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalScale.x);
        }

        draggButton.transform.localScale = new Vector3(x, y, z);
    }

    /// <summary>
    /// Collider shapes are settled before SaveButtonToPref runs, so the saved collider center and
    /// size are the new ones. The flag is written only after all five buttons are stored.
    /// </summary>
    public void CalculateCollidersAndSaveButtonsPositions()
    {
        // Buttons sitting at the presets reuse the preset collider boxes instead of being
        // recalculated.
        if (!ButtonsInDefaultPosition())
        {
            CalculateColliders();
        }
        else
        {
            ReadDefaultColliders();
        }

        SaveButtonToPref(attack.transform);
        SaveButtonToPref(jump.transform);
        SaveButtonToPref(arrowLeft.transform);
        SaveButtonToPref(arrowRight.transform);
        SaveButtonToPref(slowDownperk.transform);

        PrefsWriter.SetValue("rebel at device", true);
    }

    /// <summary>
    /// Copies the preset collider size and center for all five buttons, replacing any clipping left
    /// by an earlier CalculateColliders.
    /// </summary>
    private void ReadDefaultColliders()
    {
        ((BoxCollider)arrowLeft.collider).size = guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftColliderSize;
        ((BoxCollider)arrowRight.collider).size = guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightColliderSize;
        ((BoxCollider)attack.collider).size = guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonColliderSize;
        ((BoxCollider)jump.collider).size = guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonColliderSize;
        ((BoxCollider)slowDownperk.collider).size = guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonColliderSize;

        ((BoxCollider)arrowLeft.collider).center = guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftColliderCenter;
        ((BoxCollider)arrowRight.collider).center = guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightColliderCenter;
        ((BoxCollider)attack.collider).center = guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonColliderCenter;
        ((BoxCollider)jump.collider).center = guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonColliderCenter;
        ((BoxCollider)slowDownperk.collider).center = guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonColliderCenter;
    }

    /// <summary>
    /// Unity's Vector3 == treats vectors within a very small distance as equal, so float drift from
    /// a plus click followed by a minus click still counts as the preset. Any single mismatch makes
    /// this return false.
    /// </summary>
    private bool ButtonsInDefaultPosition()
    {
        if (
            arrowLeft.transform.localPosition == guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition &&
            arrowRight.transform.localPosition == guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition &&
            attack.transform.localPosition == guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition &&
            jump.transform.localPosition == guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition &&

            arrowLeft.transform.localScale == guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale &&
            arrowRight.transform.localScale == guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale &&
            attack.transform.localScale == guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale &&
            jump.transform.localScale == guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale &&

            slowDownperk.transform.localPosition == guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition
            )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs in four stages: rescale the base collider size against each button's enlargement, reset
    /// the extends, clip every overlapping pair, then rebuild the colliders from the extends and
    /// pad them.
    /// </summary>
    private void CalculateColliders()
    {
        // This order fixes which button is draggButton1 in each pair test.
        DraggButton[] draggButtons = new DraggButton[5] { arrowLeft, arrowRight, jump, attack, slowDownperk };
        Vector3 defaultColliderSize = Vector3.zero;
        // Only indices 0 and 1 have a size. Any other index logs an error and leaves the base size
        // at zero.
        switch (DEVICE_LAYOUT_INDEX)
        {
            case 0:         // small
                defaultColliderSize = GConst.GUI_DEFAULT_COL_SIZE_SMALL;
                break;

            case 1:         // large
                defaultColliderSize = GConst.GUI_DEFAULT_COL_SIZE_LARGE;
                break;
            default:
                DebugMuffin.LogError("Collider Calculation: Unknown device index");
                break;
        }

        ((BoxCollider)arrowLeft.collider).size = defaultColliderSize *
            (guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.x / arrowLeft.transform.localScale.x);
        ((BoxCollider)arrowRight.collider).size = defaultColliderSize * 
            (guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale.x / arrowRight.transform.localScale.x);
        ((BoxCollider)attack.collider).size = defaultColliderSize *
           (guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale.x / attack.transform.localScale.x);
        ((BoxCollider)jump.collider).size = defaultColliderSize *
           (guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale.x / jump.transform.localScale.x);

        // The sizes just set are multiplied by preset scale divided by current scale, because a
        // BoxCollider's size is in local space. With a preset x of 1 and a current x of 2 the
        // local size is halved, so the world-space box keeps the base size. Extends are reset here
        // so clipping from an earlier run does not carry over.
        foreach (var b in draggButtons)
        {
            b.ResetExtends();
        }

        // With five buttons this tests the 10 unordered pairs, each once: i runs from 0 to 3 and j
        // from i+1 to 4.
        for (int i = 0; i < draggButtons.Length - 1; i++)
        {
            for (int j = i + 1; j < draggButtons.Length; j++)
            {
                CheckCollision(draggButtons[i], draggButtons[j]);
            }
        }

        // Rebuilds the colliders from the clipped extends, passing each button's preset scale.
        arrowLeft.CreateColliderAfterExtends(guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale);
        arrowRight.CreateColliderAfterExtends(guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale);
        jump.CreateColliderAfterExtends(guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale);
        attack.CreateColliderAfterExtends(guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale);
        // Every collider, slowDownperk's included, is then enlarged by 0.5 local units on each
        // axis.
        foreach (var b in draggButtons)
        {
            ((BoxCollider)b.collider).size += Vector3.one * 0.5f;
        }
    }

    /// <summary>
    /// Compares world-space bounding boxes; pairs that do not overlap are left untouched. For an
    /// overlapping pair, the split axis is x when the buttons are farther apart horizontally than
    /// vertically, and y otherwise. The facing limits of both buttons are then pulled to their
    /// shared midpoint.
    /// </summary>
    private void CheckCollision(DraggButton draggButton1, DraggButton draggButton2)
    {
        if (draggButton1.ButtonCollider.bounds.Intersects(draggButton2.ButtonCollider.bounds))
        {
            float deltaX = Mathf.Abs(draggButton1.transform.position.x - draggButton2.transform.position.x);
            float deltaY = Mathf.Abs(draggButton1.transform.position.y - draggButton2.transform.position.y);

            // centerPoint only holds the midpoint in world space.
            centerPoint.transform.position = (draggButton1.transform.position + draggButton2.transform.position)/2;

            // Converted into each button's own frame because the extends are per button. Example,
            // with unit scale and no rotation: button1 at world x 0 and button2 at x 4 give
            // centerInButton1.x of 2 and centerInButton2.x of -2.
            Vector3 centerInButton1 = draggButton1.transform.InverseTransformPoint(centerPoint.transform.position);
            Vector3 centerInButton2 = draggButton2.transform.InverseTransformPoint(centerPoint.transform.position);

            // Equal x falls to the else branch, so button1 is then treated as the right-hand
            // button.
            if (draggButton1.transform.position.x < draggButton2.transform.position.x)
            {
                if (draggButton1.transform.position.y < draggButton2.transform.position.y)
                {
                    // если кнопки выше\ниже друг друга, 
                        // то точка пересечения должна находиться по центру !по текуще координате y 
                    // в остальных случаях - в центре !по текущей координате x
                    if (deltaX > deltaY)
                    {
                        // Button1 is left of and below button2: the x split caps button1's right
                        // side and raises button2's left side. Min and Max only ever tighten a
                        // limit, so a button clipped by several neighbours keeps the nearest cut.
                        Vector3 newVector1 = draggButton1.MaxExtends;
                        Vector3 newVector2 = draggButton2.MinExtends;

                        draggButton1.MaxExtends = new Vector3(Mathf.Min(centerInButton1.x, newVector1.x), newVector1.y, newVector1.z);
                        draggButton2.MinExtends = new Vector3(Mathf.Max(centerInButton2.x, newVector2.x), newVector2.y, newVector2.z);

                    }
                    else
                    {
                        // Mostly vertical with button1 lower: its top (max y) is capped and
                        // button2's bottom (min y) is raised.
                        Vector3 newVector1 = draggButton1.MaxExtends;
                        Vector3 newVector2 = draggButton2.MinExtends;

                        draggButton1.MaxExtends = new Vector3(newVector1.x, Mathf.Min(centerInButton1.y, newVector1.y), newVector1.z);
                        draggButton2.MinExtends = new Vector3(newVector2.x, Mathf.Max(centerInButton2.y, newVector2.y), newVector2.z);
                    }
                }
                else
                {
                    // Equal y also lands here. In the example above, deltaX 4 is greater than
                    // deltaY 0, so button1's max x becomes min(2, previous) and button2's min x
                    // becomes max(-2, previous).
                    if (deltaX > deltaY)
                    {
                        Vector3 newVector1 = draggButton1.MaxExtends;
                        Vector3 newVector2 = draggButton2.MinExtends;

                        draggButton1.MaxExtends = new Vector3(Mathf.Min(centerInButton1.x, newVector1.x), newVector1.y, newVector1.z);
                        draggButton2.MinExtends = new Vector3(Mathf.Max(centerInButton2.x, newVector2.x), newVector2.y, newVector2.z);
                    }
                    else
                    {
                        // Button1 is at or above button2, so the roles flip: button1's min y rises
                        // and button2's max y is capped.
                        Vector3 newVector1 = draggButton1.MinExtends;
                        Vector3 newVector2 = draggButton2.MaxExtends;

                        draggButton1.MinExtends = new Vector3(newVector1.x, Mathf.Max(centerInButton1.y, newVector1.y), newVector1.z);
                        draggButton2.MaxExtends = new Vector3(newVector2.x, Mathf.Min(centerInButton2.y, newVector2.y), newVector2.z);
                    }
                }

            }
            else
            {
                // Button1 is right of or level with button2, and below it.
                if (draggButton1.transform.position.y < draggButton2.transform.position.y)
                {
                    if (deltaX > deltaY)
                    {
                        // Horizontal split with button1 on the right: its min x rises and
                        // button2's max x falls.
                        Vector3 newVector1 = draggButton1.MinExtends;
                        Vector3 newVector2 = draggButton2.MaxExtends;
                        draggButton1.MinExtends = new Vector3(Mathf.Max(centerInButton1.x, newVector1.x), newVector1.y, newVector1.z);
                        draggButton2.MaxExtends = new Vector3(Mathf.Min(centerInButton2.x, newVector2.x), newVector2.y, newVector2.z);
                    }
                    else
                    {
                        // Vertical split with button1 lower: the same update as in the left-hand
                        // case.
                        Vector3 newVector1 = draggButton1.MaxExtends;
                        Vector3 newVector2 = draggButton2.MinExtends;

                        draggButton1.MaxExtends = new Vector3(newVector1.x, Mathf.Min(centerInButton1.y, newVector1.y), newVector1.z);
                        draggButton2.MinExtends = new Vector3(newVector2.x, Mathf.Max(centerInButton2.y, newVector2.y), newVector2.z);
                    }
                }
                else
                {
                    // Button1 is right of or level with button2, and at or above it.
                    if (deltaX > deltaY)
                    {
                        Vector3 newVector1 = draggButton1.MinExtends;
                        Vector3 newVector2 = draggButton2.MaxExtends;
                        draggButton1.MinExtends = new Vector3(Mathf.Max(centerInButton1.x, newVector1.x), newVector1.y, newVector1.z);
                        draggButton2.MaxExtends = new Vector3(Mathf.Min(centerInButton2.x, newVector2.x), newVector2.y, newVector2.z);
                    }
                    else
                    {
                        // Vertical split with button1 upper: its min y rises and button2's max y
                        // falls.
                        Vector3 newVector1 = draggButton1.MinExtends;
                        Vector3 newVector2 = draggButton2.MaxExtends;

                        draggButton1.MinExtends = new Vector3(newVector1.x, Mathf.Max(centerInButton1.y, newVector1.y), newVector1.z);
                        draggButton2.MaxExtends = new Vector3(newVector2.x, Mathf.Min(centerInButton2.y, newVector2.y), newVector2.z);
                    }
                }

            }
            
        }
    }


    /// <summary>
    /// Writes 12 floats per button: local position, local scale, collider center and collider size.
    /// Each key is a prefix, then the transform name, then an axis letter. The casts need a
    /// BoxCollider: any other collider type throws InvalidCastException, and a missing collider
    /// throws NullReferenceException.
    /// </summary>
    private void SaveButtonToPref(Transform buttonTransform)
    {
        PrefsWriter.SetValue("guiLocalPos" + buttonTransform.name + "X", buttonTransform.localPosition.x);
        PrefsWriter.SetValue("guiLocalPos" + buttonTransform.name + "Y", buttonTransform.localPosition.y);
        PrefsWriter.SetValue("guiLocalPos" + buttonTransform.name + "Z", buttonTransform.localPosition.z);

        PrefsWriter.SetValue("guiLocalScale" + buttonTransform.name + "X", buttonTransform.localScale.x);
        PrefsWriter.SetValue("guiLocalScale" + buttonTransform.name + "Y", buttonTransform.localScale.y);
        PrefsWriter.SetValue("guiLocalScale" + buttonTransform.name + "Z", buttonTransform.localScale.z);

        PrefsWriter.SetValue("guiColCetner" + buttonTransform.name + "X", ((BoxCollider)buttonTransform.collider).center.x);
        PrefsWriter.SetValue("guiColCetner" + buttonTransform.name + "Y", ((BoxCollider)buttonTransform.collider).center.y);
        PrefsWriter.SetValue("guiColCetner" + buttonTransform.name + "Z", ((BoxCollider)buttonTransform.collider).center.z);

        PrefsWriter.SetValue("guiColSize" + buttonTransform.name + "X", ((BoxCollider)buttonTransform.collider).size.x);
        PrefsWriter.SetValue("guiColSize" + buttonTransform.name + "Y", ((BoxCollider)buttonTransform.collider).size.y);
        PrefsWriter.SetValue("guiColSize" + buttonTransform.name + "Z", ((BoxCollider)buttonTransform.collider).size.z);
    }
}
