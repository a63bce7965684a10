/*
 * Direction choices for panel transitions, plus a result-panel button callback type.
 */
using UnityEngine;

public enum GUIPanelTransition
{
	NONE,
	LEFT,
	RIGHT,
	UP,
	DOWN
}

public delegate bool GUIResultPanelButtonPressed( GUIResultPanel iGUIResultPanel, Transform iTransform );
