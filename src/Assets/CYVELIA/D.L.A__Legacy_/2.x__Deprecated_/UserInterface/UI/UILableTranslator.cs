/*
 * Sets the UILabel on the same GameObject to the translated text for key. The label refreshes on
 * enable and on each ChangeLanguageEvent while enabled. The textKey setter looks the value up
 * through Language, applies the case rule in to, and leaves the label unchanged when the key is
 * missing. The getter returns key, not the value last passed in.
 */
using UnityEngine;
using System.Threading;
using System.Globalization;

public class UILableTranslator : MonoBehaviour {


	private UILabel lable;
	public string key;
	public To to = To.None;
	// Use this for initialization
	void Start () {
	}

	void OnEnable () {
		Events.instance.AddListener<ChangeLanguageEvent>(OnChangeLanguage);
		textKey = key;
	}
	
	void OnDisable () {
		Events.instance.RemoveListener<ChangeLanguageEvent>(OnChangeLanguage);
	}
	
	private void OnChangeLanguage (ChangeLanguageEvent e) {
		textKey = key;
	}
	
	public string textKey{
		get{
			return key;
		}
		set{
			if(Language.Has(value)){
				value = Language.Get(value);
				switch(to){
				case To.Lower:
					value = value.ToLower();
					break;
				case To.Upper:
					value = value.ToUpper();
					break;
				case To.TitleCase:
					// Title case follows the current thread culture. For example, "press start"
					// becomes "Press Start", while words already in capitals stay as they are.
					CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
				    TextInfo ti = ci.TextInfo;
				   	value = ti.ToTitleCase(value);
					break;
				case To.None:
					break;
				}
				
				if(lable == null) {
					lable = GetComponent<UILabel>();
				}
				lable.text = value;
			}
		}
	}
	
	
	public enum To{
		TitleCase,
		Lower,
		Upper,
		None,
	}
}
