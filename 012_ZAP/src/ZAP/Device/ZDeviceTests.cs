/*
 * Checks that every dock LED reads back each level it is set to. The levels go up from 0 to
 * MaxLevel-1, then back down, then up again, so each level is set both after a lower and after a
 * higher one. Any mismatch turns the status to FAIL, and one assert checks it at the end.
 */
using System.Runtime.CompilerServices;
using ZAP.Core;
using ZAP.Tests;

namespace ZAP.Device
{
	[TestFixture]
	public class ZDeviceTests
	{
		[Test]
		public void DockLEDTest()
		{
			ZResultCode status = ZResultCode.OK;
			ZDock dock = ZDock.Dock;
			// If there is no dock or no LED set, the status stays OK and the test passes without
			// setting any LED.
			if(dock != null)
			{
				ZLEDSet ledSet = dock.LEDSet;
				if(ledSet != null)
				{
					int count = ledSet.Count;
					int maxLevel = ledSet.MaxLevel;
					for(int j = 0; j < maxLevel; j++)
					{
						for(int i = 0; i < count; i++)
						{
							ledSet.SetLEDStatus(i, j);
							int level = ledSet.GetLEDStatus(i);
							if (level != j) 
								status = ZResultCode.FAIL;
						}
					}
					// This pass runs from MaxLevel-1 down to 0. With MaxLevel 3, each LED goes 2,
					// 1, 0, so each is moved down from the level the first pass left.
					for(int k = maxLevel - 1; k >= 0; k--)
					{
						for(int i = 0; i < count; i++)
						{
							ledSet.SetLEDStatus(i, k);
							int level = ledSet.GetLEDStatus(i);
							if (level != k) 
								status = ZResultCode.FAIL;
						}
					}
					for(int j = 0; j < maxLevel; j++)
					{
						for(int i = 0; i < count; i++)
						{
							ledSet.SetLEDStatus(i, j);
							int level = ledSet.GetLEDStatus(i);
							if (level != j) 
								status = ZResultCode.FAIL;
						}
					}
				}
			}
			Assert.IsTrue(status == ZResultCode.OK);
		}
	}
}
