using UnityEngine;

public class GUIController : MonoBehaviour {
	
	// GUI state
	bool microEnabled = false;
	public bool powersEnabled = false;
	public bool powersSpecialEnabled = false;
	public bool powersObjectsEnabled = false;
	bool infosEnabled = false;
	bool botDockletEnabled = false;
	
	// Panels
	public GameObject microphoneButtonOn;
	public GameObject microphoneButtonOff;
	public GameObject powersPanel;
	public GameObject objectPanel;
	public GameObject specialPanel;
	public GameObject infosPanel;
	
	public RecorderManager micManager;
	public SpriteManager spriteManager;
	
	public GameObject pancarte;
	
	// UI Button Messages
	public UIButtonMessage uiButtonMessageScript;
	
	// Animations
	public AnimType idleBase;
	public AnimType specialAnim;		

	// Powers menu tween scripts
	public TweenScale powersPanelTweenScale;
	public TweenRotation powersPanelTweenRotation;
	public TweenPosition powersPanelTweenPosition;
	
	public TweenPosition objectsPanelTweenPosition;
	public TweenPosition specialPanelTweenPosition;
	
	public TweenScale infosPanelTweenScale;
	public TweenRotation infosPanelTweenRotation;
	public TweenPosition infosPanelTweenPosition;
	
	// Bottom docklet
	public GameObject dockletUpButton;
	public GameObject dockletDownButton;
	public TweenPosition botDockletTween;
	public TweenPosition pancarteTween;
	
	#region Powers State
	
	public bool PowersSpecialEnabled {
		get { return powersSpecialEnabled; }
		set { powersSpecialEnabled = value; }
	}
	
	public bool PowersObjectsEnabled {
		get { return powersObjectsEnabled; }
		set { powersObjectsEnabled = value; }
	}
	
	#endregion Powers State
	
	
	void pinSpecial() {
		if(spriteManager.ShakeUnlocked) {
			spriteManager.externAddAnim(specialAnim, false);
		} else {
			enablePowersGUI(null);
		}
	}
	
	void enableMicrophone(GameObject go) {
		if(spriteManager.MicroUnlocked) {
			// Microphone clicks are ignored while the powers or infos panel is open.
			if(isGUIDisplayed()) {
				return;
			}
			NGUIInterface nguiInterface =  go.GetComponent<NGUIInterface>();
			// Only an intParam of 1 switches the microphone on; any other value switches it off.
			microEnabled = (nguiInterface.guiParams.intParam == 1);
			
			micManager.enableMic(microEnabled);
			microphoneEnabled(microEnabled);
		} else {
			// While the microphone is locked, the button opens the powers menu instead. If the
			// objects flag is off, flipping this flag on selects the special page.
			powersSpecialEnabled = !powersSpecialEnabled;
			enablePowersGUI(null);
		}
	}
	
	public void microphoneEnabled(bool microEnabled) {			
		spriteManager.SendMessage("micEnabled", microEnabled);
		
		microphoneButtonOff.SetActiveRecursively(!microEnabled);
		microphoneButtonOn.SetActiveRecursively(microEnabled);
	}
	
	public void enablePowersGUI(GameObject go) {
		// If infos panel still opened, do nothing
		if(infosEnabled) {
			return;
		}
		
		// If menus have been closed by an external event, we need to assert it here
		if(spriteManager.MenuShaked) {
			spriteManager.MenuShaked = false;
		}
		if(spriteManager.MenuReturned) {
			spriteManager.MenuReturned = false;
		}
		
		// Powers switch menu
		powersEnabled = !powersEnabled;
	
		// Check menu to display, either from the sprite menu or the bottom docklet
		// respectively the Objects or the Special menu panel
		if(powersEnabled) {
			powersPanel.SetActiveRecursively(powersEnabled);
			// The objects page wins if both flags are set. The page not shown is parked 1500 units
			// to the side, which is the far end of the scroll tweens.
			if(powersObjectsEnabled) {
				objectPanel.SetActive(powersObjectsEnabled);
				objectPanel.transform.localPosition = Vector3.zero;
				specialPanel.transform.localPosition = new Vector3(1500f, 0f, 0f);
			} else if(powersSpecialEnabled) {
				specialPanel.SetActive(powersSpecialEnabled);
				objectPanel.transform.localPosition = new Vector3(-1500f, 0f, 0f);
				specialPanel.transform.localPosition = Vector3.zero;
			} else if(!powersObjectsEnabled && !powersSpecialEnabled) {
				powersObjectsEnabled = true;
				powersSpecialEnabled = false;
				objectPanel.SetActive(powersObjectsEnabled);
				objectPanel.transform.localPosition = Vector3.zero;
				specialPanel.transform.localPosition = new Vector3(1500f, 0f, 0f);
			}
		}
		
		// Tween animation
		powersPanelTweenScale.Play(powersEnabled);
		powersPanelTweenRotation.Play(powersEnabled);
		powersPanelTweenPosition.Play(powersEnabled);
	}
	
	void HideInfos() {
		enableInfosGUI(null);
	}
	
	/// <summary>
	/// After the closing tween, both page flags are cleared, so the next opening defaults to the
	/// objects page.
	/// </summary>
	void OnPowersPanelTweenComplete() {
		if(!powersEnabled) {
			powersPanel.SetActiveRecursively(powersEnabled);
			powersObjectsEnabled = false;
			objectPanel.SetActiveRecursively(powersEnabled);
			powersSpecialEnabled = false;
			specialPanel.SetActiveRecursively(powersEnabled);
		}
	}
	
	public bool isGUIDisplayed() {
		return (infosEnabled || powersEnabled);
	}
	
	void enableInfosGUI(GameObject go) {
		// If menu panel still opened, do nothing
		if(powersEnabled) {
			return;
		}
		
		// Switch menu
		infosEnabled = !infosEnabled;
		if(infosEnabled) {
			infosPanel.SetActiveRecursively(infosEnabled);
		}
		
		// Tween animation
		infosPanelTweenScale.Play(infosEnabled);
		infosPanelTweenRotation.Play(infosEnabled);
		infosPanelTweenPosition.Play(infosEnabled);
	}
	
	void OnInfosPanelTweenComplete() {
		if(!infosEnabled) {
			infosPanel.SetActiveRecursively(infosEnabled);
		}
	}
	
	void enableBottomDocklet() {
		// Check random sprite to show in the pancarte
		if(!botDockletEnabled) {
			string[] spritesNames = {
				"Carton_Cancan", "Carton_Gorille", "Carton_Tyrolien"
			};
			
			// The integer upper bound is exclusive, giving 0 to 2, one index per name.
			int spriteRandomNumber = Random.Range(0, spritesNames.Length);
		
			pancarte.GetComponent<UISprite>().spriteName = spritesNames[spriteRandomNumber];
		}
							
		botDockletEnabled = !botDockletEnabled;
		spriteManager.externAddAnim(idleBase, false, botDockletEnabled);
		
		dockletUpButton.SetActiveRecursively(!botDockletEnabled);
		dockletDownButton.SetActiveRecursively(botDockletEnabled);
		
		botDockletTween.Play(botDockletEnabled);
		pancarteTween.Play(botDockletEnabled);
	}
		
	public void powersScrollLeft() {
		// The objects page is reactivated first so it is visible while it slides back in.
		objectPanel.SetActiveRecursively(true);

		objectsPanelTweenPosition.Play(false);
		specialPanelTweenPosition.Play(false);
		
		
	}
	
	public void powersScrollRight() {
		objectsPanelTweenPosition.Play(true);
		specialPanel.SetActiveRecursively(true);
		specialPanelTweenPosition.Play(true);
	}
	
	public void OnObjectsPanelTweenComplete() {
		// Only when the objects page ends fully out at -1500 does the special page become current.
		if(objectPanel.transform.localPosition.x == -1500) {
			powersObjectsEnabled = false;
			powersSpecialEnabled = true;
			
			objectPanel.SetActiveRecursively(powersObjectsEnabled);
		}
	}
	
	public void OnSpecialPanelTweenComplete() {
		if(specialPanel.transform.localPosition.x == 1500) {
			powersSpecialEnabled = false;
			powersObjectsEnabled = true;
			
			specialPanel.SetActiveRecursively(powersSpecialEnabled);
		}
	}
	
	void pinFacebook() {
		Application.OpenURL("https://facebook.com/examplestudio");
	}
}
