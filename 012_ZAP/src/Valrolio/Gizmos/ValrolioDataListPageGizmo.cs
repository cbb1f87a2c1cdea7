namespace Valrolio.Gizmos
{
    /// <summary>
    /// Page that pushes its own Title to the owning stack's title bar when it becomes active.
    /// </summary>
    public class ValrolioDataListPageGizmo : StatusPageGizmo
    {
        public ValrolioDataListPageGizmo() : base()
        {
        }

        public override void Activate()
        {

            // update the titlebar, which will be visible because we are on the pagestack

            if (PageStack != null)
            {
                // The cast assumes the page sits on an ValrolioPageStackGizmo; any other stack type
                // throws here.
                TitleBarGizmo titleBar = ((ValrolioPageStackGizmo)PageStack).TitleBar;

                if (titleBar != null)
                {
                    // Done before base.Activate so the title is already set when the base
                    // activation runs.
                    titleBar.Title = Title;
                }
            }

            // call base class
			
            base.Activate();
        }

    }
}
