/*
 * Lists game modes, logo, menu, battle and credit, numbered from zero.
 */
using UnityEngine;
public enum ModeState
{
	Logo,
	Menu,
	Battle,
    Credit,
}
