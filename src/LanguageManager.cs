/*
 * Loads a text resource named by the language as XML and answers XPath lookups against its root
 * element. Instance creates the single object lazily on first access. LoadLanguage must succeed
 * before Get, since root is only set there; a failed load is logged and leaves root unchanged.
 */
using UnityEngine;
using System.Xml;

public class LanguageManager : ScriptableObject {

    #region singleton

    static LanguageManager instance = null;
    public static LanguageManager Instance {
        get {
            if (instance == null) {
                instance = ScriptableObject.CreateInstance<LanguageManager>();
            }
            return instance;
        }
    }

    #endregion

	XmlDocument mainDoc;
	XmlElement root;

    void Awake() {

    }

    public void LoadLanguage(string language) {
		try {
			TextAsset mainDocI = (TextAsset) Resources.Load(language, typeof(TextAsset));
			mainDoc = new XmlDocument();
			mainDoc.XmlResolver = null;
			mainDoc.LoadXml(mainDocI.text);
			root = mainDoc.DocumentElement;
		}
		catch (System.Exception ex) {
			Debug.Log(ex.Message);
			Debug.Log(root);
		}
    }
	
	public string Get(string path) {
		
		if (path == string.Empty) {
			return string.Empty;
		}
		
		XmlNode node = root.SelectSingleNode(path);
		
		// An unmatched path is returned as-is rather than null.
		if (node == null) {
			return path;
		}
		
		string result = node.InnerText;
  		result = result.Replace("\\n", "\n");

		return result;
	}

}
