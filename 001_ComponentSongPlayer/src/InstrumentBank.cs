using System;
using System.Collections.Generic;

namespace Component_SongPlayer
{
    /// <summary>
    ///     An instrument bank holds instruments and holds methods for loading and
    ///     accessing them.
    /// </summary>
    public class InstrumentBank
    {
        /// <summary>
        /// Loaders are tried in array order, so an earlier loader wins whenever more than one can
        /// supply the same instrument.
        /// </summary>
        private readonly InstrumentLoader[] loaders;
        private readonly Dictionary<BankProgramIndex, Instrument> instruments = new Dictionary<BankProgramIndex, Instrument>();

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentBank"/> class.
        /// </summary>
        /// <param name="loaders">The instrument loaders.</param>
        public InstrumentBank(InstrumentLoader[] loaders)
        {
            this.loaders = loaders;
        }

        /// <summary>
        ///     Gets the number of instruments in the bank.
        /// </summary>
        /// <value>The number of instruments in the bank.</value>
        public int Count => this.instruments.Count;

        /// <summary>
        /// Gets the instruments.
        /// </summary>
        public Dictionary<BankProgramIndex, Instrument> Instruments => this.instruments;

        /// <summary>
        ///     Adds an instrument to the instrument bank.
        /// </summary>
        /// <param name="isDrum">True if this is a drum bank.</param>
        /// <param name="bank">The bank number.</param>
        /// <param name="program">The program number.</param>
        /// <param name="instrument">The instrument.</param>
        public void Add(bool isDrum, int bank, int program, Instrument instrument)
        {
            // A null instrument is ignored, so a failed load never stores a null entry that
            // HasInstrument or GetInstrument would later report.
            if (instrument == null)
            {
                return;
            }

            var index = new BankProgramIndex(isDrum, bank, program);
            // The indexer overwrites, so adding the same drum flag, bank and program twice keeps
            // only the latest instrument.
            this.instruments[index] = instrument;
        }

        /// <summary>
        ///     Indicates whether the bank is capable of loading the specified
        ///     instrument
        /// </summary>
        /// <param name="index">The bank and program index.</param>
        /// <returns>
        ///     <c>true</c> if this instance can load the instrument, <c>false</c>
        ///     otherwise.
        /// </returns>
        public bool CanLoadInstrument(BankProgramIndex index)
        {
            foreach (var loader in this.loaders)
            {
                if (loader.CanLoad(index))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     Gets an instrument at a specific bank and program index.
        /// </summary>
        /// <param name="isDrum">True if this is a drum bank.</param>
        /// <param name="bank">The bank number.</param>
        /// <param name="program">The program number.</param>
        /// <returns>The instrument in the bank, or null if it does not exist.</returns>
        public Instrument GetInstrument(bool isDrum, int bank, int program)
        {
            Instrument instrument;
            var index = new BankProgramIndex(isDrum, bank, program);
            if (this.instruments.TryGetValue(index, out instrument))
            {
                return instrument;
            }

            // A missing instrument falls back to bank 0, program 0 of the same drum flag; the
            // recursion stops there because that call has both numbers at zero.
            if (bank != 0 || program != 0)
            {
                return this.GetInstrument(isDrum, 0, 0);
            }

            // Only reached when bank 0, program 0 itself is absent, so callers must handle null.
            return null;
        }

        /// <summary>
        ///     Determines whether an instrument exists at the specified bank and program
        ///     index.
        /// </summary>
        /// <param name="isDrum">True if this is a drum bank.</param>
        /// <param name="bank">The bank number.</param>
        /// <param name="program">The program number.</param>
        /// <returns>
        ///     <c>true</c> if the instrument exists, <c>false</c> otherwise.
        /// </returns>
        public bool HasInstrument(bool isDrum, int bank, int program)
        {
            var index = new BankProgramIndex(isDrum, bank, program);
            return this.instruments.ContainsKey(index);
        }

        /// <summary>
        ///     Loads all instruments for a set of programs and invokes a callback
        ///     when they have all been loaded.
        /// </summary>
        /// <param name="programs">The set of programs.</param>
        /// <param name="callback">The callback.</param>
        public void LoadMultipleInstruments(
            IList<BankProgramIndex> programs,
            Action callback = null)
        {
            // Counts down once per requested program; the callback runs only when every load has
            // reported back, whether it succeeded or not.
            var count = programs.Count;
            // An empty list would never enter the loop below, so the callback is invoked here or
            // it would never fire.
            if (count == 0)
            {
                if (callback != null)
                {
                    callback();
                }

                return;
            }

            foreach (var program in programs)
            {
                this.Load(
                    program,
                    instrument =>
                        {
                            // Duplicate entries in the list are each counted, and each one calls
                            // back (the repeat from the cache), so the count still reaches zero.
                            if (--count == 0)
                            {
                                if (callback != null)
                                {
                                    callback();
                                }
                            }
                        });
            }
        }

        /// <summary>
        ///     Clears the cache of all instrument loaders and forces a re-scan of
        ///     their available pickings.
        /// </summary>
        public void RefreshLoaders()
        {
            foreach (var loader in this.loaders)
            {
                loader.Refresh();
            }
        }

        /// <summary>
        ///     Loads the instrument for the specified bank and program.
        /// </summary>
        /// <param name="program">The program.</param>
        /// <param name="callback">
        ///     The callback to invoke when the instrument has
        ///     been loaded. The parameter will be a null reference if the instrument was
        ///     not loaded, but the context of the bank is kept unchanged. Otherwise, the
        ///     parameter will be the newly loaded instrument.
        /// </param>
        private void Load(BankProgramIndex program, Action<Instrument> callback)
        {
            // Already-loaded instruments answer from the cache and skip every loader.
            if (this.instruments.ContainsKey(program))
            {
                if (callback != null)
                {
                    callback(this.instruments[program]);
                }

                return;
            }

            // Starts the chain at the first loader; the instrument is stored only if some loader
            // returned one.
            this.TryLoading(0, program, instrument =>
            {
                if (instrument != null)
                {
                    this.Add(program.IsDrum, program.Bank, program.Program, instrument);
                }

                if (callback != null)
                {
                    callback(instrument);
                }
            });
        }

        /// <summary>
        ///     Loads an instrument from the instrument loader at the specified
        ///     index.
        /// </summary>
        /// <param name="loaderIndex">
        ///     The offset of the instrument loader in the
        ///     <see cref="loaders" /> array.
        /// </param>
        /// <param name="index">The bank and program index.</param>
        /// <param name="callback">The callback to invoke when loading is complete.</param>
        private void TryLoading(int loaderIndex, BankProgramIndex index, Action<Instrument> callback)
        {
            // Past the last loader no one could supply the instrument, so the chain ends by
            // reporting null.
            if (loaderIndex >= this.loaders.Length)
            {
                if (callback != null)
                {
                    callback(null);
                }

                return;
            }

            this.loaders[loaderIndex].Load(
                index,
                instrument =>
                    {
                        if (instrument != null)
                        {
                            if (callback != null)
                            {
                                callback(instrument);
                            }
                        }
                        else
                        {
                            // A null result moves on to the next loader; the callback fires
                            // exactly once for the whole chain.
                            this.TryLoading(loaderIndex + 1, index, callback);
                        }
                    });
        }
    }
}
