/*
 * Runs a paged tour inside an alert. Each node in the alert args' NavModel describes one page,
 * which is built by reflection from the node's PageType, filled with the node's text and image,
 * and pushed onto a PageStackGizmo. The pageIndex field tracks the current node and moves in step
 * with the stack: forward presses call NextPage then Push, and back presses call PrevPage then
 * Pop. Apparate must run first, since it creates the stack and the first page. The accept button
 * and the dismiss rule depend on the Home flags, which are set before Apparate, as the Valrolio
 * subclass does.
 */
using System;
using System.Reflection;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Sounds;
using ZAP.Utils;

namespace Products.DeviceTour
{
    public class DeviceTourAlertGizmo : AlertGizmo
    {
        PageStackGizmo pageStack;

        /// <summary>
        /// Starts at -1 so that the first NextPage call, made by Apparate, advances to node 0.
        /// </summary>
        int pageIndex = -1;

        /// <summary>
        /// When true, each page title is followed by FormattedPageStatusText.
        /// </summary>
        bool appendPageStatusToTitle;

        /// <summary>
        /// Makes the accept button Home on every page, not only on the last one.
        /// </summary>
        bool homeExitsAnywhere;
        /// <summary>
        /// When true, a forward press on the last page plays the error sound instead of dismissing
        /// the alert.
        /// </summary>
        bool homeOnlyExitsLastPage;

        /// <summary>
        /// Prefix for numbered frame images, used when a node has no Image of its own.
        /// </summary>
        ZString assetBase;

        public DeviceTourAlertGizmo()
        {
        }

        public PageStackGizmo PageStack
        {
            get
            {
                return pageStack;
            }
            set
            {
                pageStack = value;
            }
        }

        public bool AppendPageStatusToTitle
        {
            get
            {
                return appendPageStatusToTitle;
            }
            set
            {
                appendPageStatusToTitle = value;
            }
        }

        public bool HomeExitsAnywhere
        {
            get
            {
                return homeExitsAnywhere;
            }
            set
            {
                homeExitsAnywhere = value;
            }
        }

        public bool HomeOnlyExitsLastPage
        {
            get
            {
                return homeOnlyExitsLastPage;
            }
            set
            {
                homeOnlyExitsLastPage = value;
            }
        }

        public ZString AssetBase
        {
            get
            {
                return assetBase;
            }
            set
            {
                assetBase = value;
            }
        }

        /// <summary>
        /// Null unless the alert's Model is a DeviceTourAlertArgs; the paging members below read
        /// Count from it, so it must be non-null once paging starts.
        /// </summary>
        public IZDataList NavModel
        {
            get
            {
                if (Model != null)
                {
                    DeviceTourAlertArgs args = Model as DeviceTourAlertArgs;

                    if (args != null)
                    {
                        return args.NavModel;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// True when pageIndex addresses an existing node, from 0 through Count - 1.
        /// </summary>
        private bool ValidPageIndex
        {
            get
            {
                return (0 <= pageIndex && pageIndex < NavModel.Count);
            }
        }

        private int LastPageIndex
        {
            get
            {
                return NavModel.Count - 1;
            }
        }

        /// <summary>
        /// One-based position: pageIndex 1 with 5 nodes gives "2 of 5".
        /// </summary>
        private ZString PageStatusText
        {
            get
            {
                return ZString.Format("{0} of {1}", pageIndex + 1, NavModel.Count);
            }
        }

        /// <summary>
        /// Wraps the status in Space, LeftParen and RightParen so it can be appended to a title.
        /// </summary>
        private ZString FormattedPageStatusText
        {
            get
            {
                return ZStrings.Space + ZStrings.LeftParen + PageStatusText + ZStrings.RightParen;
            }
        }

        /// <summary>
        /// NextPage moves pageIndex from -1 to 0 and builds the first page, which seeds the new
        /// stack.
        /// </summary>
        public override void Apparate()
        {
            PageStack = new PageStackGizmo(NextPage());
            PageStack.AttachTo(this);
        }

        /// <summary>
        /// Past the end, the index is clamped back to the last index and false is returned. With
        /// Count 3 and index 2, the index moves to 3, fails the check and returns to 2; with an
        /// empty list the clamp gives -1.
        /// </summary>
        private bool IncPageIndex()
        {
            pageIndex++;

            if (!ValidPageIndex)
            {
                pageIndex = NavModel.Count - 1;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Below 0, the index is clamped to 0 and false is returned.
        /// </summary>
        private bool DecPageIndex()
        {
            pageIndex--;

            if (!ValidPageIndex)
            {
                pageIndex = 0;

                return false;
            }

            return true;
        }

        // Step to the next page, and return it, or null if we're beyond the last

        private PageGizmo NextPage()
        {
            // Returns null when the index cannot advance and also when the node at the new index
            // is not a DeviceTourNode; in the second case pageIndex has still moved.
            PageGizmo page = null;

            if (IncPageIndex())
            {
                DeviceTourNode node = NavModel[pageIndex] as DeviceTourNode;

                if (node != null)
                {
                    page = CreatePage(node.PageType);

                    SetDeviceTourPageStuff(page as IDeviceTourPage, node);
                }
            }

            // Runs on both the success path and the clamped path, so the accept button matches
            // whatever index now holds.
            SetAcceptButton();

            return page;
        }

        /// <summary>
        /// Only moves the index; the caller pops the page from the stack.
        /// </summary>
        private void PrevPage()
        {
            DecPageIndex();

            SetAcceptButton();
        }

        /// <summary>
        /// Home is offered on every page when HomeExitsAnywhere is set, and otherwise only on the
        /// last page; with 5 nodes, only index 4 gets Home.
        /// </summary>
        private void SetAcceptButton()
        {
            if (HomeExitsAnywhere || pageIndex == LastPageIndex)
            {
                AcceptButton = ZButton.Home;
            }
            else
            {
                AcceptButton = ZButton.None;
            }
        }

        /// <summary>
        /// Copies the node's data into the page's optional parts. Each part is skipped when the
        /// page leaves it null, and a page that does not implement IDeviceTourPage gets nothing.
        /// </summary>
        private void SetDeviceTourPageStuff(IDeviceTourPage page, DeviceTourNode node)
        {
            if ((page != null) && (node != null))
            {
                // Both indices go to the page so it can work out its own position, for example
                // which navigation tabs to show.
                page.PageIndex = pageIndex;
                page.LastPageIndex = LastPageIndex;

                // hackage!  title2 is an alias of Title

                if (page.Title2 != null && node.PageTitle != null && node.PageTitle != ZStrings.Empty)
                {
                    // Reached only for a non-empty node title; otherwise the page keeps its own
                    // title text.
                    page.Title2.Text = node.PageTitle;

                    if (appendPageStatusToTitle)
                    {
                        page.Title2.Text += FormattedPageStatusText;
                    }
                }

                if (page.Detail != null && node.Detail != null && node.Detail != ZStrings.Empty)
                {
                    page.Detail.Text = node.Detail;

                    // A TextSize of 0 means the page keeps its own detail size.
                    if (node.TextSize != 0)
                    {
                        page.Detail.Size = node.TextSize;
                    }
                }

                if (page.Status != null)
                {
                    // Status text is set on every page that has a status part, whether or not the
                    // node has a title.
                    page.Status.Text = PageStatusText;
                }

                PageGizmo origPage = page as PageGizmo;

                if (origPage != null)
                {
                    // A node's own image takes precedence over the numbered asset frame and is
                    // loaded now; with neither an image nor an AssetBase, the page resource is
                    // left alone.
                    if (node.Image != null)
                    {
                        origPage.Resource = node.Image;
                        node.Image.Load();
                    }
                    else if (AssetBase != null)
                    {
                        // hackage! we need a frame number between 1 and 8
                        ZString frameName = ZString.Format("{0}{1:00}.png", AssetBase, pageIndex + 1);

                        // The frame name formats pageIndex + 1 as two digits, so pageIndex 2
                        // yields AssetBase followed by "03.png".
                        origPage.Resource = new ZImage(frameName, false, true);
                    }
                }
            }
        }

        //
        // CreatePage() -- create a page of the specified type
        //

        private PageGizmo CreatePage(Type pageType)
        {
            // The page type must declare its own public parameterless constructor; without one,
            // GetConstructor returns null and the Invoke call fails. A type that is not a
            // PageGizmo fails the cast.
            ConstructorInfo constructorInfo = pageType.GetConstructor(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);

            return (PageGizmo) constructorInfo.Invoke(null);
        }

        /// <summary>
        /// Only button presses are handled here; releases and all other events fall through to the
        /// base class.
        /// </summary>
        public override bool HandleUIEvent(ZUIEvent evt)
        {
            ZButtonEvent buttonEvent = evt as ZButtonEvent;

            if (buttonEvent != null && buttonEvent.State == ZButtonState.Pressed)
            {
                switch (buttonEvent.Button)
                {
                    case ZButton.Left:
                    case ZButton.Back:
                    case ZButton.Previous:

                        // The first page is never popped, so a back press on a one-page stack only
                        // plays the error sound.
                        if (pageStack.Count > 1)
                        {
                            // The index steps back together with the pop, so both refer to the
                            // same page.
                            PrevPage();
                            pageStack.Pop();
                        }
                        else
                        {
                            ZSystemSounds.Play(ZSounds.bonk);
                        }

                        return true;

                    case ZButton.Select:
                    case ZButton.Right:
                    case ZButton.Next:
                        
                        // By this point NextPage has moved pageIndex, or has clamped it to the
                        // last index when there is no next node.
                        PageGizmo page = NextPage();
                        
                        if (page != null)
                        {
                            pageStack.Push(page);
                        }
                        else if (pageIndex == LastPageIndex && !homeOnlyExitsLastPage)
                        {
                            // We couldn't step any further, so we must be at the end
                            
                           ZAlertManager.Instance.DismissAlert(Model, ZAlertResult.Cancel);
                        }
                        else
                        {
                            // Reached when more nodes remain but no page was built, or when on the
                            // last page with homeOnlyExitsLastPage set.
                            ZSystemSounds.Play(ZSounds.bonk);
                        }

                        return true;
                }
            }

            return base.HandleUIEvent(evt);
        }
    }
}
