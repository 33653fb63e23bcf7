/*
 * Each frame it sums the sizes of the active FakeFileSize objects and counts them, then writes
 * three localized texts: total bytes, the file count on this object's own Text, and totalFreeSpace
 * minus the total as bytes free.
 */
using UnityEngine;
using UnityEngine.UI;

public class DOSScreenFileSize : MonoBehaviour 
{
	public Text bytesText;
	
	public Text freeSpaceText;
	
	public int totalFreeSpace = 0;
	
	public FakeFileSize[] files;
	
	private Text fileNumber;
	
	public string bytesKey;
	public string filesKey;
	public string bytesFreeKey;
	
	void Start () 
	{
		fileNumber = GetComponent<Text>();
	}
	
	void Update () 
	{
		int totalFileSize = 0;
		int fileCounter = 0;
		for(int i=0; i<files.Length; i++)
		{
			// Inactive files count toward neither the sum nor the count, so hiding a file raises
			// the free figure by its size.
			if(files[i].gameObject.activeSelf)
			{
				totalFileSize += files[i].fileSizeInBytes;
				fileCounter++;
			}
		}
		
		bytesText.text = totalFileSize.ToString("n0", SettingsController.NumberFormatting)+ " " + SmartLocalization.LanguageManager.Instance.GetTextValue(bytesKey);
		fileNumber.text = fileCounter.ToString("n0", SettingsController.NumberFormatting)+ " " + SmartLocalization.LanguageManager.Instance.GetTextValue(filesKey);
		freeSpaceText.text = (totalFreeSpace - totalFileSize).ToString("n0", SettingsController.NumberFormatting) + " " + SmartLocalization.LanguageManager.Instance.GetTextValue(bytesFreeKey);
	}
}
