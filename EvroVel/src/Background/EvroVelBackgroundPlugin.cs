using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Background;

namespace EvroVel.Background
{
    /// <summary>
    /// The plug-in's background part, loaded in the desktop client; it has no work of its own.
    /// </summary>
    public class EvroVelBackgroundPlugin : BackgroundPlugin
    {
        public override Guid Id
        {
            get { return EvroVelDefinition.EvroVelBackgroundPlugin; }
        }

        public override string Name
        {
            get { return "EvroVel BackgroundPlugin"; }
        }

        public override void Init()
        {
        }

        public override void Close()
        {
        }

        public override List<EnvironmentType> TargetEnvironments
        {
            get { return new List<EnvironmentType>() { EnvironmentType.SmartClient }; }
        }
    }
}
