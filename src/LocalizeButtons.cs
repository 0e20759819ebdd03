/*
 * Sets a UI button's normal and pressed sprites to the English or Danish set, chosen by the
 * "Language" PlayerPrefs value, once in Start and again whenever LocalizeButton is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeButtons : MonoBehaviour 
{
	private Button btn;
	
	private Image img;
	private SpriteState st;
	
	public Sprite imgActiveEng;
	public Sprite imgPressedEng;
	
	public Sprite imgActiveDan;
	public Sprite imgPressedDan;
	
	// Use this for initialization
	void Start () 
	{
		btn = GetComponent<Button>();
		img = GetComponent<Image>();

		LocalizeButton ();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void LocalizeButton(){
		if (img != null)
		{
			// Any value other than "English", including a missing key, picks the Danish sprites.
			if (PlayerPrefs.GetString("Language", "Danish") == "English")
			{
				img.sprite = imgActiveEng;
				// A pressed sprite is applied only when one is assigned. A fresh SpriteState is
				// used, so the button's other state sprites are left unset.
				if (imgPressedEng != null)
				{
					st = new SpriteState();
					st.pressedSprite = imgPressedEng;
					btn.spriteState = st;
				}
			}
			else
			{
				img.sprite = imgActiveDan;
				if (imgPressedDan != null)
				{
					st = new SpriteState();
					st.pressedSprite = imgPressedDan;
					btn.spriteState = st;
				}
			}
		}
	}
}
