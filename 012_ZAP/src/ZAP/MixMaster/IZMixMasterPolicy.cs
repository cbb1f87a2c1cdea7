/*
 * Policy contract for building mix lists and deciding which refreshes are due. Each Need… query
 * has a matching StoreSuccessful… method, and NeedDownloadRatings answers with a three-way
 * RatingsDownloadType instead of a bool.
 */
namespace ZAP.MixMaster
{
	/// <summary>
	/// Answer from NeedDownloadRatings: none, incremental or full; NotNeeded is the zero default.
	/// </summary>
	public enum RatingsDownloadType {
		NotNeeded,
		IncrementalNeeded,
		FullNeeded
	}
	
	public interface IZMixMasterPolicy
	{
		ZAP.MediaUtils.ZMediaList MixAllLists();
		ZAP.MediaUtils.ZMediaList MixList(ZMixlistMediaObject mixlist, bool initialFill);
		
		bool NeedRootLicenseUpdate(ZAP.Core.ZString provider);
		void StoreSuccessfulRootLicense(ZAP.Core.ZString provider);

		bool NeedGetMoreMusicRefresh();
		void StoreSuccessfulGetMoreMusic();

		bool NeedLaunchCastRefresh();

		bool NeedCapabilitiesRefresh();
		void StoreSuccessfulCapabilitiesRefresh();

		void StoreSuccessfulLaunchcastRefresh();

		RatingsDownloadType NeedDownloadRatings();
		void StoreSuccessfulDownloadRatings();
		
		bool ShouldForceMixMasterConnections();

		bool ShouldAddToMixList(ZAP.MediaUtils.ZMediaObject mediaObject);
		
		ZAP.Core.ZString ServiceForRealm(ZAP.Core.ZString realm);
	}
}
