// Stand-in for the chart library's enumerations: the members that the chart code sets and compares.
namespace Gigasoft.ProEssentials.Enums
{
    public enum HotSpotType
    {
        hsNone,
        hsTableAnnotation,
        hsGraphAnnotation,
        hsXAxis,
        hsYAxis,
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
    public enum SGraphTALocation { TALocationTopLeftMax, TALocationTopRight, TALocationBottomLeft }
    public enum TAMoveable { TAMoveableNone, TAMoveableColumns }
    public enum LineAnnotationType { ThinSolid, Dot, Dash, AtMaximum }
    public enum AnnotationInFront { ShowLineInFrontOfGraph, Behind }
    public enum LineType { ThinSolid, MediumSolid, ExtraThickSolid, Dots_Small }
    public enum MenuControl { Show, Hide }
    public enum CustomMenuState { Normal, Checked, Grayed }
    public enum PlotGradientStyle { NoGradient, BackwardDiagonal }
    public enum BevelStyle { None, Raised }
    public enum SplineBevelStyle { None, Raised }
    public enum DataShadows { None, Shadows }
    public enum SGraphPlottingMethod { Line, Point, Area, Spline }
    public enum ThreeDGraphPlottingMethod { Surface, BarGraphXY }
    public enum GridLineControl { Both, YAxis, XAxis, NoGrid }
    public enum GridStyle { Thin, Dot }
    public enum AllowZooming { None, Horizontal }
    public enum LegendStyle { TwoLine, OneLineInsideAxis }
    public enum QuickStyle { LightInset, MediumInset, DarkNoBorder }
    public enum TextShadows { NoShadows, ShadowedText }
    public enum FontSize { Small, Medium, Large }
    public enum DataPrecision { NoDecimals, OneDecimal, TwoDecimals }
    public enum RenderEngine { Gdi, GdiPlus }
    public enum ShadingStyle { White, DataColor }
    public enum ShowBoundingBox { Never, DefaultOnReset }
    public enum RotationDetail { WireFrame, Solid }
    public enum RotationIncrement { Default, Fast }
    public enum AllowUserInterface { All, Customize, None }
    public enum ExportSizeDef { UseDialog, UseSimpleDialog }
    public enum ManualScaleControl { None, Min, Max, Both }
    public enum MultiAxisStyle { GroupAllAxes, SeparateAxes }
    public enum MultiAxesSeparators { None, Thin }
}
