/*
 * Each time the object is enabled, loads one save slot. It shows the empty view when there is no
 * save, or the data view with the save number, date and save point name.
 */
using System;
using TMPro;
using UnityEngine;

namespace com.dravevik.playmaker
{
public class SaveSlotDisplay : MonoBehaviour {

	public CrowCountrySaveSlotID	slotID;

	public GameObject					emptyContainer;
	public GameObject					hasDataContainer;
	public TMP_Text					saveNumber;
	public TMP_Text					saveDate;
	public TMP_Text					saveLocation;

	void OnEnable()
	{
		CrowCountrySaveSlot save = CrowCountrySave.LoadFromSlot((int)slotID, false);
		SetSlot(save);
	}

	void SetSlot(CrowCountrySaveSlot slot)
	{
		if(slot == null)
		{
			emptyContainer.SetActive(true);
			hasDataContainer.SetActive(false);
		}
		else
		{
			emptyContainer.SetActive(false);
			hasDataContainer.SetActive(true);
			saveNumber.text = slot.lastSaveNumber.ToString();
			// lastSaveTime is read as a Windows file time in UTC and shown as a short date in the
			// current culture.
			saveDate.text = DateTime.FromFileTimeUtc(slot.lastSaveTime).ToShortDateString();
			saveLocation.text = slot.lastSavePointName;
		}

	}

}

}
