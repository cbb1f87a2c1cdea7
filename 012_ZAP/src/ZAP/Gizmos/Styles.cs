/*
 * Holds one shared Styles object with two alternate button fields. The nested component's Init
 * creates it and Shutdown clears it, so Instance is null before Init and after Shutdown. The
 * component declares ZAPManager's component as its dependency and returns that one shared array on
 * every read.
 */
using System;
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class Styles
    {
        static private Styles instance;
        public ZButton AltBackButton;
        public ZButton AltSelectButton;

        private Styles ( ) { }

        static public Styles Instance
        {
            get { return instance; }
        }

        static private void Init ( )
        {
            instance = new Styles();
        }
		
        static private void Shutdown()
        {
            instance = null;
        }

        public class Component : ZAP.Core.ZComponent
        {
            private static readonly Type[] dependencies =
            {
                typeof ( ZAP.Core.ZAPManager.Component )
            };

            public override Type[] Dependencies
            {
                get { return dependencies; }
            }

            public override void Init ( )
            {
                Styles.Init ( );
            }

            public override void Shutdown ( )
            { 
                Styles.Shutdown ( );
            }
        }
    }
}
