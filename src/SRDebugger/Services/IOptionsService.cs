/*
 * Contract exposing option definitions and a Scan method that takes any object.
 */
using System.Collections.Generic;
using SRDebugger.Internal;

namespace SRDebugger.Services
{
    public interface IOptionsService
    {
        ICollection<OptionDefinition> Options { get; }
        void Scan(object obj);
    }
}
