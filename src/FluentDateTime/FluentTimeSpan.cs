using System;

namespace RaldeZo.FluentDateTime
{
    /// <summary>
    /// A span made by NumberExtensions: years and months stay counts, since neither has a fixed
    /// length; every other unit is held in TimeSpan.
    /// </summary>
    public class FluentTimeSpan
    {
        public int Years { get; set; }
        public int Months { get; set; }
        public TimeSpan TimeSpan { get; set; }
    }
}
