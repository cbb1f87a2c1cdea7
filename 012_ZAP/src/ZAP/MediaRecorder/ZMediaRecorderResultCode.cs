namespace ZAP.MediaRecorder {
	/// <summary>
	/// All positive fields are specific to this facility. All
	/// negative fields are inherited from other facilities.
	/// </summary>
	public enum ZMediaRecorderResultCode {
		/// <summary>
		/// NotRecordableType is BASE - 1, that is -7001.
		/// </summary>
		NotRecordableType			= BASE - 1,
		OK							= 0,
		BASE						= -7000,
	}
}
