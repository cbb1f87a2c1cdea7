/*
 * Test fixture that resolves the songs list at a fixed library path and subscribes to its state
 * changes. Once the list reports Ready, it checks each item. Results are reported by posting
 * PassedEvent or FailedEvent. TearDown removes the subscription so the list does not keep calling
 * into a finished fixture.
 */
using System.Runtime.CompilerServices;

using ZAP.Core;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.MediaLibrary;
using ZAP.MixMaster;

using ZAP.Tests;

namespace ZAP.MediaLibrary {
	[TestFixture]
	public class ZMediaDataListTests {

		public ZMediaDataListTests() { }

   		private ZDataStateDelegate dataStateDel;
		IZDataState dataState;

		[SetUp]
		public void EVSetup() {
		}

		[TearDown]
			public void EVTearDown() {
			if (dataState != null && dataStateDel != null) {
				dataState.OnStateChange -= dataStateDel;
				dataStateDel = null;
				dataState = null;

			}
		}

		[HandlesEvents]
		[Test]
		public void EnumerateAllSongs() {
			this.dataStateDel = new ZDataStateDelegate(EnumerateAllSongsDSDelegate);
			dataState = ZData.Resolve((ZString) "/Library/Music/Songs") as IZDataState;
			dataState.OnStateChange += this.dataStateDel;
			// Calling the handler with the current status covers a list that is already Ready or
			// in Error, where no further state change may arrive. A list that is still Loading is
			// checked on a later callback instead.
			EnumerateAllSongsDSDelegate(dataState, dataState.Status);
		}

		private void EnumerateAllSongsDSDelegate(IZDataState state, ZDataStatus status) {
			if (state != null) {
				if (status == ZDataStatus.Error) {
					// Load errors are posted to the parent context, while every other result goes
					// to the current context.
					ZContext.Context.Parent.PostEvent(new FailedEvent("DataList failed to load!  Probable bad path issue."));
					return;
				}
				else if (status == ZDataStatus.Loading) {
					return;
				} else if (status == ZDataStatus.Ready) {
					IZDataList l = state as IZDataList;
					ZMediaListIterator zmli = ZMediaList.IteratorFor(l);
					while (zmli.MoveNext()) {
						ZMediaObject zldi = zmli.Current as ZMediaObject;
						// A null item posts a FailedEvent but the loop keeps going, and
						// PassedEvent is still posted once iteration ends.
						if (zldi == null) {
							ZContext.Context.PostEvent(new FailedEvent("Null media object"));
						}
					}

					ZContext.Context.PostEvent(new PassedEvent());

				}
			} else {
				ZContext.Context.PostEvent(new FailedEvent("DataList is NULL!"));
			}
		}

	}
}
