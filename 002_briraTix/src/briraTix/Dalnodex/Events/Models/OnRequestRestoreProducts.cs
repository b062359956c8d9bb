/*
 * Event carrying a boolean callback for the handler to report through.
 */
using System;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestRestoreProducts
	{
        public System.Action<bool> finishCallback;
	}
}
