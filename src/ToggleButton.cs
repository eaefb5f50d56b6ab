/*
 * Makes a Toggle keep its pressed colour while it is on by swapping between two colour blocks
 * captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{
	public Toggle m_Toggle;
	private ColorBlock m_SelectedColorBlock;
	private ColorBlock m_NormalColorBlock;

	// Use this for initialization
	void Awake ()
	{
		m_NormalColorBlock = m_Toggle.colors;
		m_SelectedColorBlock = m_Toggle.colors;
		// The selected block uses pressedColor for its normal and highlighted states.
		m_SelectedColorBlock.normalColor = m_SelectedColorBlock.pressedColor;
		m_SelectedColorBlock.highlightedColor = m_SelectedColorBlock.pressedColor;
	}
	
	public void OnValueChanged(){
		// Reads isOn instead of taking an argument, so the method takes no parameters.
		if (m_Toggle.isOn) {
			m_Toggle.colors = m_SelectedColorBlock;
		} else {
			m_Toggle.colors = m_NormalColorBlock;
		}
	}
}
