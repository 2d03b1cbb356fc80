namespace com.dravevik.general.promises {
	/// <summary>
	/// A promise starts PENDING and settles once, to RESOLVED or REJECTED.
	/// </summary>
	public enum PromiseState {
		PENDING,
		RESOLVED,
		REJECTED
	}
}
