/*
 * Contract for an app to accept external command-line arguments, returning a bool result.
 */
using System.Collections.Generic;

namespace CydeTra
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
