/*
 * Opens a page and counts down timeBeforeUnlock seconds in Update, then unlocks a special object,
 * saves an unlock flag and enables the powers GUI. Like starts the countdown.
 */
using UnityEngine;

public class FakeLikeManager : MonoBehaviour {
	//facebook
	public float timeBeforeUnlock;
	bool started;
	float timer;
	public string url = "https://facebook.com/bradetec";
	
	public ES2Settings es2Settings;
	SpriteManager spritemanager;
	GUIController guictrl;
	
	void Start () {
		es2Settings = new ES2Settings(); 
		es2Settings.pcDataPath = Application.persistentDataPath; 
		es2Settings.saveLocation = ES2.SaveLocation.PlayerPrefs;
		started = false;
		timer = timeBeforeUnlock;
		spritemanager = GameObject.Find("[MANAGER]SpriteManager").GetComponent<SpriteManager>();	
		guictrl = GameObject.Find("[GUI-MANAGER] - GUIController").GetComponent<GUIController>();
	}
	
	// Update is called once per frame
	void Update () {
		if( started )
		{
			// Only Start sets timer, so once one unlock has run, a later Like call unlocks again
			// on the next frame.
			if( timer > 0 )
				timer -= Time.deltaTime;
			else 
			{
				Unlock();
				started = false;
			}
		}
	}
	
	void Unlock()
	{
		string filename=es2Settings.pcDataPath+"/splz.txt";		
		spritemanager.unlockObject();
        // The flag goes through ES2 under the specialUnlock tag, stored in PlayerPrefs as set in
        // Start.
        ES2.Save(true, filename + "?tag=specialUnlock");
		guictrl.enablePowersGUI(gameObject);
	}
	
	void Like()
	{
		started = true;
		Application.OpenURL(url);
	}
}
