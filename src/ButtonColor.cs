/*
 * Colours a touch button's graphic by how far the button is pushed: idleColor at rest, shading
 * toward activeColor as the value grows either way, and fully activeColor while it is tapped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonColor : MonoBehaviour
{
	[SerializeField] private Color idleColor = Color.white;
	[SerializeField] private Color activeColor = Color.cyan;

	private Graphic graphic;

	void Awake()
	{
		graphic = GetComponent<Graphic>();
	}

	public void ChangeColor(float value, bool tabed)
	{
		graphic.color = tabed ? activeColor : Color.Lerp(idleColor, activeColor, Mathf.Abs(value));
	}
}
