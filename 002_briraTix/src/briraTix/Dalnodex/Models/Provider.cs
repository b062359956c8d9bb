/*
 * A named provider identified by a GUID string.
 */
using System;

namespace briraTix.Dalnodex.Models
{
    public class Provider
    {
        public string Guid { get; set; }

        public string name { get; set; }
    }
}
