/*
 * Drives a four-screen immediate-mode GUI demo (logo, menu, battle, credits) through an
 * FsmLitFactory keyed by ModeState. BuildFSM assigns an enter, update and exit callback to each
 * state. Start builds the machine and starts it in Logo, Update forwards every frame, and
 * OnApplicationQuit ends it. Each enter callback adds that screen's drawing method to onGUIAction
 * and the matching exit callback removes it, so OnGUI draws whatever handlers are subscribed at
 * the time. Buttons request transitions through ChangeState.
 */
using UnityEngine;
using System;
using Summoner;

public class FSMDemo : MonoBehaviour
{
    FsmLitFactory<ModeState> _modeState;
    /// <summary>
    /// Multicast list of the drawing methods for the active screen; it stays null until an enter
    /// callback subscribes one.
    /// </summary>
    private event Action onGUIAction = null;
	/// <summary>
	/// Click count shown on the battle screen; OnEndBattle resets it, so each new battle starts at
	/// zero.
	/// </summary>
	private int _score = 0;

    void BuildFSM()
    {
        _modeState = new FsmLitFactory<ModeState> ();
        _modeState [ModeState.Logo].onEnterAction = OnEnterLogo;
        _modeState [ModeState.Logo].onUpdateAction = OnUpdateLogo;
        _modeState [ModeState.Logo].onExitAction = OnEndLogo;
        _modeState [ModeState.Menu].onEnterAction = OnEnterMenu;
        _modeState [ModeState.Menu].onUpdateAction = OnUpdateMenu;
        _modeState [ModeState.Menu].onExitAction = OnEndMenu;
        _modeState [ModeState.Battle].onEnterAction = OnEnterBattle;
        _modeState [ModeState.Battle].onUpdateAction = OnUpdateBattle;
        _modeState [ModeState.Battle].onExitAction = OnEndBattle;
        _modeState [ModeState.Credit].onEnterAction = OnEnterCredit;
        _modeState [ModeState.Credit].onUpdateAction = OnUpdateCredit;
        _modeState [ModeState.Credit].onExitAction = OnEndCredit;
    }

    void OnEnterLogo()
    {
        // Paired with the removal in OnEndLogo; if the add and remove fall out of step, the logo
        // button would draw twice or never go away. The other screens follow the same pattern.
        onGUIAction += OnLogoUI;
    }

    void OnUpdateLogo()
    {
        
    }

    void OnEndLogo()
    {
        onGUIAction -= OnLogoUI;
    }


    void OnEnterMenu()
    {
        onGUIAction += OnMenuUI;
    }

    void OnUpdateMenu()
    {

    }

    void OnEndMenu()
    {
        onGUIAction -= OnMenuUI;
    }

    void OnEnterBattle()
    {
        onGUIAction += OnBattleUI;
    }

    void OnUpdateBattle()
    {

    }

    void OnEndBattle()
    {
        onGUIAction -= OnBattleUI;
		_score = 0;
    }

    void OnEnterCredit()
    {
        onGUIAction += OnCreditUI;
    }

    void OnUpdateCredit()
    {

    }

    void OnEndCredit()
    {
        onGUIAction -= OnCreditUI;
    }

    void OnLogoUI()
    {
        if(GUI.Button(new Rect(Screen.width / 2 - 180, Screen.height / 2 - 120, 360, 120), "Welcome to the manually fsm test !"))
        {
            ChangeState (ModeState.Menu);
        }
    }

    void OnMenuUI()
    {
        // Both menu buttons are 200x60 and centred horizontally; the -30 centres a button
        // vertically and the -45/+45 offsets set their tops 90 pixels apart. For example, on a
        // 1080-high screen the tops are at 465 and 555, which leaves a 30-pixel gap.
        if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 30 - 45, 200, 60), "Start"))
        {
            ChangeState (ModeState.Battle);
        }
        if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 30 + 45, 200, 60), "Credit"))
        {
            ChangeState (ModeState.Credit);
        }
    }

    void OnBattleUI()
    {
        if(GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 30, 200, 60), "Click to add score: " + _score))
        {
			_score++;
        }
        // Anchored to the bottom-left corner: y = Screen.height - 60 keeps the whole 60-pixel
        // button on screen.
        if(GUI.Button(new Rect(0, Screen.height - 60, 200, 60), "Back"))
        {
            ChangeState (ModeState.Menu);
        }
    }

    void OnCreditUI()
    {
		GUI.Box(new Rect(Screen.width / 2 - 180, Screen.height / 2 - 120, 360, 120), "Artister : me\nDesigner : me\nProgrammer : me\nThank you for downloading this !");
        if(GUI.Button(new Rect(0, Screen.height - 60, 200, 60), "Back"))
        {
            ChangeState (ModeState.Menu);
        }
    }

    void ChangeState(ModeState state)
    {
        _modeState.ChangeState (state);
    }

    void Start()
    {
        // BuildFSM must run before Start so every state has its callbacks assigned when Logo is
        // entered.
        BuildFSM ();
        _modeState.Start (ModeState.Logo);
    }

    void Update()
    {
        _modeState.Update ();
    }

    void OnApplicationQuit()
    {
        _modeState.End ();
    }

    void OnGUI()
    {
        // The null check is needed because invoking an event that has no subscribers would throw.
        if(onGUIAction != null)
        {
            onGUIAction ();
        }
    }
}
