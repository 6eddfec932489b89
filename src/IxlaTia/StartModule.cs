/*
 * Empty logic module for the start screen, passing an empty string to its base.
 */
using Summoner.UI;

namespace IxlaTia
{
    public class StartModule : LogicModuleBase
    {
        public StartModule() : base("")
        {
        }
    }
}
