namespace NorleNo.Extensions.Common
{
    /// <summary>Allows extending the tab param editor default tabs by referencing the control areas: 
    /// Top, Bottom, Inner Left Top, Inner Left Bottom, Inner Right Top, and Inner Right Bottom.</summary>
    public class CyTabParamEditorDefaultPageExtender
    {
        /// <summary>Allows for extending the content area outside of any tabs meant for the entire display area.</summary>
        public ICyTabParamEditorDefaultPageControl OuterTopControl {get; set;}

        /// <summary>Allows for extending the content area outside of any tabs meant for the entire display area.</summary>
        public ICyTabParamEditorDefaultPageControl OuterBottomControl { get; set; }

        /// <summary>Allows for extending the content area within the left tab's top control.</summary>
        public ICyTabParamEditorDefaultPageControl InnerLeftTopControl { get; set; }

        /// <summary>Allows for extending the content area within the left tab's bottom control.</summary>
        public ICyTabParamEditorDefaultPageControl InnerLeftBottomControl { get; set; }

        /// <summary>Allows for extending the content area within the right tab's top control.</summary>
        public ICyTabParamEditorDefaultPageControl InnerRightTopControl { get; set; }

        /// <summary>Allows for extending the content area within the right tab's bottom control.</summary>
        public ICyTabParamEditorDefaultPageControl InnerRightBottomControl { get; set; }


        /// <summary>
        /// Refreshes the outer slots first, then the left inner pair, then the right inner pair; a
        /// slot left null is skipped.
        /// </summary>
        internal void RefreshAll(CyQueryArgs args) {
            if (OuterTopControl != null) OuterTopControl.Refresh(args);
            if (OuterBottomControl != null) OuterBottomControl.Refresh(args);

            if (InnerLeftTopControl != null) InnerLeftTopControl.Refresh(args);
            if (InnerLeftBottomControl != null) InnerLeftBottomControl.Refresh(args);

            if (InnerRightTopControl != null) InnerRightTopControl.Refresh(args);
            if (InnerRightBottomControl != null) InnerRightBottomControl.Refresh(args);
        }
    }
}
