/*
 * Provides test helpers through one static Instance. ZMLIterFromDataList copies the media objects
 * in a data list into a new media list and returns an iterator over that list, and
 * PublicConductorActions names the conductor commands that the tests can drive.
 */
namespace ZAP.MediaConductor
{
public class	TestingUtils
{
	public TestingUtils()
	{
	}

	public static TestingUtils	Instance = new TestingUtils();

	public ZAP.MediaUtils.ZMediaListIterator		ZMLIterFromDataList(ZAP.Core.IZDataList dataList)
	{
        ZAP.MediaUtils.ZMediaList ml = new ZAP.MediaUtils.ZMediaList();
        // A null list yields an iterator over an empty media list.
        if (dataList == null)
            return ml.NewIterator();
        for (int i = 0; i < dataList.Count; i++)
        {
            // Items that are not media objects are skipped rather than failing the conversion.
            ZAP.MediaUtils.ZMediaObject song = dataList[i] as ZAP.MediaUtils.ZMediaObject;
            if (song != null)
            {
                ml.Add(song);
            }
        }
        ZAP.MediaUtils.ZMediaListIterator mlIter = ml.NewIterator();
        return mlIter;
	}
	
	public enum PublicConductorActions
	{
		SkipForward,
		SkipBackwards,
		DoubleSkipBackwards,
		Rewind,
		FastForward,
		Pause,
		Play,
		PlayMedia,
		PauseToggle,
		Reset,
		Replay,
		StopMedia
	} 
}

}
