namespace Component_SongPlayer
{
    /// <summary>
    /// Names an instrument by drum flag, bank and program; two indexes with the same three values are equal.
    /// </summary>
    public readonly record struct BankProgramIndex(bool IsDrum, int Bank, int Program)
    {
        /// <summary>
        /// The name the server knows the instrument by, and its file name without extension:
        /// "melodic-&lt;bank&gt;-&lt;program&gt;" or "drum-&lt;bank&gt;-&lt;program&gt;".
        /// </summary>
        public string Code => (this.IsDrum ? "drum-" : "melodic-") + this.Bank + "-" + this.Program;
    }
}
