/*
 * Placeholder gadget with fixed identity values and no page. Init only keeps the matrix service
 * and always reports success.
 */
using System;
using ZENRATOR;

namespace WELTEZA2Console
{
    /// <summary>
    /// Test gadget with an empty page, shown by GadgetManager.LoadDefaultGadget.
    /// </summary>
    class DummyPage : GadgetBase
    {
        public override string AppName { get { return "Dummy"; } }
        public override Version AppVersion { get { return new Version(1, 0, 0, 0); } }
        public override string AppContractName { get { return "Dummy"; } }
        public override int AppID { get { return 0; } }
        public override GadgetGroupID GroupID { get { return GadgetGroupID.Others; } }
        public override int Order { get { return 0; } }
        /// <summary>
        /// A null page means ShowGadget in MainWindowViewModel sets CurrentPage to null, so the
        /// content area shows nothing.
        /// </summary>
        public override object MainPage { get { return null; } }

        public override bool Init(IMatrix matrixService)
        {
            MatrixService = matrixService;
            return true;
        }
    }
}
