// Stand-in for vp_FPInput (UFPS): turns the keys, buttons and mouse of UnityEngine.Input into the player's events (move, look, jump, attack, reload, weapon switching, interaction).
using UnityEngine;

public class vp_FPInput : vp_Component
{
	public Vector2 MouseLookSensitivity = new Vector2(5.0f, 5.0f);
	public int MouseLookSmoothSteps = 10;
	public float MouseLookSmoothWeight = 0.5f;
	public bool MouseLookAcceleration = false;
	public float MouseLookAccelerationThreshold = 0.4f;
	public bool MouseLookInvert = false;
	public bool AllowGameplayInput = true;
	public bool AllowMouseLook = true;
	public bool AllowJump = true;
	public bool AllowInteract = true;
	public bool ForceCursor = false;
	public bool MouseCursorForced = false;
	public bool MouseCursorZones = false;

	protected Vector2 m_MoveVector = Vector2.zero;
	protected Vector2 m_MouseLookSmoothMove = Vector2.zero;
	protected Vector2 m_MouseLookRawMove = Vector2.zero;
	protected Vector2 m_CurrentMouseLook = Vector2.zero;

	protected vp_FPPlayerEventHandler m_Player;
	public vp_FPPlayerEventHandler Player { get { if (m_Player == null && EventHandler != null) m_Player = EventHandler as vp_FPPlayerEventHandler; return m_Player; } }

	protected override void Update()
	{
		base.Update();
		if (Player == null) return;
		InputInteract();
		InputMove();
		InputRun();
		InputJump();
		InputCrouch();
		InputAttack();
		InputReload();
		InputSetWeapon();
		UpdateCursorLock();
	}

	protected virtual void InputInteract()
	{
		if (!AllowInteract) return;
		if (vp_Input.GetButtonDown("Interact")) Player.Interact.TryStart();
		else Player.Interact.TryStop();
	}

	protected virtual void InputMove()
	{
		if (!AllowGameplayInput) { Player.InputMoveVector.Set(Vector2.zero); return; }
		Player.InputMoveVector.Set(new Vector2(vp_Input.GetAxisRaw("Horizontal"), vp_Input.GetAxisRaw("Vertical")));
	}

	protected virtual void InputRun()
	{
		if (AllowGameplayInput && vp_Input.GetButton("Run")) Player.Run.TryStart();
		else Player.Run.TryStop();
	}

	protected virtual void InputJump()
	{
		if (AllowGameplayInput && AllowJump && vp_Input.GetButton("Jump")) Player.Jump.TryStart();
		else Player.Jump.Stop();
	}

	protected virtual void InputCrouch()
	{
		if (AllowGameplayInput && vp_Input.GetButton("Crouch")) Player.Crouch.TryStart();
		else Player.Crouch.TryStop();
	}

	protected virtual void InputAttack()
	{
		// the game binds its fire action as "Shoot"
		if (AllowGameplayInput && vp_Input.GetButton("Shoot")) Player.Attack.TryStart();
		else Player.Attack.TryStop();
		if (AllowGameplayInput && vp_Input.GetButton("Secondary")) Player.Attack2.TryStart();
		else Player.Attack2.TryStop();
	}

	protected virtual void InputReload()
	{
		if (AllowGameplayInput && vp_Input.GetButtonDown("Reload")) Player.Reload.TryStart();
	}

	protected virtual void InputSetWeapon()
	{
		if (!AllowGameplayInput) return;
		if (vp_Input.GetButtonDown("SetPrevWeapon")) Player.SetPrevWeapon.Try();
		if (vp_Input.GetButtonDown("SetNextWeapon")) Player.SetNextWeapon.Try();
		for (int i = 1; i <= 9; i++)
			if (Input.GetKeyDown(KeyCode.Alpha0 + i)) Player.SetWeapon.TryStart(i);
		if (vp_Input.GetButtonDown("ClearWeapon")) Player.SetWeapon.TryStart(0);
	}

	protected virtual void UpdateCursorLock()
	{
		bool locked = !ForceCursor && !MouseCursorForced && AllowGameplayInput;
		Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
		Cursor.visible = !locked;
	}

	protected virtual Vector2 GetMouseLook()
	{
		if (!AllowMouseLook || !AllowGameplayInput) return Vector2.zero;
		m_MouseLookRawMove = new Vector2(vp_Input.GetAxisRaw("Mouse X"), vp_Input.GetAxisRaw("Mouse Y"));
		// Smoothing here is one blend toward the raw axis per call (weight 0.5 gives a factor of
		// 0.75), and MouseLookSmoothSteps only switches it off at 1 or less; UFPS instead averages
		// a buffer of recent frames. MouseLookAcceleration and its threshold are never read in
		// this stub, unlike UFPS, which boosts fast mouse movement with them.
		m_MouseLookSmoothMove = Vector2.Lerp(m_MouseLookSmoothMove, m_MouseLookRawMove, MouseLookSmoothSteps <= 1 ? 1.0f : 1.0f - MouseLookSmoothWeight * 0.5f);
		m_CurrentMouseLook = Vector2.Scale(m_MouseLookSmoothMove, MouseLookSensitivity);
		if (MouseLookInvert) m_CurrentMouseLook.y = -m_CurrentMouseLook.y;
		return m_CurrentMouseLook;
	}

	protected virtual Vector2 GetMouseLookRaw()
	{
		if (!AllowMouseLook || !AllowGameplayInput) return Vector2.zero;
		return new Vector2(vp_Input.GetAxisRaw("Mouse X"), vp_Input.GetAxisRaw("Mouse Y"));
	}

	protected virtual Vector2 OnValue_InputSmoothLook { get { return GetMouseLook(); } }
	protected virtual Vector2 OnValue_InputRawLook { get { return GetMouseLookRaw(); } }
	protected virtual bool OnValue_AllowGameplayInput { get { return AllowGameplayInput; } set { AllowGameplayInput = value; } }
}
