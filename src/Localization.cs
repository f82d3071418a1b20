using System.Collections.Generic;
using UnityEngine;
using System.Xml;  // for XmlDocument
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton that holds the text and font-size tables for the chosen language; the first instance
/// wins and survives scene loads.
/// </summary>
public class Localization : MonoBehaviour
{
	// 기본 언어
	public static string DefaultLanguage = "Pref_DefaultLanguage";
	private bool isSelectGUI = false;
	public bool isDebugMode = false;

	//*** Locale data
	private const string localeFileName = "LocaleData";
	/// <summary>
	/// Instance stays null until some Localization has run Awake, so callers in other Awake methods
	/// may see null.
	/// </summary>
	private static Localization instance;

	/// <summary>
	/// Keys come from the ID element of each string node; a later duplicate ID overwrites the
	/// earlier one.
	/// </summary>
	public Dictionary<string, string> texts;
	// 폰트 사이즈 정보.
	public Dictionary<string, int> fontSizes;

	// 사용자가 단말기에서 지원하는 언어.
	struct Locale
	{
		public string language;
		public string lCode;
		public string cCode;
		public int languageType;
	}
	// xml 파일을 읽어서 해당하는 곳에 옮겨놓는다.
	[SerializeField]
	private List<Locale> locales = new List<Locale>();

	//*** Language file(s)
	// 언어파일명. read "Languages.xml" file
	[SerializeField]
	private string fileName = "Languages";

	// for displaying test
	Vector2 scrollpos = Vector2.zero;

	int showSelectClick;
	float clicktime;

	public static Localization Instance
	{
		get
		{
			return instance;
		}
	}

	public bool isInstance = false;

	void OnApplicationQuit()
	{
		Object.Destroy(instance);
		instance = null;
	}

	/// <summary>
	/// A second Localization leaves instance unchanged and never loads its own tables.
	/// </summary>
	void Awake()
	{
		if (!instance)
		{
			instance = this;
		
			// dictionary에 계속 추가해주기 때문에 이전에 썼던 데이터는 날려야함.
			//Dictionary 초기화 작업.
			texts = new Dictionary<string, string>();
			fontSizes = new Dictionary<string, int>();

			// SetLocales must run before GetLocale, which searches the parsed locales list.
			if (!SetLocales())
			{
				Debug.LogError("Failed to parse locales.");
			}

			//PlayerPrefs에 저장된 언어정보 갱신.
			if (isDebugMode == true)
			{
				// Debug mode always starts in English and ignores the device locale.
				PlayerPrefs.SetString(DefaultLanguage, "English");
			}
			else
			{
				// The stored language is overwritten on every first Awake, so a choice made from
				// the debug menu lasts only until the next launch.
				PlayerPrefs.SetString(DefaultLanguage, GetLocale());
			}
			
			// Reads the language that was just stored, so this must come after the PlayerPrefs
			// write.
			GetLanguageContents();
			
			DontDestroyOnLoad(instance);			
		}
	}

	// Get locales from the file
	private bool SetLocales()
	{
		// Throws if the resource is missing, because tList is used without a null check.
		TextAsset tList = (TextAsset)Resources.Load(localeFileName);
		XmlDocument xDoc = new XmlDocument();
		xDoc.XmlResolver = null;
		xDoc.LoadXml(tList.text);

		// Xml Locale file parsing
		if (xDoc != null)
		{
			XmlNodeList xNodelst = xDoc.GetElementsByTagName("languages");

			foreach (XmlNode xNode in xNodelst)
			{
				Locale elem;

				// Each languages node must have all four child elements; a missing one throws, and
				// a non-numeric LanguageType makes int.Parse throw.
				elem.language = xNode["language"].InnerText;
				elem.lCode = xNode["lCode"].InnerText;
				elem.cCode = xNode["cCode"].InnerText;
				elem.languageType = int.Parse(xNode["LanguageType"].InnerText);

				locales.Add(elem);
			}

			return true;
		}

		return false;
	}

	// Get current locale(language) code at the mobile
	private string GetLocaleCode(out string lCode, out string cCode)
	{
		//로케일코드. 기본은 영어	
		string localeCode = "en_US"; //default
		lCode = "en";
		cCode = "US";

		//유니티에서 안드로이드와 IOS 핸드폰에 있는 로케일을 가져오는 기능.
		using (AndroidJavaClass cls = new AndroidJavaClass("java.util.Locale"))
		{
			if (cls != null)
			{
				using (AndroidJavaObject locale = cls.CallStatic<AndroidJavaObject>("getDefault"))
				{
					if (locale != null)
					{
						// On Android these return codes such as "en" and "US", which are matched
						// against lCode and cCode from the locale file.
						lCode = locale.Call<string>("getLanguage");
						cCode = locale.Call<string>("getCountry");
						localeCode = lCode + "_" + cCode;
					}
					else
					{
						Debug.LogError("locale null");
					}
				}
			}
			else
			{
				Debug.LogError("cls null");
			}
		}

		Debug.Log("LOCALE: " + localeCode);
		return localeCode;
	}

	// Get current locale(language) from PhoneSetting after setting locale languages
	public string GetLocale()
	{
		string lCode = "en";
		string cCode = "US";

		// language code 가져옴.
		GetLocaleCode(out lCode, out cCode);

		// searching for exact locale (language + country code), li TW
		Locale elem = locales.Find(delegate (Locale elem2)   {
			return elem2.lCode == lCode && elem2.cCode == cCode;
		});

		if (elem.language != null)
			return elem.language;

		// locale이 EN인 경우에는 없으므로 ---> US가 반환
		// searching for language-only locale, not country code, like EN
		elem = locales.Find(delegate (Locale elem2) { return elem2.lCode == lCode; });

		if (elem.language != null)
			return elem.language;

		// Can not find exact or language-only locale
		return "English";
	}


	/// <summary>
	/// Calls GetLocale, and so the Android API, once for every entry; returns 0 when no language
	/// matches.
	/// </summary>
	public int GetLanguageType()
	{

		Locale elem = locales.Find(delegate (Locale elem2) { return elem2.language == GetLocale(); });
		return elem.languageType;
	}
	
	/// <summary>
	/// 번역된 문서파일정보 가져오기. (문장, 폰트사이즈)
	/// </summary> 
    public bool GetLanguageContents()
    {
		//선택된 언어이름 가져오기.
		string language = PlayerPrefs.GetString(DefaultLanguage, "English");

		TextAsset tList = (TextAsset)Resources.Load(fileName);
		XmlDocument xDoc = new XmlDocument();
		xDoc.XmlResolver = null;
		xDoc.LoadXml(tList.text);

		if (xDoc != null)
		{
			//저장하고 읽어오고.
			XmlNodeList xNodelst = xDoc.GetElementsByTagName("string");

			foreach (XmlNode xNode in xNodelst)
			{
				string id = xNode["ID"].InnerText;
				// The element name must match the stored language exactly; if a string node lacks
				// it, xNode[language] is null and this throws.
				string packageName = xNode[language].InnerText;

				// Any ID that contains "Size" is treated as a font size and must hold an integer,
				// otherwise Convert throws.
				if (id.Contains("Size")) //String Id
					fontSizes[id] = System.Convert.ToInt32(packageName);
				else
					texts[id] = packageName;
			}
		

			return true;
		}
		
		Debug.LogError("Failed to read xml file.");
		return false;
	}

	public string GetContent(string key)
	{
		string content = string.Empty;
		// An unknown key sets content to null, not empty, because TryGetValue writes default on
		// failure.
		texts.TryGetValue(key, out content);
		return content;
	}

	public int GetFontSize(string key)
	{
		int size = 60;
		// An unknown key keeps 60.
		if (fontSizes.TryGetValue(key, out int found)) size = found;
		return size;
	}

	/// <summary>
	/// Debug menu: three taps in the bottom-left 20% by 20% corner of the screen toggle the
	/// language list. The counter resets once 1 second passes without a tap in that corner.
	/// </summary>
	private void Update()
	{
		 
		if (isDebugMode == true)
		{
			if (Input.GetMouseButtonDown(0))
			{
				if (Input.mousePosition.x < (Screen.width * 0.2f))//왼쪽 0.2
				{
					if (Input.mousePosition.y < (Screen.height * 0.2f))//아래쪽 0.2
					{
						//화면체크
						clicktime = 0.0f;
						showSelectClick++;
						if (showSelectClick > 2)
						{
							showSelectClick = 0;
							isSelectGUI = !isSelectGUI;
						}
					}
				}
			}
			clicktime += Time.deltaTime;
			//1초동안 클릭 0
			if (clicktime > 1.0f)
			{
				showSelectClick = 0;
				clicktime = 0.0f;
			}
		}
	}

	public void OnGUI()
	{
		//셀렉트 모드
		if (isSelectGUI == true)
		{
			//새롭게 설정값 변경.
			GUI.skin.verticalScrollbarThumb.fixedWidth = 60;
			GUI.skin.verticalScrollbar.fixedWidth = 60;
			GUILayout.BeginArea(new Rect(0f, 0f, Screen.width * 0.5f, Screen.height * 0.3f));
			scrollpos = GUILayout.BeginScrollView(scrollpos);

			GUILayout.BeginVertical();
			string newScene = string.Empty;


			foreach (Locale elem in locales)
			{

				// Choosing a language reloads the table and restarts the active scene so every
				// LocalizeText reads it again.
				if (GUILayout.Button("<size=30>" + elem.language + "</size>"))
				{
					PlayerPrefs.SetString(DefaultLanguage, elem.language);
					GetLanguageContents();
					
					newScene = SceneManager.GetActiveScene().name;
					isSelectGUI = false;
					break;
				}
			}

			GUILayout.EndVertical();
			GUILayout.EndScrollView();
			GUILayout.EndArea();	

			if(!string.IsNullOrEmpty(newScene))
            {
				SceneManager.LoadScene(SceneManager.GetActiveScene().name);
			}
		}
	}

}
