// Stand-in for the maker's logging helper: hands out log4net loggers.
using System;
using log4net;

namespace AnalyzerInterface
{
    public static class LogHelper
    {
        public static ILog For(object owner)
        {
            return LogManager.GetLogger(owner is Type ? (Type)owner : owner.GetType());
        }

        public static ILog GetLogger(string name)
        {
            return LogManager.GetLogger(typeof(LogHelper).Assembly, name);
        }
    }
}
