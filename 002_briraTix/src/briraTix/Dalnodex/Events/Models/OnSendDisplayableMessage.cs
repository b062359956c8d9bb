/*
 * Bundles a DisplayableMessage with an extra Data string and an optional parameterless CallBack
 * action.
 */
using System;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Models;
using UnityEngine;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnSendDisplayableMessage
    {
        public DisplayableMessage TheMessage;
        public string Data;
        public Action CallBack; 
    }
}
