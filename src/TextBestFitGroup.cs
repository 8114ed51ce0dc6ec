/*
 * Keeps a group of UI Texts at one shared font size: the largest that fits every text's width,
 * clamped to minSize. On enable it caches each text's generation settings and subscribes to their
 * dirty-layout callbacks. Each callback measures preferred widths at the current size, scales down
 * proportionally, then writes the result to all texts.
 */
using UnityEngine;
using UnityEngine.UI;



public class TextBestFitGroup : MonoBehaviour {

	[SerializeField] int minSize = 4;
	[SerializeField] int maxSize = 120;
	[SerializeField] Text[] texts;

	TextGenerationSettings[] settings;
	UnityEngine.Events.UnityAction dOnDirtyLayout;
	/// <summary>
	/// Writing fontSize can raise the dirty-layout callback again, and this flag makes that nested
	/// call return at once.
	/// </summary>
	bool ignoreCallback;



	void Awake() {
		for (int i = 0; i < texts.Length; i++) {
			if (texts[i].resizeTextForBestFit) {
				// Only logs; the text keeps Best Fit on.
				Logger.LogErrorFormat(this, "{0}: Text {1} is using Best Fit!", name, texts[i].name);
			}
		}
	}



	void OnEnable() {
		TryCache();
		RegisterCallbacks();
	}

	void OnDisable() {
		UnregisterCallbacks();
	}



	void TryCache() {
		// Settings are cached once, on the first enable, from each rect's sizeDelta at that
		// moment; only fontSize is refreshed later.
		if (dOnDirtyLayout != null) {
			return;
		}

		dOnDirtyLayout = OnDirtyLayout;

		//cache settings
		settings = new TextGenerationSettings[texts.Length];
		for (int i = 0; i < texts.Length; i++) {
			settings[i] = texts[i].GetGenerationSettings(texts[i].rectTransform.sizeDelta);
		}
	}

	void RegisterCallbacks() {
		for (int i = 0; i < texts.Length; i++) {
			texts[i].RegisterDirtyLayoutCallback(dOnDirtyLayout);
		}
	}

	void UnregisterCallbacks() {
		for (int i = 0; i < texts.Length; i++) {
			texts[i].UnregisterDirtyLayoutCallback(dOnDirtyLayout);
		}
	}



	void OnDirtyLayout() {
		if (ignoreCallback) {
			return;
		}

		// Starting from maxSize caps the result, and if every text is empty the group gets
		// maxSize.
		int newSize = maxSize;
		Text t;

		for (int i = 0; i < texts.Length; i++) {
			t = texts[i];

			//modify generation settings (size can be changed by controller)
			settings[i].fontSize = t.fontSize;

			//calculate actual size
			float width = t.rectTransform.sizeDelta.x;
			float preferredWidth = t.cachedTextGeneratorForLayout.GetPreferredWidth(t.text, settings[i]);

			//empty text puts no constraint on the size
			if (preferredWidth <= 0f) {
				continue;
			}

			// Scales the size by how much the text overflows; e.g. fontSize 40, width 200 and
			// preferredWidth 250 give 32.
			int size = (int)(t.fontSize * (width / preferredWidth));

			//set min
			newSize = Mathf.Min(newSize, size);
		}

		//check min constraint
		if (newSize < minSize) {
			newSize = minSize;
		}

		ignoreCallback = true;
		for (int i = 0; i < texts.Length; i++) {
			texts[i].fontSize = newSize;
		}
		ignoreCallback = false;
	}

}
