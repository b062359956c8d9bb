using System;

namespace Component_SongPlayer
{
    /// <summary>
    /// A source of instruments for the instrument bank.
    /// </summary>
    public abstract class InstrumentLoader
    {
        /// <summary>
        /// Tells whether this loader can supply the instrument.
        /// </summary>
        public abstract bool CanLoad(BankProgramIndex index);

        /// <summary>
        /// Forgets what the loader knows of its source and looks again, e.g. after instruments were downloaded.
        /// </summary>
        public abstract void Refresh();

        /// <summary>
        /// Loads the instrument, at once or later, and calls back exactly once: with the instrument, or with null
        /// when this loader cannot supply it.
        /// </summary>
        public abstract void Load(BankProgramIndex index, Action<Instrument> callback);
    }
}
