/*
 * Holds a callback that takes a bool; it stays null until the sender assigns one.
 */
using System;

namespace briraTix.Dalnodex.Events.Models {
    public class OnRequestClassInfoDataForUser {
        public Action<bool> finishCallback;
    }
}
