/*
 * System Backtrack gadget whose page and view model come from MEF composition over its own
 * assembly during Init. MainPage stays null until that composition succeeds. OnShow and OnHide
 * only raise GadgetIsShowing and GadgetIsHiding, with null event arguments, for any subscribers.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using ZENRATOR;

namespace SystemBacktrack
{
    public class SystemBacktrackGadget : GadgetBase
    {
        /// <summary>
        /// Filled by ComposeParts from the export with this contract name. It is null before Init
        /// or if composition fails.
        /// </summary>
        [Import("SystemBacktrack.MainPage")]
        object _mainPage;

        // Basic information
        public override string AppName { get { return "System Backtrack"; } }
        public override Version AppVersion { get { return new Version(0, 1, 0, 0); } }
        public override string AppContractName { get { return "SystemBacktrack"; } }
        public override int AppID { get { return 22; } }
        public override GadgetGroupID GroupID { get { return GadgetGroupID.ProductivityKit; } }
        public override int Order { get { return 6; } }

        public event EventHandler GadgetIsHiding;
        public event EventHandler GadgetIsShowing;

        public SystemBacktrackGadget()
        {

        }

        public override object MainPage
        {
            get
            {
                return _mainPage;
            }
        }

        /// <summary>
        /// Composes this assembly's parts. This instance is exported as "Plugin.Gadget" (type IGadget)
        /// and the matrix as "IMatrix", so the view model's imports get them and _mainPage gets the view.
        /// </summary>
        public override bool Init(IMatrix matrix)
        {
            bool ret = false;
            MatrixService = matrix;
            try
            {
                var catalog = new AssemblyCatalog(Assembly.GetExecutingAssembly());
                var container = new CompositionContainer(catalog);
                container.ComposeExportedValue<IGadget>("Plugin.Gadget", this);
                container.ComposeExportedValue<IMatrix>("IMatrix", matrix);
                // Any composition failure, such as a missing or duplicated MainPage export, lands
                // in the catch below, and Init returns false.
                container.ComposeParts(this);
                ret = true;
            }
            catch (Exception)
            {

            }
            return ret;
        }

        override public bool OnShow()
        {
            if (GadgetIsShowing != null)
                GadgetIsShowing(this, null);
            return true;
        }

        public override bool OnHide()
        {
            if (GadgetIsHiding != null)
                GadgetIsHiding(this, null);
            return true;
        }
    }
}
