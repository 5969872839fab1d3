/*
 * Implementers add their values for a given index to the supplied string parameter dictionary.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Selnevel.Intelligent.Model
{
    public interface IBuildAdminParameter
    {
        void BuildAdminParameter(int index, Dictionary<string, string> parameters);
    }
}
