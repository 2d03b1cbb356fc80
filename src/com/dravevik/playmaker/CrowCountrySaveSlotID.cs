namespace com.dravevik.playmaker
{
	/// <summary>
	/// The three save slots. Each value is the slot number that CrowCountrySave takes as an int.
	/// </summary>
	public enum CrowCountrySaveSlotID
	{
		SLOT_1 = 1,
		SLOT_2 = 2,
		SLOT_3 = 3
	}
}
