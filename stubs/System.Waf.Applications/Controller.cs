// Stand-in for System.Waf.Applications.Controller (WPF Application Framework), not served as a
// package here. Written from its callers only: ApplicationController derives from it and uses none
// of its members.
namespace System.Waf.Applications
{
    /// <summary>
    /// Base class of the application controllers.
    /// </summary>
    public abstract class Controller
    {
    }
}
