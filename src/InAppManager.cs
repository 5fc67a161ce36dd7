/*
 * Keeps one reachable InAppManager and records which in-app item a purchase was asked for.
 * purchaseObjects and purchaseSpecial each pass a fixed enumInApp value to askPurchase, which only
 * stores it in inAppToUnlock.
 */
using UnityEngine;

public class InAppManager : MonoBehaviour {
	SpriteManager spriteManager;

	static protected InAppManager m_instance = null;
	static public InAppManager instance
	{
		get
		{
			// Lookup order is the cached instance, then any InAppManager already in the scene,
			// then a new GameObject with a freshly added component.
			if(!m_instance)
			{
				m_instance = FindObjectOfType(typeof (InAppManager)) as InAppManager;  
				if ( ! m_instance ) 
                {
                    GameObject obj = new GameObject("InApp Manager");
                    m_instance = obj.AddComponent<InAppManager>();
					m_instance.init();
                }
			}
			
			return m_instance;
		}
	}
	
	// Use this for initialization
	void Start () {
		// Start overwrites the cache, so the component that started last is the one returned.
		m_instance=this;
		spriteManager = GameObject.Find("[MANAGER]SpriteManager").GetComponent<SpriteManager>();
		guictrl = GameObject.Find("[GUI-MANAGER] - GUIController").GetComponent<GUIController>();
		init();
	}
	
	GUIController guictrl;
	public enumInApp inAppToUnlock;
	bool isPurchasable;
	// Update is called once per frame
	void Update () {
		
	}
	
	void init()
	{
	}
	
	public void askPurchase(enumInApp _inAppToUnlock)
	{
		inAppToUnlock=_inAppToUnlock;
	}
	
	public void purchaseObjects()
	{
		askPurchase(enumInApp.objets);
	}
	
	public void purchaseSpecial()
	{
		askPurchase(enumInApp.special);
	}
}
