using System;

namespace Signals_Basic.Parts
{
    /// <summary>A sound device as the settings dialog lists it: its name and its driver id.</summary>
    public struct EnumeratedSoundDevice
    {
        public string name;
        public Guid id;
    }
}
