/*
 * Holds the last gesture type reported by touch areas, starting as NONE, for SpriteManager to
 * read.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour 
{
	private TouchArea.TouchType currentTouch = TouchArea.TouchType.NONE;
	
	public void setNewTouchType(TouchArea.TouchType touch)
	{
		currentTouch = touch;
	}
	
	public TouchArea.TouchType getCurrentTouch()
	{
		return currentTouch;
	}
}
