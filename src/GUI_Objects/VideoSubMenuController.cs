/*
 * Video options page: when enabled it reads the current settings into labels and sliders, and when
 * disabled it applies and saves the video settings. The resolution list comes from
 * Screen.resolutions and is shown one page at a time across the header buttons under
 * ResolutionGrid, with resolutionStartingIndex holding the list index of the first entry on the
 * shown page. Each page refresh restores the buttons' authored navigation, then links the buttons
 * nearest the paginators, and the last buttons, to the paginators and the top header. Toggle
 * handlers flip a SettingsController value, push it to Unity where this page does so, and refresh
 * the matching label.
 */
using GUI_Objects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace GUI_Objects
{
	public class VideoSubMenuController : SubFullOptionsMenuController
	{
		private static Resolution[] testResolutions = new Resolution[]
		{
			new Resolution() {width = 320, height = 180},
			new Resolution() {width = 640, height = 360},
			new Resolution() {width = 720, height = 405},

			new Resolution() {width = 854, height = 480},
			new Resolution() {width = 960, height = 540},
			new Resolution() {width = 1024, height = 546},
			new Resolution() {width = 1280, height = 720},
			new Resolution() {width = 1366, height = 768},
			new Resolution() {width = 1600, height = 900},
			new Resolution() {width = 1920, height = 1080},
			new Resolution() {width = 2048, height = 1152},
			new Resolution() {width = 2560, height = 1440},
			new Resolution() {width = 2880, height = 1620},
			new Resolution() {width = 3200, height = 1800},
			new Resolution() {width = 3840, height = 2160},
			new Resolution() {width = 4096, height = 2304},
			new Resolution() {width = 5120, height = 2880},
			new Resolution() {width = 7680, height = 4320},
			new Resolution() {width = 15360, height = 8640},
		};

		/// <summary>
		/// Translation keys that the on/off labels' TranslationHook displays.
		/// </summary>
		[SerializeField]
		private string OffText = "0034";

		[SerializeField]
		private string OnText = "0033";

		[SerializeField]
		private GameObject ResolutionGrid;

		[SerializeField]
		private LoFiSlider FOVSlider;

		[SerializeField]
		private TranslationHook FOVHook;

		[SerializeField]
		private LoFiSlider BrightnessSlider;

		[SerializeField]
		private Header TopHeader, LeftPaginatorHeader, RightPaginatorHeader;

		[SerializeField]
		private Text AAStatusText,
		             FullscreenOffOnText,
		             ResolutionStatusText,
		             VSyncOffOnText,
		             LowResOffOnText,
		             LowSpecOffOnText;

		/// <summary>
		/// Each hook is fetched from its matching Text the first time that label is updated.
		/// </summary>
		private TranslationHook VSyncOffOnTrans,
		                        FullscreenOffOnTrans,
		                        LowResOffOnTrans,
		                        LowSpecOffOnTrans;

		private Header[] resolutionGridHeaders;

		/// <summary>
		/// The authored navigation of each grid button, cached once so every page refresh starts
		/// from it before the edge links are rewired.
		/// </summary>
		UnityEngine.UI.Navigation[] resolutionGridNavs;

		private Resolution[] resolutions;

		UnityEngine.UI.Navigation leftPagNav;

		UnityEngine.UI.Navigation rightPagNav;

		UnityEngine.UI.Navigation topNav;

		private int resolutionStartingIndex;

		/// <summary>
		/// Index of the applied resolution in resolutions; it is -1 when the saved resolution is
		/// not in the list.
		/// </summary>
		private int resolutionOptionSelectIndex;

		private int maxPages;

		private void OnEnable()
		{
			GrabResolutionsAndHeaders();

			resolutionOptionSelectIndex = GetResolutionIndexOfCurrentResolution();

			UpdateAAText();
			UpdateFullscreenText();
			UpdateResolutionText();
			UpdateVSyncText();
			UpdateLowResText();
			UpdateLowSpecText();

			// Settings store 0..1, while the slider works in 0.05..0.95: a stored 0.5 stays 0.5
			// and a stored 1 becomes 0.95. FOVSliderChange reverses this mapping.
			FOVSlider.DefaultValue = (SettingsController.NormalziedFieldOfView * .9f) + .05f;
			FOVSlider.UpdateSliderValue(FOVSlider.DefaultValue, false);
			SetFOVText();

			// Rounds down to the page that holds the current resolution: with 6 headers, index 14
			// gives 14 / 6 * 6 = 12. An index of -1 gives 0 through integer division, which is the
			// first page.
			resolutionStartingIndex = (resolutionOptionSelectIndex / resolutionGridHeaders.Length) * resolutionGridHeaders.Length;
			UpdateResolutionGrid();

			// Uses the same 0.05..0.95 slider mapping as the FOV slider.
			BrightnessSlider.DefaultValue = (SettingsController.brightness * .9f) + .05f;
			BrightnessSlider.UpdateSliderValue(BrightnessSlider.DefaultValue, false);
		}

		private void OnDisable()
		{
			SettingsController.ApplyVideoSettings(false);
			SettingsController.SaveSettings(false);
		}

		/// <summary>
		/// Builds the resolution list and header caches only on the first enable; later enables
		/// reuse them. Inactive headers are included because pages hide some buttons.
		/// </summary>
		private void GrabResolutionsAndHeaders()
		{
			if(resolutions == null || resolutionGridHeaders == null)
			{
				resolutions = GetAppropriateResolutions();

				resolutionGridHeaders = ResolutionGrid.GetComponentsInChildren<Header>(true);
				resolutionGridNavs = new UnityEngine.UI.Navigation[resolutionGridHeaders.Length];
				for(var i = 0; i < resolutionGridHeaders.Length; i++)
				{
					resolutionGridNavs[i] = resolutionGridHeaders[i].GetComponent<Button>().navigation;
				}
				leftPagNav = LeftPaginatorHeader.GetComponent<Button>().navigation;
				rightPagNav = RightPaginatorHeader.GetComponent<Button>().navigation;
				topNav = TopHeader.GetComponent<Button>().navigation;

				// Ceiling division: 14 resolutions over 6 headers gives 3 pages.
				maxPages = Mathf.CeilToInt((float)resolutions.Length / (float)resolutionGridHeaders.Length);
			}
		}

		/// <summary>
		/// Copies Screen.resolutions into a new array in the same order, without filtering.
		/// </summary>
		private Resolution[] GetAppropriateResolutions()
		{
			var screenRes = Screen.resolutions;

			var foundRes = new List<Resolution>();
			foreach(var res in screenRes)
			{
				foundRes.Add(res);
			}

			return foundRes.ToArray();
		}

		/// <summary>
		/// Returns the first entry that matches the saved width and height. Refresh rate is not
		/// compared, so when several rates exist the earliest listed one is chosen.
		/// </summary>
		private int GetResolutionIndexOfCurrentResolution()
		{
			for(var i = 0; i < resolutions.Length; i++)
			{
				var res = resolutions[i];
				if(res.width == SettingsController.ScreenResolution.width)
				{
					if(res.height == SettingsController.ScreenResolution.height)
					{
						return i;
					}
				}
			}

			return -1;
		}

		private void UpdateAAText()
		{
			// Shows the sample count, for example "[4X]".
			AAStatusText.text = "[" + QualitySettings.antiAliasing + "X]";
		}

		private void UpdateFullscreenText()
		{
			if(FullscreenOffOnTrans == null)
				FullscreenOffOnTrans = FullscreenOffOnText.GetComponent<TranslationHook>();

			FullscreenOffOnTrans.Key = Screen.fullScreen ? OnText : OffText;
			FullscreenOffOnTrans.Refresh();
		}

		private void UpdateResolutionText()
		{
			ResolutionStatusText.text = "[" + SettingsController.ScreenResolution.width + " x " + SettingsController.ScreenResolution.height + "]";
		}

		private void UpdateVSyncText()
		{
			if(VSyncOffOnTrans == null)
				VSyncOffOnTrans = VSyncOffOnText.GetComponent<TranslationHook>();

			// Any vSyncCount other than 0 is shown as on.
			VSyncOffOnTrans.Key = QualitySettings.vSyncCount == 0 ? OffText : OnText;
			VSyncOffOnTrans.Refresh();
		}

		private void UpdateLowResText()
		{
			if(LowResOffOnTrans == null)
				LowResOffOnTrans = LowResOffOnText.GetComponent<TranslationHook>();

			LowResOffOnTrans.Key = (SettingsController.LowResMode) ? OnText : OffText;
			LowResOffOnTrans.Refresh();
		}

		private void UpdateLowSpecText()
		{
			if(LowSpecOffOnTrans == null)
				LowSpecOffOnTrans = LowSpecOffOnText.GetComponent<TranslationHook>();

			LowSpecOffOnTrans.Key = (SettingsController.LowSpecMode) ? OnText : OffText;
			LowSpecOffOnTrans.Refresh();
		}

		private void UpdateResolutionGrid()
		{
			// Pages are counted from 0: a start of 12 with 6 headers is page 2.
			var pageNum = resolutionStartingIndex / resolutionGridHeaders.Length;

			//left
			if(pageNum == 0)
			{
				LeftPaginatorHeader.gameObject.SetActive(false);

				// A hidden paginator cannot keep the selection, so focus moves to the first grid
				// button.
				if(EventSystem.currentSelectedGameObject == LeftPaginatorHeader.gameObject)
				{
					LeftPaginatorHeader.ForceToggle(false);
					EventSystem.SetSelectedGameObject(resolutionGridHeaders[0].gameObject);
				}
			}
			else
			{
				LeftPaginatorHeader.gameObject.SetActive(true);
			}

			//right
			if(pageNum == maxPages - 1)
			{
				RightPaginatorHeader.gameObject.SetActive(false);

				if(EventSystem.currentSelectedGameObject == RightPaginatorHeader.gameObject)
				{
					RightPaginatorHeader.ForceToggle(false);
					EventSystem.SetSelectedGameObject(resolutionGridHeaders[0].gameObject);
				}
			}
			else
			{
				RightPaginatorHeader.gameObject.SetActive(true);
			}

			var i = resolutionStartingIndex;
			int j = 0;
			// last stops at the end of the list on a short final page: a start of 12 with 6
			// headers and 14 resolutions fills two buttons.
			for(var last = Mathf.Clamp(resolutionStartingIndex + resolutionGridHeaders.Length, 0, resolutions.Length); i < last; i++)
			{
				j = i - resolutionStartingIndex;
				var gridHeader = resolutionGridHeaders[j];
				var res = resolutions[i];

				gridHeader.gameObject.SetActive(true);
				// Restores the authored navigation before the edge links below overwrite part of
				// it.
				gridHeader.GetComponent<Button>().navigation = resolutionGridNavs[j];
				gridHeader.HeaderText = res.width + " x " + res.height + " @" + res.refreshRate;

			}
			// Number of buttons filled on this page; it limits the link targets below to visible
			// buttons.
			var numActive = i - resolutionStartingIndex;

			//disable any uniitialized buttons; number of resolutions isn't always a
			//multiple of 6
			j++;
			// Starts one past the last filled button.
			for(; j < resolutionGridHeaders.Length; j++)
			{
				var gridHeader = resolutionGridHeaders[j];
				gridHeader.gameObject.SetActive(false);
			}

			//pull first and last button into nav system
			j = 0;
			int leftIndex = 0, rightIndex = 0;
			// Finds the visible button closest to each paginator by squared distance; on a tie the
			// earlier index is kept.
			for(; j < numActive; j++)
			{
				if(j != leftIndex)
				{
					//leftmost is a special case
					//find the closest one to left pagination
					var firstDist = (LeftPaginatorHeader.transform.position
					- resolutionGridHeaders[leftIndex].transform.position).sqrMagnitude;
					var thisDist = (LeftPaginatorHeader.transform.position
					- resolutionGridHeaders[j].transform.position).sqrMagnitude;
					if(thisDist < firstDist)
						leftIndex = j;
				}

				if(j != rightIndex)
				{
					var firstDist = (RightPaginatorHeader.transform.position
					- resolutionGridHeaders[rightIndex].transform.position).sqrMagnitude;
					var thisDist = (RightPaginatorHeader.transform.position
					- resolutionGridHeaders[j].transform.position).sqrMagnitude;
					if(thisDist < firstDist)
						rightIndex = j;
				}
			}
			// Navigation is a struct, so each copy is edited and then assigned back to the Button
			// for the change to take effect.
			var nav = leftPagNav;
			nav.selectOnRight = resolutionGridHeaders[leftIndex].GetComponent<Selectable>();
			LeftPaginatorHeader.GetComponent<Button>().navigation = nav;
			nav = resolutionGridNavs[leftIndex];
			nav.selectOnLeft = LeftPaginatorHeader.GetComponent<Selectable>();
			resolutionGridHeaders[leftIndex].GetComponent<Button>().navigation = nav;

			nav = rightPagNav;
			nav.selectOnLeft = resolutionGridHeaders[rightIndex].GetComponent<Selectable>();
			RightPaginatorHeader.GetComponent<Button>().navigation = nav;
			nav = resolutionGridNavs[rightIndex];
			nav.selectOnRight = RightPaginatorHeader.GetComponent<Selectable>();
			resolutionGridHeaders[rightIndex].GetComponent<Button>().navigation = nav;

			// The last two visible buttons navigate down to TopHeader, and TopHeader navigates up
			// to whichever of them has an even index; for example, with 5 visible buttons, 3 and 4
			// link down and TopHeader links up to 4.
			for(j = Mathf.Clamp(numActive - 2, 0, resolutionGridHeaders.Length); j < numActive; j++)
			{
				nav = resolutionGridNavs[j];
				nav.selectOnDown = TopHeader.GetComponent<Selectable>();
				resolutionGridHeaders[j].GetComponent<Button>().navigation = nav;
				if(j % 2 == 0)
				{
					nav = topNav;
					nav.selectOnUp = resolutionGridHeaders[j].GetComponent<Selectable>();
					TopHeader.GetComponent<Button>().navigation = nav;
				}
			}
		}

		public void AntiAliasingOptionSelect()
		{
			// VideoController.GetNextAALevel supplies the level after the current one, and the
			// result is written to both the settings and QualitySettings.
			SettingsController.AntiAliasing = VideoController.GetNextAALevel(SettingsController.AntiAliasing, true);
			QualitySettings.antiAliasing = (int)SettingsController.AntiAliasing;
			UpdateAAText();
		}

		public void FullscreenOptionSelect()
		{
			SettingsController.FullScreen = !SettingsController.FullScreen;
			Screen.fullScreen = SettingsController.FullScreen;
			UpdateFullscreenText();
		}

		public void ResolutionOptionSelect()
		{
			// Moves to the next resolution, wrapping from the last entry to the first, and applies
			// it with the current fullscreen flag.
			resolutionOptionSelectIndex++;
			if(resolutionOptionSelectIndex >= resolutions.Length)
			{
				resolutionOptionSelectIndex = 0;
			}

			SettingsController.ScreenResolution = resolutions[resolutionOptionSelectIndex];
			Screen.SetResolution(SettingsController.ScreenResolution.width,
			                     SettingsController.ScreenResolution.height,
			                     SettingsController.FullScreen);
			UpdateResolutionText();
		}

		public void ResolutionGridOptionSelect(int gridNumber)
		{
			//grid number
			resolutionOptionSelectIndex = resolutionStartingIndex + (gridNumber - 1);

			ResolutionOptionSelect();
		}

		public void VSyncOptionSelect()
		{
			SettingsController.VSync = !SettingsController.VSync;
			QualitySettings.vSyncCount = SettingsController.VSync ? 1 : 0;
			UpdateVSyncText();
		}

		public void LowResSelect()
		{
			// Only the setting and its label change here; nothing is pushed to Unity in this
			// method.
			SettingsController.LowResMode = !SettingsController.LowResMode;
			UpdateLowResText();
		}

		public void LowSpecSelect()
		{
			SettingsController.LowSpecMode = !SettingsController.LowSpecMode;
			UpdateLowSpecText();
		}

		public void LeftResolutionPaginateOptionSelect()
		{
			// Clamped at 0, and the left paginator is hidden on the first page.
			resolutionStartingIndex = Mathf.Clamp(resolutionStartingIndex - resolutionGridHeaders.Length, 0, resolutions.Length);
			UpdateResolutionGrid();
		}

		public void RightResolutionPaginateOptionSelect()
		{
			// Not clamped here; UpdateResolutionGrid hides the right paginator on the last page.
			resolutionStartingIndex = resolutionStartingIndex + resolutionGridHeaders.Length;
			UpdateResolutionGrid();
		}

		public void FOVSliderChange(float val)
		{
			// Reverses the OnEnable mapping: a slider value of 0.95 gives 1 and 0.05 gives 0. The
			// camera then takes SettingsController.FieldOfView and snaps to it.
			var goodVal = (val - .05f) / .9f;

			SettingsController.NormalziedFieldOfView = goodVal;
			StrafeMan_Controller.playerComponent.myCamera.RenderingFieldOfView = SettingsController.FieldOfView;

			StrafeMan_Controller.playerComponent.myCamera.SnapZoom();

			SetFOVText();
		}

		private void SetFOVText()
		{
			// The label suffix shows the camera's current rendering field of view.
			FOVHook.Suffix = " " + StrafeMan_Controller.playerComponent.myCamera.RenderingFieldOfView;
			FOVHook.Refresh();
		}

		public void OnBrightnessChange(float val)
		{
			// Normalised in the same way as FOV, then mapped to -0.1..0.1: 0.5 gives 0 and 1 gives
			// 0.1.
			SettingsController.brightness = (val - .05f) / .9f;

			ColorCorrectionCurves.brightness = Mathf.Lerp(-.1f,
			                                              .1f,
			                                              SettingsController.brightness);

			// UpdateParameters makes the new brightness reach the colour correction on the player
			// camera.
			StrafeMan_Controller.playerComponent.myCameraComponent.GetComponentInChildren<ColorCorrectionCurves>().UpdateParameters();
		}
	}
}
