// Stand-in for the multi source rate report argument (JaldeMex.Reporting.MultiSourceRateExtension and
// ValreNex.Business.Interfaces): the parameter that replaces the old tenant and rate parameters.
using System.Collections.Generic;
using JaldeMex.Reporting.MultiSourceRateExtension.Web;
using ValreNex.Business.Interfaces;

namespace ValreNex.Business.Interfaces
{
    /// <summary>
    /// A source with the rate file that bills it
    /// </summary>
    public class MultiSourceRateArgument
    {
        public string SourceId { get; set; }

        public string RateFile { get; set; }
    }
}

namespace JaldeMex.Reporting.MultiSourceRateExtension
{
    /// <summary>
    /// A selection of measurements; new, it selects none.
    /// </summary>
    public class MeasurementSelection
    {
    }
}

namespace JaldeMex.Reporting.MultiSourceRateExtension.Web
{
    public class SourceIdSelection
    {
        public List<string> SourceIdList { get; set; } = new List<string>();
    }
}

namespace JaldeMex.Reporting.MultiSourceRateExtension.Control.Web
{
    /// <summary>
    /// The state of the multi source rate control: the selected sources of a hierarchy and their rate.
    /// </summary>
    public class MultiSourceRateControlState : MultiSourceRateArgument
    {
        public SourceIdSelection SourceIdList { get; set; } = new SourceIdSelection();

        public string SourceHeirarchyId { get; set; }
    }
}
