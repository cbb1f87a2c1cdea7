/*
 * Contract for media that can record into a named section, record from a pause buffer and stop,
 * and that reports status changes with itself as sender; VisibleRecording is write-only.
 */
using ZAP.Core;

namespace ZAP.MediaUtils {
	public delegate void IZRecordableStatusDelegate(IZRecordable media, ZRecordable_Status status);

	public interface IZRecordable {
		ZMediaObject ParentMediaObject { get; }
		bool VisibleRecording { set; }

		event IZRecordableStatusDelegate OnStatusChange;

		void Record(ZRecordable_RecordFlags flags, ZString sectionName);
		void StopRecording();
		void PauseBufferRecord(ZString sectionName);
		void RemovedFromPauseBuffer();
	}
}
