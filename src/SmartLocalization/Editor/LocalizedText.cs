using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
	/// <summary>
	/// Localized Text, attach to a UI.Text component to auto-translate
	/// </summary>

	[RequireComponent(typeof(Text))]
	public class LocalizedText : MonoBehaviour
	{
		private Text textObject;
		public string localizedKey = "INSERT_KEY_HERE";

        /// <summary>
        /// Subscribes first, then applies the current language once, so the label is translated
        /// before any language change happens.
        /// </summary>
        private void Start()
        {
            textObject = GetComponent<Text>();
            LanguageManager languageManager = LanguageManager.Instance;

            //Subscribe to the change language event
            languageManager.OnChangeLanguage += OnChangeLanguage;

            //Run the change language function to start
            OnChangeLanguage(languageManager);
        }

		/// <summary>
		/// HasInstance is checked instead of touching Instance, since the manager may already be
		/// gone during teardown.
		/// </summary>
		void OnDestroy()
		{
			//Unsubscribe from the change language event
			if (LanguageManager.HasInstance)
			{
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}

		//Change the text value if the language changes
		void OnChangeLanguage(LanguageManager languageManager)
		{
			textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
		}
	}
}
