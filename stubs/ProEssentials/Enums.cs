// Stand-in for the chart library's enumerations: the members that the chart code sets and compares.
namespace Gigasoft.ProEssentials.Enums
{
    public enum HotSpotType
    {
        hsNone,
        hsTableAnnotation,
        hsGraphAnnotation,
        hsXAxis,
        hsGraphInfo,
        hsLegendInfo,
        hsGraphBackground
    }

    // Codes of graph annotation points. The chart code also writes some of them as plain numbers
    // (0 text, 38 and 45 a line from one point to the next, 199/200/55 a shaded band).
    public enum AnnotationGraphType
    {
        Text = 0,
        FloatingPointText = 1,
        SolidBox = 2,
        LineStart = 38,
        LineContinue = 45,
        LineWithArrowhead = 46,
        BandColor = 55,
        BandStart = 199,
        BandEnd = 200
    }

    public enum AnnotationHotSpot { None, AnnotationLine, AnnotationY, LowerLeft }
    public enum LegendAnnotationType { None, lsLineSample, asHotSpotArrow, LargeCross }
    public enum TAJustification { TAJustificationLeft, TAJustificationCenter, TAJustificationRight }
    public enum SGraphTALocation { TALocationTopLeftMax }
    public enum TAMoveable { TAMoveableColumns }
    public enum LineAnnotationType { ThinSolid, Dot, Dash, AtMaximum }
    public enum AnnotationInFront { ShowLineInFrontOfGraph, Behind }
    public enum LineType { ThinSolid, MediumSolid, ExtraThickSolid, Dots_Small }
    public enum MenuControl { Hide }
    public enum CustomMenuState { Normal, Checked, Grayed }
    public enum PlotGradientStyle { BackwardDiagonal }
    public enum BevelStyle { Raised }
    public enum SplineBevelStyle { Raised }
    public enum DataShadows { Shadows }
    public enum SGraphPlottingMethod { Line }
    public enum ThreeDGraphPlottingMethod { BarGraphXY }
    public enum GridLineControl { Both, YAxis, XAxis }
    public enum GridStyle { Thin, Dot }
    public enum AllowZooming { None }
    public enum LegendStyle { OneLineInsideAxis }
    public enum QuickStyle { MediumInset, DarkNoBorder }
    public enum TextShadows { ShadowedText }
    public enum FontSize { Medium, Large }
    public enum DataPrecision { TwoDecimals }
    public enum RenderEngine { GdiPlus }
    public enum ShadingStyle { DataColor }
    public enum ShowBoundingBox { DefaultOnReset }
    public enum RotationDetail { Solid }
    public enum RotationIncrement { Default }
    public enum AllowUserInterface { Customize }
    public enum ExportSizeDef { UseSimpleDialog }
    public enum ManualScaleControl { Both }
    public enum MultiAxisStyle { SeparateAxes }
    public enum MultiAxesSeparators { Thin }
}
