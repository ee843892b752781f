// Stand-in for the maker's symbol-link group kinds (the type number in the host's group list).
namespace AnalyzerInterface.Utils
{
    public enum LinkGroupType
    {
        NotLinked = 0,
        GlobalSymbolLink = 1,
        GlobalListener = 2,
    }
}
