using System;

namespace RenviRen
{
    // class describes switch state changes. Argument is constructed during the switch state change event
    public class SwitchStateChangeArgs: EventArgs 
    {
    }


}
