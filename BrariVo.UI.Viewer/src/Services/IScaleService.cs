/*
 * Holds the zoom scale, also as a percentage, within bounds, and raises Changed with old and new
 * values.
 */
using System;

namespace BrariVo.UI.Viewer.Services
{
    public interface IScaleService
    {
        double Current { get; set; }
        double CurrentPercentage { get; set; }
        double Minimum { get; }
        double Maximum { get; set; }

        event EventHandler<OldNewEventArgs<double, double>> Changed;
    }
}
