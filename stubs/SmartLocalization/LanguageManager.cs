// Stand-in for SmartLocalization's LanguageManager (Unity localisation asset): texts come from the shipped Resources/Localization language files; a key with no text answers the key itself.
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace SmartLocalization
{
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	public class SmartCultureInfo
	{
		public string languageCode;
		public string englishName;
		public string nativeName;
		public bool isRightToLeft;

		public SmartCultureInfo(string languageCode, string englishName, string nativeName, bool isRightToLeft)
		{
			this.languageCode = languageCode;
			this.englishName = englishName;
			this.nativeName = nativeName;
			this.isRightToLeft = isRightToLeft;
		}
	}

	public class LanguageManager : MonoBehaviour
	{
		private static LanguageManager s_instance;
		private readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();

		public event ChangeLanguageEventHandler OnChangeLanguage;

		public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

		public static bool HasInstance { get { return s_instance != null; } }

		public static LanguageManager Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<LanguageManager>();
					if (s_instance == null)
						s_instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
				}
				return s_instance;
			}
		}

		private void Awake()
		{
			if (s_instance != null && s_instance != this)
			{
				Destroy(gameObject);
				return;
			}
			s_instance = this;
			DontDestroyOnLoad(gameObject);
			if (CurrentlyLoadedCulture == null) Load(null);
		}

		private void OnDestroy()
		{
			if (s_instance == this) s_instance = null;
		}

		public void ChangeLanguage(string languageCode)
		{
			Load(languageCode);
			if (OnChangeLanguage != null) OnChangeLanguage(this);
		}

		public string GetTextValue(string key)
		{
			string text;
			if (key != null && m_texts.TryGetValue(key, out text)) return text;
			return key;
		}

		// Reads Resources/Localization/Language[.code], a .resx text (<data name="key"><value>text</value></data>).
		private void Load(string languageCode)
		{
			m_texts.Clear();
			// The culture built here never reads right-to-left and takes the language code itself
			// as both its English and native name (null gives code "en" and names "English"),
			// whereas SmartLocalization fills these from its list of available cultures.
			CurrentlyLoadedCulture = new SmartCultureInfo(languageCode ?? "en", languageCode ?? "English", languageCode ?? "English", false);
			TextAsset asset = Resources.Load("Localization/Language" + (string.IsNullOrEmpty(languageCode) ? "" : "." + languageCode)) as TextAsset;
			if (asset == null) return;
			var doc = new XmlDocument();
			try { doc.LoadXml(asset.text); }
			catch (XmlException e) { Debug.LogError("LanguageManager: could not read language " + languageCode + ": " + e.Message); return; }
			foreach (XmlNode data in doc.GetElementsByTagName("data"))
			{
				XmlNode value = data.SelectSingleNode("value");
				if (data.Attributes["name"] != null && value != null)
					m_texts[data.Attributes["name"].Value] = value.InnerText;
			}
		}
	}
}
