/*
 * Signature for handlers that receive GraphSliceMenuOpeningEventArgs and the sender.
 */
namespace PTAnalyzer
{
    public delegate void GraphSliceMenuOpeningHandler(object sender, GraphSliceMenuOpeningEventArgs e);
}
