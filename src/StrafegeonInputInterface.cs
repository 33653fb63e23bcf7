/*
 * Maps the game's input queries onto Unity's legacy Input manager for keyboard and mouse. Movement
 * and aim are recomputed on every property read. Action queries take a GungeonActionType, but only
 * DodgeRoll and Shoot are wired to buttons; every other action, along with the gun-change and
 * interact properties, reports false.
 */
using UnityEngine;

public static class StrafegeonInputInterface
{
    public enum GungeonActionType
    {
        Left,
        Right,
        Up,
        Down,
        AimLeft,
        AimRight,
        AimUp,
        AimDown,
        Shoot,
        DodgeRoll,
        Interact,
        Reload,
        UseItem,
        Map,
        CycleGunUp,
        CycleGunDown,
        CycleItemUp,
        CycleItemDown,
        Keybullet,
        /// <summary>
        /// Pause and DropGun pin the values 19 and 25, which equal their implicit positions; the
        /// members after each one count up from that number.
        /// </summary>
        Pause = 19,
        SelectLeft,
        SelectRight,
        SelectUp,
        SelectDown,
        Cancel,
        DropGun = 25,
        EquipmentMenu,
        Blank,
        GunQuickEquip,
        MenuInteract,
        DropItem,
        MinimapZoomIn,
        MinimapZoomOut
    }

    public static bool IsKeyboardAndMouse()
    {
        // Always reports keyboard and mouse, so callers never take a controller path.
        return true;
    }

    public static Vector2 Move
    {
        get
        {
            Vector2 result = Vector2.zero;

            if (Input.GetButton("Forward/Up"))
                result += new Vector2(0, 1);
            if (Input.GetButton("Backward/Down"))
                result += new Vector2(0, -1);
            if (Input.GetButton("Left"))
                result += new Vector2(-1, 0);
            if (Input.GetButton("Right"))
                result += new Vector2(1, 0);

            // Opposite buttons cancel out to zero. A diagonal such as Up plus Right, (1,1),
            // normalizes to about (0.707, 0.707), so diagonal movement is no faster than straight
            // movement. With nothing held, the zero vector stays zero.
            return result.normalized;
        }
    }

    public static Vector2 Aim
    {
        get
        {
            // Mouse axes give per-frame deltas; both are scaled by the sensitivity from the cached
            // save.
            return new Vector2(Input.GetAxis("Mouse X") * STRAFESave.GetCachedSave().mouseSensitivity, Input.GetAxis("Mouse Y") * STRAFESave.GetCachedSave().mouseSensitivity);

        }
    }

    public static bool StartPressed
    {
        get
        {
            // True on the frame Pause goes down, or on every frame Shoot is held.
            return Input.GetButtonDown("Pause") || Input.GetButton("Shoot");
        }
    }

    public static bool ChangeGunUp
    {
        get
        {
            return false;
        }
    }

    public static bool ChangeGunDown
    {
        get
        {
            return false;
        }
    }

    public static bool Reload
    {
        get
        {
            return Input.GetButton("Reload");
        }
    }

    public static bool Interact
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// True only on the frame the mapped button goes down; dodge roll is bound to the "Secondary"
    /// button.
    /// </summary>
    public static bool GetActionPressedFromType(StrafegeonInputInterface.GungeonActionType type)
    {
        switch (type)
        {
            case StrafegeonInputInterface.GungeonActionType.DodgeRoll:
                return Input.GetButtonDown("Secondary");
            case StrafegeonInputInterface.GungeonActionType.Shoot:
                return Input.GetButtonDown("Shoot");
        }
        // Any action other than DodgeRoll and Shoot falls through to false. The Held and Released
        // methods below use the same mapping and differ only in checking the held state or the
        // frame of release.
        return false;
    }

    public static bool GetActionHeldFromType(StrafegeonInputInterface.GungeonActionType type)
    {
        switch (type)
        {
            case StrafegeonInputInterface.GungeonActionType.DodgeRoll:
                return Input.GetButton("Secondary");
            case StrafegeonInputInterface.GungeonActionType.Shoot:
                return Input.GetButton("Shoot");
        }
        return false;
    }

    public static bool GetActionReleasedFromType(StrafegeonInputInterface.GungeonActionType type)
    {
        switch (type)
        {
            case StrafegeonInputInterface.GungeonActionType.DodgeRoll:
                return Input.GetButtonUp("Secondary");
            case StrafegeonInputInterface.GungeonActionType.Shoot:
                return Input.GetButtonUp("Shoot");
        }
        return false;
    }
}
