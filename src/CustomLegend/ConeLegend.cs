namespace PTAnalyzer.CustomLegend
{
    /// <summary>
    /// Legend of the probability cone, below the graph legend: one row per cone band, without an
    /// expiration date.
    /// </summary>
    public class ConeLegend : GraphLegend
    {
    }

    public delegate void RowClickedHandler(LegendClickedEventArgs e);
}
