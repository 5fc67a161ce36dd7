using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("SuperLooz/Touch System/Touch Area")]
public class TouchArea : MonoBehaviour {
	
	/// <summary>
	/// Copied once when the class is loaded; used to tell externAddAnim whether the looping sleep
	/// clip is showing.
	/// </summary>
	public static AnimType loopingLongIdle = SpriteManager.sleepAnimMid;
	
	float moveTimer = -1;
	float moveDuration = 1f;
	float moveOffset = 100;

	float slideTimer = -1;
	float slideDuration = 0.3f;
	float slideMoveOffset = 100;

	// up/down...
	private float timeAllowedBeforeUp = 0.4f;
	private float timerUp = -1;
	
	public enum TouchType
	{
		// TOUCH
		SIMPLE_UP,
		SIMPLE_DOWN,
		QUICK_TOUCH,
		LONG_TOUCH,
		
		// STROKES
		STROKES,

		// SLIDE LEFT/RIGHT
		SLIDE_FROM_LEFT,
		SLIDE_FROM_RIGHT,
		
		NONE
	}
	
	[System.Serializable]
	public class TouchBehaviour 
	{
		public TouchType type;
		public AnimType anim;
	}
	
	public TouchBehaviour[] behaviours;	
	private SpriteManager spriteManager;
	
	private bool hasMoved;
	
	private bool hasTouched;
	private bool hasTouchedLongEnough;
	private float lastDistance;
	private Vector3 touchPos;
	private Vector3 currentPos;
	
	private bool playsOne;
	
	// slide from left / right
	private bool hasSlide;
	private bool hasSlideTouched;
	private bool hasSlideLongEnough;
	private float slideLastDistance;
	private Vector3 slideTouchPos;
	private bool slidePlaysOne;
	
	// up/down...
	private bool hasDown;
	
	private TouchManager touchManager;
	
	private bool longTouched;
	private GUIController guiController;
	private bool isPlayingLoopIdle;
	
	void Start()
	{
		spriteManager = FindObjectOfType(typeof(SpriteManager)) as SpriteManager;
		touchManager = FindObjectOfType(typeof(TouchManager)) as TouchManager;
		guiController = FindObjectOfType(typeof(GUIController)) as GUIController;
	}
	
	void Update()
	{
		// check isPlayingLoopIdle
		isPlayingLoopIdle = ((spriteManager.getCurrentClip().type) == loopingLongIdle);

		// loop for each TouchBehaviour (in the Inspector)
		for (int i = 0; i < behaviours.Length; i++) 
		{
			TouchType type = behaviours[i].type;
			
			// touch
			if(type == TouchType.SIMPLE_UP)
			{
				if(Input.GetMouseButtonDown(0))
				{
					if(!hasDown)
					{
						Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
						RaycastHit hit;

						// check if hit
						if(Physics.Raycast(ray, out hit) && hit.collider == collider)
						{
							hasDown = true;
							timerUp = Time.time;
						}
					}
				}
				else if(Input.GetMouseButtonUp(0) && !guiController.isGUIDisplayed())
				{
						Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
						RaycastHit hit;

						// check if hit
						if(Physics.Raycast(ray, out hit) && hit.collider == collider)
						{
						// A tap counts only if the release hits the same collider within 0.4
						// seconds of the press.
						if(hasDown && (Time.time - timerUp) <= timeAllowedBeforeUp)
							{
								spriteManager.externAddAnim(behaviours[i].anim, isPlayingLoopIdle);
								touchManager.setNewTouchType(TouchType.SIMPLE_UP);
								hasDown = false;
							}
							else if(hasDown && (Time.time - timerUp) > timeAllowedBeforeUp)
							{
								hasDown = false;
								timerUp = -1;
								
							}
						}
						else
						{
							hasDown = false;
							timerUp = -1;
						}
				}
			}
			// touch simple down
			else if(type == TouchType.SIMPLE_DOWN)
			{
				if(Input.GetMouseButtonDown(0))
				{
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					
					// check if hit
					if(Physics.Raycast(ray, out hit) && hit.collider == collider && !guiController.isGUIDisplayed())
					{
						spriteManager.externAddAnim(behaviours[i].anim, isPlayingLoopIdle);
						touchManager.setNewTouchType(TouchType.SIMPLE_DOWN);
					}
				}
			}
			// TOUCH LONG TOUCH
			else if(type == TouchType.LONG_TOUCH)
			{
				if(Input.GetMouseButton(0))
				{
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					
					// longTouched makes a held press fire the clip once; only a release clears it.
					if(Physics.Raycast(ray, out hit) && hit.collider == collider && !longTouched&& !guiController.isGUIDisplayed())
					{
						longTouched = true;
						spriteManager.externAddAnim(behaviours[i].anim, isPlayingLoopIdle);
						touchManager.setNewTouchType(TouchType.LONG_TOUCH);
					}
					else if(Input.GetMouseButtonUp(0))
					{
						longTouched = false;
						touchManager.setNewTouchType(TouchType.NONE);
					}
				}
				else if(Input.GetMouseButtonUp(0))
				{
					longTouched = false;
					touchManager.setNewTouchType(TouchType.NONE);
				}
			}
			// STROKES
			else if(type == TouchType.STROKES)
			{
				if(Input.GetMouseButton(0))
				{
					RaycastHit hit;
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					bool hitTouch = Physics.Raycast(ray, out hit) && hit.collider == collider;
					// first touch detection
					if(!hasTouched && hitTouch)
					{
						hasTouched = true;
						moveTimer = Time.time;
						
						touchPos = Input.mousePosition;
						currentPos = touchPos;
						lastDistance = 0;
					}
					// has touched a certain time
					if(hitTouch && moveTimer != -1 && Time.time - moveTimer >= moveDuration && !hasTouchedLongEnough)
					{
						hasTouchedLongEnough = true;
						touchManager.setNewTouchType(TouchType.STROKES);
					}
					
					if(hitTouch && hasTouched)
					{
						lastDistance += Vector3.Distance(currentPos, Input.mousePosition);
						currentPos = Input.mousePosition;
						
						if(lastDistance >= moveOffset)
						{
							hasMoved = true;	
						}
					}
					
					if(hitTouch && hasTouchedLongEnough && hasMoved && hasTouched && !playsOne && !guiController.isGUIDisplayed())
					{
						playsOne = true;
						spriteManager.externAddAnim(behaviours[i].anim, isPlayingLoopIdle);
					}
				}
				else if(Input.GetMouseButtonUp(0))
				{
					hasTouched = false;
					moveTimer = -1;
					hasMoved = false;
					hasTouchedLongEnough = false;
					playsOne = false;
					
					touchManager.setNewTouchType(TouchType.NONE);
				}
			}
			else if(behaviours[i].type == TouchType.SLIDE_FROM_LEFT || behaviours[i].type == TouchType.SLIDE_FROM_RIGHT)
			{
				if(Input.GetMouseButton(0))
				{
					if(!hasSlide)
					{
						Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
						RaycastHit hit;
						
						// check if hit
						if(Physics.Raycast(ray, out hit) && hit.collider == collider)
						{
							hasSlide = true;
							slideTimer = Time.time;
							slideTouchPos = Input.mousePosition;
						}
					}
					
					// Also true on the frame the slide starts, so any slide that starts on the
					// collider passes this test.
					if(slideTimer != -1 && Time.time - slideTimer <= slideDuration && !hasSlideLongEnough)
					{
						hasSlideLongEnough = true;
					}
					
					if(hasSlide && !hasSlideTouched)
					{
						if(behaviours[i].type == TouchType.SLIDE_FROM_LEFT)
						{
							// The finger must travel over 100 pixels horizontally from where it
							// started, in the named direction.
							if (Input.mousePosition.x - slideTouchPos.x > slideMoveOffset)
							{
								hasSlideTouched = true;
								touchManager.setNewTouchType(TouchType.SLIDE_FROM_LEFT);
							}
						}
						else if(behaviours[i].type == TouchType.SLIDE_FROM_RIGHT)
						{
							if(slideTouchPos.x - Input.mousePosition.x > slideMoveOffset)
							{
								hasSlideTouched = true;
								touchManager.setNewTouchType(TouchType.SLIDE_FROM_RIGHT);
							}
						}
					}
					if(hasSlideLongEnough && hasSlideTouched && hasSlide && !slidePlaysOne && !guiController.isGUIDisplayed())
					{
						slidePlaysOne = true;
						spriteManager.externAddAnim(behaviours[i].anim, isPlayingLoopIdle);
					}
				}
				else if(Input.GetMouseButtonUp(0))
				{
					hasSlide = false;
					slideTimer = -1;
					hasSlideTouched = false;
					hasSlideLongEnough = false;
					slidePlaysOne = false;
				}
			}
		}
	}
}
