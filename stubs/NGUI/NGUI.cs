// Stand-in for the NGUI plug-in: the button message, the sprite name and the tweens that
// GUIController plays. A tween runs from where it stands towards `to` (or back to `from`) over its
// duration, then sends callWhenFinished to eventReceiver.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	/// <summary>A click sends functionName to target with this button's GameObject.</summary>
	void OnClick()
	{
		target.SendMessage(functionName, gameObject);
	}
}

public class UISprite : MonoBehaviour
{
	public string spriteName;
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public Vector3 from, to;
	public GameObject eventReceiver;
	public string callWhenFinished;
	Vector3 start, end;
	float elapsed = -1;

	protected abstract Vector3 value { get; set; }

	public void Play(bool forward)
	{
		start = value;
		end = forward ? to : from;
		elapsed = 0;
	}

	void Update()
	{
		if (elapsed < 0)
			return;
		elapsed += Time.deltaTime;
		value = Vector3.Lerp(start, end, elapsed / duration);
		if (elapsed >= duration)
		{
			elapsed = -1;
			if (eventReceiver && callWhenFinished != null)
				eventReceiver.SendMessage(callWhenFinished, this);
		}
	}
}

public class TweenPosition : UITweener
{
	protected override Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}
}

public class TweenScale : UITweener
{
	protected override Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}
}

public class TweenRotation : UITweener
{
	protected override Vector3 value
	{
		get { return transform.localEulerAngles; }
		set { transform.localEulerAngles = value; }
	}
}
