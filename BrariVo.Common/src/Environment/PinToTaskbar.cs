/*
 * Pins or unpins the running executable by passing the entry assembly's location to
 * PinToTaskbarHelper.
 */
using BrariVo.Common;
using BrariVo.Common.Environment;
using System;
using System.Reflection;

namespace BrariVo.Common.Environment
{
    public class PinToTaskbar : IPinToTaskbar
    {
        void IPinToTaskbar.PinToTaskbar(bool pin)
        {
            PinToTaskbarHelper.PinToTaskbar(Assembly.GetEntryAssembly().Location, pin);
        }
    }
}
