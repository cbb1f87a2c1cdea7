namespace ZAP.MediaConductor {
	/// <summary>
	/// All positive fields are specific to this facility. All
	/// negative fields are inherited from other facilities.
	/// </summary>
	public enum ZRecordingResultCode {
		/// <summary>
		/// Members are ordered by hand, not by value; each error is BASE minus a small offset, so
		/// NotRecordableFavorite is -7505.
		/// </summary>
		NotRecordableFavorite 	= BASE - 5,
		OK				= 0,
		/// <summary>
		/// Codes of this facility lie between BASE (-7500) and LAST (-7999).
		/// </summary>
		LAST			= -7999,
		BASE			= -7500,
		NotRecordableNotFavorite = BASE - 6,
		NotRecordable 	= BASE - 1,
		RecordingCanceled = BASE - 3,
		NoSourceSignal	= BASE - 4,
		NotLoveableNonMusic = BASE - 2
	}
}
