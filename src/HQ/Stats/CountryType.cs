namespace YCOM.HQ.Stats
{
    /// <summary>
    /// the country difficulty goes from very good, to kind of good, to not great, to very concerned and could pull out
    /// based on how well your team is playing and how many missions he is participating in
    /// </summary>
    public enum CountryType
    {
        /// <summary>
        /// Ordered from calmest to most likely to withdraw.
        /// </summary>
        Oblivious,
        Chill,
        Concerned,
        Tense,
        Chaotic
    }

}
