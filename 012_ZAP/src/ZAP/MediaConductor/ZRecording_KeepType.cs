/*
 * Three choices: Newest, Oldest or Best. Newest is the zero default.
 */
namespace ZAP.MediaConductor {
	public enum ZRecording_KeepType {
		Newest,
		Oldest,
		Best
	}
}
