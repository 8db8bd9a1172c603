// Stand-in for the platform's source selection argument (ValreNex.Apps.Common), which old saved reports hold.
using System.Collections.Generic;

namespace ValreNex.Apps.Common
{
    public class SourceSelection
    {
        public List<string> SelectedSourceIDList { get; set; } = new List<string>();

        public string SelectedHierarchyID { get; set; }
    }
}
